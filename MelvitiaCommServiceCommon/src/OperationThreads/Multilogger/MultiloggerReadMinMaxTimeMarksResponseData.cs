/*
 * Wraps the time-mark bytes returned by the device without parsing them. Only null is rejected, so
 * an array of any length, including an empty one, is accepted.
 */
namespace Melvitia.CommService.Common.OperationThreads.Multilogger
{
    using System;
    using System.Runtime.Serialization;

    using Melvitia.Types;

    /// <summary>
    /// Read Min Max time marks response data.
    /// </summary>
    [DataContract]
    public class MultiloggerReadMinMaxTimeMarksResponseData : MultiloggerResponseData
    {
        [DataMember]
        public byte[] data { get; private set; }

        public MultiloggerReadMinMaxTimeMarksResponseData(byte[] data)
        {
            if (data == null) throw new ArgumentNullException();
            this.data = data;
        }
    }
}
