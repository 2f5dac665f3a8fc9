/*
 * Wraps the raw ULogger current-measured-data reply and exposes its fields as properties that read
 * fixed offsets in Data on every access. The constructor only rejects null and does not check the
 * length, so a short array fails only when a property reads past its end. Values, MinValues and
 * MaxValues go through the nested indexer over 8 channels of 12 bytes, starting at offset 16, with
 * the value, min and max at +0, +4 and +8. This layout ends at 112, where Aux0 begins. When
 * IsBasicVariantOnly is false, three further tables of 8 × 4 bytes follow: ClrTimes at 116,
 * MaxTimes at 148 and MinTimes at 180. Reading those tables on a basic-variant reply throws
 * InvalidOperationException.
 */
using System;
using System.Runtime.Serialization;

using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;

namespace Melvitia.CommService.Common.OperationThreads.ULogger
{ 
    #region ULoggerReadCurrentMeasuredDataResponseData


    /// <summary>
    /// Only Data and IsBasicVariantOnly are serialized. Every other member is recomputed from Data
    /// after deserialization.
    /// </summary>
    [DataContract]
    public class ULoggerReadCurrentMeasuredDataResponseData : ULoggerResponseData, IReadCurrentMeasuredResponseData
    {
        #region Constructors

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <exception cref="ArgumentNullException">pokud je některý z parametrů null</exception>
        public ULoggerReadCurrentMeasuredDataResponseData(byte[] data, bool isBasicVariantOnly)
        {
            // Only null is rejected. The length is not checked.
            if (null == data)
            {
                throw new ArgumentNullException();
            }

            // Stored by reference. Every indexer created later reads this same array.
            this.Data = data;
            // This flag alone decides whether the three time tables may be read.
            this.IsBasicVariantOnly = isBasicVariantOnly;
           
        }

        #endregion

        #region DataMembers
       

        [DataMember]
        public byte[] Data { get; private set; }
        [DataMember]
        public bool IsBasicVariantOnly { get; private set; }

        #endregion


        #region IReadCurrentMeasuredResponseData
        
        /// <summary>
        /// Returns a new copy of bytes 0..3 on each read.
        /// </summary>
        public byte[] SlfBat
        {
            get
            {
                byte[] toBeReturned = new byte[4];
                Array.Copy(this.Data, toBeReturned, 4);
                return toBeReturned;
            }
        }

        /// <summary>
        /// Returns the raw byte with no masking or clamping.
        /// </summary>
        public byte BattP
        {
            get
            {
                return Data[4];
            }
        }

        public byte NConf
        {
            get
            {
                return Data[5];
            }
        }

        /// <summary>
        /// Built by AStateHelper.ByteArrayToAState from bytes 6 and 7.
        /// </summary>
        public ushort AState
        {
            get
            {
                return Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.AStateHelper.ByteArrayToAState(Data, 6);
            }
        }

        public byte MemOccP
        {
            get
            {
                return this.Data[8];
            }
        }

        public byte TimeZone
        {
            get
            {
                return this.Data[9];
            }
        }

        /// <summary>
        /// Returns a new copy of bytes 10..13. ULoggerCurrentMeasuredDataDecoded decodes it as the
        /// device time.
        /// </summary>
        public byte[] ATime
        {
            get
            {
                byte[] toBeReturned = new byte[4];
                Array.Copy(this.Data, 10, toBeReturned,0, 4);
                return toBeReturned;
            }
        }

        /// <summary>
        /// Holds one bit per channel, with bit 0 for channel 1.
        /// </summary>
        public byte Alarm1
        {
            get
            {
                return Data[14];
            }
        }

        public byte Alarm2
        {
            get
            {
                return this.Data[15];
            }
        }



        /// <summary>
        /// Each read creates a new indexer over the same Data. For example, index 2 reads bytes 16
        /// + 0 + 24 = 40..43.
        /// </summary>
        public ULoggerReadCurrentMeasuredDataResponseDataValuesIndexer Values
        {
            get
            {
                return new ULoggerReadCurrentMeasuredDataResponseDataValuesIndexer(16, 0,
                                                                                   12, Data);
            }
        }

        /// <summary>
        /// For example, index 0 reads bytes 16 + 4 = 20..23.
        /// </summary>
        public ULoggerReadCurrentMeasuredDataResponseDataValuesIndexer MinValues
        {
            get
            {
                return new ULoggerReadCurrentMeasuredDataResponseDataValuesIndexer(16, 4,
                                                                      12, Data);
            }
        }

        /// <summary>
        /// For example, index 7 reads bytes 16 + 8 + 84 = 108..111, which ends right before Aux0 at
        /// 112.
        /// </summary>
        public ULoggerReadCurrentMeasuredDataResponseDataValuesIndexer MaxValues
        {
            get
            {
                return new ULoggerReadCurrentMeasuredDataResponseDataValuesIndexer(16, 8,
                                                                      12, Data);
            }
        }

        /// <summary>
        /// Byte 112 is the first byte after the 8 × 12-byte channel block.
        /// </summary>
        public byte Aux0
        {
            get
            {
                return Data[112];
            }
        }

        public byte Aux1
        {
            get
            {
                return Data[113];
            }
        }



        public byte SetupAct
        {
            get
            {
                return Data[114];
            }
        }

        /// <summary>
        /// Returns the whole raw byte, not only bit 0.
        /// </summary>
        public byte DevON
        {
            get
            {
                return Data[115];
            }
        }


        /// <summary>
        /// Only present in the extended reply. For example, index 7 reads bytes 116 + 28 =
        /// 144..147.
        /// </summary>
        public ULoggerReadCurrentMeasuredDataResponseDataValuesIndexer ClrTimes
        {
            get
            {
                if (this.IsBasicVariantOnly)
                {
                    throw new InvalidOperationException("ULoggerReadCurrentMeasuredDataResponseData.ClrTimes can not be called when IsBasicVariantOnly");
                }

                return new ULoggerReadCurrentMeasuredDataResponseDataValuesIndexer(116, 0,
                                                      4, Data);
            }
        }

        /// <summary>
        /// The min-time table lies after the max-time table in Data, at 180..211.
        /// </summary>
        public ULoggerReadCurrentMeasuredDataResponseDataValuesIndexer MinTimes
        {
            get
            {
                if (this.IsBasicVariantOnly)
                {
                    throw new InvalidOperationException("ULoggerReadCurrentMeasuredDataResponseData.MinTimes can not be called when IsBasicVariantOnly");
                }

                return new ULoggerReadCurrentMeasuredDataResponseDataValuesIndexer(180, 0,
                                                      4, Data);
            }
        }

        /// <summary>
        /// The max-time table lies at 148..179, between ClrTimes and MinTimes.
        /// </summary>
        public ULoggerReadCurrentMeasuredDataResponseDataValuesIndexer MaxTimes
        {
            get
            {
                if (this.IsBasicVariantOnly)
                {
                    throw new InvalidOperationException("ULoggerReadCurrentMeasuredDataResponseData.MaxTimes can not be called when IsBasicVariantOnly");
                }

                return new ULoggerReadCurrentMeasuredDataResponseDataValuesIndexer(148, 0,
                                                      4, Data);
            }
        }


        /// <summary>
        /// pro interni potřeby - abych si mohl data procházet
        /// </summary>
        public class ULoggerReadCurrentMeasuredDataResponseDataValuesIndexer
        {
            /// <summary>
            /// The start of the table within Data.
            /// </summary>
            int startOffset;
            /// <summary>
            /// The offset of the wanted 4-byte field within one channel's record.
            /// </summary>
            int channelOffset;
            /// <summary>
            /// The size of one channel's record, which is the distance between neighbouring
            /// channels.
            /// </summary>
            int channelLength;
            /// <summary>
            /// Shares the caller's array. Nothing is copied until an element is read.
            /// </summary>
            byte[] data;
           

            /// <summary>
            /// Konstruktor
            /// </summary>
            public ULoggerReadCurrentMeasuredDataResponseDataValuesIndexer(int startOffset, int channelOffset, int channelLength, byte[] data)
            {
                this.startOffset = startOffset;
                this.channelOffset = channelOffset;
                this.channelLength = channelLength;
                this.data = data;
            }

            /// <remarks>
            /// Ze strany uživatele jsou to hodnoty ve smyslu 0=1.kanál-tedy inverze k popisu na serveru
            /// </remarks>
            public byte[] this[int index]
            {
                get
                {
                    // Only indices 0..7 are accepted, one for each of the eight channels.
                    if (index < 0 || index > 7)
                    {
                        throw new IndexOutOfRangeException("ULoggerReadCurrentMeasuredDataResponseDataValuesIndexer: index must be in range 0..7");
                    }
                    byte[] toBeReturned = new byte[4];
                    // The byte position is startOffset + channelOffset + index × channelLength,
                    // and 4 bytes are copied into a new array on each read.
                    Array.Copy(this.data, this.startOffset + this.channelOffset + index * this.channelLength, toBeReturned, 0, 4);                   
                    return toBeReturned;
                }
            }
        }
        

        #endregion
    }
    #endregion


}
