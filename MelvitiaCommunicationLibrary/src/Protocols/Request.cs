using System;
using System.Text;

namespace Melvitia.CommunicationLibrary.Protocols
{
    public abstract class Request
    {
        protected Request()
        {
        }

        public abstract string ToDebugString();
    }

    /// <summary>
    /// A reply and the rules for repeating its request. By default a device error reply is
    /// checked for and nothing is repeated.
    /// </summary>
    public abstract class Response
    {
        protected Response()
        {
            PerformErrorResponseCheck = true;
            ErrorResponseRepeatForResponseCodes = new byte[0];
        }

        public bool PerformErrorResponseCheck { get; set; }

        public bool RepeatAttemptIfErrorResponseDetected { get; set; }

        /// <summary>
        /// Device error codes after which the request is repeated; null or empty means any code.
        /// </summary>
        public byte[] ErrorResponseRepeatForResponseCodes { get; set; }

        public bool RepeatAttemptIfUnexpectedResponseDetected { get; set; }

        public virtual string ToDebugString()
        {
            var strB = new StringBuilder();
            strB.AppendLine(string.Format("PerformErrorResponseCheck: {0}", PerformErrorResponseCheck));
            strB.AppendLine(string.Format("RepeatAttemptIfErrorResponseDetected: {0}", RepeatAttemptIfErrorResponseDetected));
            strB.AppendLine(string.Format("ErrorResponseRepeatForResponseCodes: {0}",
                ErrorResponseRepeatForResponseCodes != null ? BitConverter.ToString(ErrorResponseRepeatForResponseCodes) : "NULL"));
            strB.AppendLine(string.Format("RepeatAttemptIfUnexpectedResponseDetected: {0}", RepeatAttemptIfUnexpectedResponseDetected));
            return strB.ToString();
        }
    }
}
