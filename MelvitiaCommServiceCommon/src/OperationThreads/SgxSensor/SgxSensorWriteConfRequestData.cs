using System;
using System.Runtime.Serialization;
using Melvitia.Types;

namespace Melvitia.CommService.Common.OperationThreads.SgxSensor
{
    /// <summary>
    /// slouží k popisu/komunikaci požadavku SgxSensor zápisu 
    /// </summary>

    #region SgxSensorWriteConfRequestData

    [DataContract]
    public class SgxSensorWriteConfRequestData : SgxSensorRequestData
    {
        #region DataMembers

        [DataMember]
        public byte[] ConfData { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Metoda slouží k ověřniý dat před použitím
        /// </summary>
        public override void Verify()
        {
            base.Verify();

            if (this.ConfData == null)
            {
                throw new ArgumentNullException("ConfData");
            }

            // Must match the 512-byte read length.
            if (this.ConfData.Length != 512)
            {
                throw new ArgumentOutOfRangeException("Invalid length of Data property");
            }
        }
        #endregion
    }
    #endregion


}
