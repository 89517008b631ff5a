/*
 * A duplex WCF client sends licence messages, either as typed messages with a version or as raw
 * bytes, by forwarding each call to the channel proxy from DuplexClientBase.
 */
using System;
using System.ServiceModel;
using ZaltaVex.Licensing.Core;

namespace ZaltaVex.Licensing.Nlm.v5
{
    [ServiceBehavior(IncludeExceptionDetailInFaults=true, ConcurrencyMode=ConcurrencyMode.Multiple, Namespace="http://www.zaltavex.com/services/2009/nlm/")]
    internal partial class NetworkLicenseClient : DuplexClientBase<INetworkLicenseService>, INetworkLicenseService
    {
        /// <summary>
        /// Reads and writes the per-call timeout directly on the inner channel.
        /// </summary>
        public TimeSpan OperationTimeout
        {
            get
            {
                return this.InnerChannel.OperationTimeout;
            }
            set
            {
                this.InnerChannel.OperationTimeout = value;
            }
        }
        
        /// <summary>
        /// Passes the version through unchanged with the message, and returns the service's reply.
        /// </summary>
        public NetworkLicenseMessage SendMessage(NetworkLicenseMessage message, int desiredVersion)
        {
            return this.Channel.Send(message, desiredVersion);
        }
        
        public byte[] SendBytes(byte[] message)
        {
            return this.Channel.Send(message);
        }
    }
}
