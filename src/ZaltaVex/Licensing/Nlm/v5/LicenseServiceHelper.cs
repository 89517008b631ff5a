/*
 * Picks WCF transport settings and addresses for the licence service from a URI scheme or a
 * provider enum, and holds helpers for retries and address ordering. CreateBinding and
 * BuildServiceUri handle the same three literal schemes plus extra schemes looked up from
 * LicenseStrings. The helpers keep no shared state, so they can be called in any order.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Net;

namespace ZaltaVex.Licensing.Nlm.v5
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal static class LicenseServiceHelper
    {
        /// <summary>
        /// Maps the URI scheme to a binding with security off; an unknown scheme throws
        /// NotSupportedException instead of returning null.
        /// </summary>
        public static Binding CreateBinding(Uri address)
        {
            if (address == null)
                throw new ArgumentNullException("address");
            
            string scheme = address.Scheme;
            // Plain http and a second scheme read from LicenseStrings both get the same unsecured
            // BasicHttpBinding.
            if (scheme == "http" || scheme == LicenseStrings.GetString(1374))
            {
                var binding = new BasicHttpBinding();
                binding.Security.Mode = BasicHttpSecurityMode.None;
                return binding;
            }
            if (scheme == "net.tcp")
            {
                var binding = new NetTcpBinding(SecurityMode.None, false);
                // Adds the port to the binding name, so bindings for different ports get different
                // names, e.g. port 8000 makes the name end in "8000".
                binding.Name = string.Concat(binding.Name, address.Port.ToString());
                return binding;
            }
            if (scheme == "net.pipe")
            {
                var binding = new NetNamedPipeBinding();
                binding.Security.Mode = NetNamedPipeSecurityMode.None;
                return binding;
            }
            throw new NotSupportedException(string.Format(Resources.UnsupportedScheme, address.Scheme));
        }
        
        public static bool IsTransientFault(Exception ex)
        {
            // Uses 'is', so subclasses of these exception types also count as transient.
            return ex is TimeoutException || ex is FaultException || ex is CommunicationObjectFaultedException || ex is CommunicationException || ex is ObjectDisposedException || ex is ProtocolException;
        }
        
        
        public static int CompareAddresses(IPAddress x, IPAddress y)
        {
            if (x == null && y == null) return 0;
            if (x == null) return -1;
            if (y == null) return 1;
            if (x.AddressFamily != y.AddressFamily) return x.AddressFamily.CompareTo(y.AddressFamily);
            
            var xb = x.GetAddressBytes();
            var yb = y.GetAddressBytes();
            // Guards the loop below so that it never indexes past the shorter array.
            if (xb.Length < yb.Length) return -1;
            if (yb.Length < xb.Length) return 1;
            
            for (var i = 0; i <= xb.Length - 1; i++)
            {
                var compare = xb[i].CompareTo(yb[i]);
                if (compare != 0)
                    return compare;
            }
            return 0;
        }
        public static Uri BuildServiceUri(string address, int port, LMProvider provider)
        {
            string scheme;
            switch (provider)
            {
                case LMProvider.HTTP:
                    scheme = "http";
                    break;
                case LMProvider.TCP:
                    scheme = "net.tcp";
                    break;
                case LMProvider.NPipe:
                    scheme = "net.pipe";
                    break;
                case LMProvider.HTTPS:
                    scheme = LicenseStrings.GetString(1910);
                    break;
                case LMProvider.Custom:
                    scheme = LicenseStrings.GetString(1911);
                    break;
                default:
                    scheme = "http";
                    break;
            }
            if (port <= 0)
                port = 80;
            if (address == null || address.Length == 0)
                address = "*";
            // Named pipe URIs leave out the port, because their format string has no {1}
            // placeholder.
            return new Uri(string.Format(provider == LMProvider.NPipe ? "{2}://{0}/nlm/" : "{2}://{0}:{1}/nlm/", address, port, scheme));
        }
    }
}
