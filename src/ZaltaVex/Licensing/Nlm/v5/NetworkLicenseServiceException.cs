/*
 * Exceptions from the network licence service: a base with the usual serialization constructor,
 * and a refusal that keeps the server's details and their message and adds both to its serialized
 * state.
 */
using System;
using System.Runtime.Serialization;

namespace ZaltaVex.Licensing.Nlm.v5
{
    [Serializable]
    internal class LicenseServiceExceptionBase : Exception
    {
        public LicenseServiceExceptionBase(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected LicenseServiceExceptionBase(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    internal partial class NetworkLicenseServiceException
    {
        /// <summary>
        /// A refusal from the licence server, with the details it gave.
        /// </summary>
        public NetworkLicenseServiceException(NetworkLicenseServiceExceptionDetails details, Exception inner) : base(details == null ? null : details.Message, inner)
        {
            // Null details leave both the base message and ErrorMessage null instead of throwing.
            this.ErrorDetails = details;
            this.ErrorMessage = details == null ? null : details.Message;
        }

        /// <summary>
        /// Writes what the serialization constructor reads.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // The reading side must use these same key names; the details type is marked
            // Serializable, so it can be stored here.
            info.AddValue("serviceMessage", this.ErrorMessage);
            info.AddValue("serviceDetails", this.ErrorDetails);
        }
    }
}
