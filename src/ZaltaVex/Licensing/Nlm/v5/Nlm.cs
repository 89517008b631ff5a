/*
 * Turns provider type names into transport provider instances, and defines the exception that
 * carries a service error message and details.
 */
using System;
using System.Runtime.Serialization;
using ZaltaVex.Licensing.Core;

namespace ZaltaVex.Licensing.Nlm.v5
{
	
	class NetworkLicenseTypeResolver : ZaltaVex.Licensing.Core.NetworkLicenseProvider.NlmManager
	{
	    public NetworkLicenseTypeResolver()
	    {
	    }
	    
		public ZaltaVex.Licensing.Core.NetworkLicenseProvider ResolveType(string name)
		{
		    // Expects a 26-character prefix, then the short type name, then a comma. If the comma
		    // is at position 26 or earlier, the method returns null, and a null name throws on
		    // IndexOf.
		    int index = name.IndexOf(',');
		    if (index < 27)
				return null;
		    // Takes the part between the prefix and the comma, e.g. a comma at 44 gives
		    // Substring(26, 18) = "TcpLicenseProvider".
		    name = name.Substring(26, index - 26);
		    switch (name)
		    {
		        case "TcpLicenseProvider":
		            return new TcpLicenseProvider();
		        case "HttpLicenseProvider":
		            return new HttpLicenseProvider();
		        case "NPipeLicenseProvider":
		        // Both spellings of the pipe provider name create the same type; an unmatched name
		        // returns null.
		        case "NamedPipeLicenseProvider":
		            return new NamedPipeLicenseProvider();
		    }
		    return null;
		}
	}
    
    [Serializable]
    internal partial class NetworkLicenseServiceException : LicenseServiceExceptionBase
    {
        internal NetworkLicenseServiceExceptionDetails ServiceDetails;
        internal string ServiceMessage;
        
        public NetworkLicenseServiceException() : this(null) {}
        
        public NetworkLicenseServiceException(NetworkLicenseServiceExceptionDetails details) : this(details, null) {}
        
        protected NetworkLicenseServiceException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
            // Rebuilds the state on deserialization from the "serviceMessage" and "serviceDetails"
            // keys, and the private setters write them into the internal fields.
            this.ErrorMessage = info.GetString("serviceMessage");
            this.ErrorDetails = info.GetValue("serviceDetails", typeof(NetworkLicenseServiceExceptionDetails)) as NetworkLicenseServiceExceptionDetails;
        }
        
        
        public NetworkLicenseServiceExceptionDetails ErrorDetails
        {
            get
            {
                return ServiceDetails;
            }
            private set
            {
                ServiceDetails = value;
            }
        }
        
        public string ErrorMessage
        {
            get
            {
                return ServiceMessage;
            }
            private set
            {
                ServiceMessage = value;
            }
        }
    }
}
