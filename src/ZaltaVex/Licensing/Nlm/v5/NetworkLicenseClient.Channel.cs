using System;
using System.ServiceModel;

namespace ZaltaVex.Licensing.Nlm.v5
{
    internal partial class NetworkLicenseClient
    {
        /// <summary>
        /// A client of the licence service at address, over the binding its URI scheme takes;
        /// callback gets what the server sends unasked.
        /// </summary>
        public NetworkLicenseClient(INetworkLicenseCallback callback, Uri address) : base(callback, LicenseServiceHelper.CreateBinding(address), new EndpointAddress(address))
        {
        }

        NetworkLicenseMessage INetworkLicenseService.Send(NetworkLicenseMessage message, int desiredVersion)
        {
            return SendMessage(message, desiredVersion);
        }

        byte[] INetworkLicenseService.Send(byte[] message)
        {
            return SendBytes(message);
        }
    }
}
