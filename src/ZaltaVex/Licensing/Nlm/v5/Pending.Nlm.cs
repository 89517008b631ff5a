// PLACEHOLDER: compile-only declarations, to be replaced by the network-licensing work.
using System;
using System.ServiceModel;

namespace ZaltaVex.Licensing.Core
{
	internal class NetworkLicenseProvider
	{
		internal class NlmManager { }
	}
}
namespace ZaltaVex.Licensing.Nlm.v5
{
	[ServiceContract]
	internal interface INetworkLicenseService
	{
		[OperationContract(Name = "SendMessage")] NetworkLicenseMessage Send(NetworkLicenseMessage message, int desiredVersion);
		[OperationContract(Name = "SendBytes")] byte[] Send(byte[] message);
	}
	internal class NetworkLicenseMessage { }
	internal enum LMProvider { HTTP, TCP, NPipe, HTTPS, Custom }
	internal static class Resources { internal static string CommunicationException = "{0}"; }
	[Serializable] internal class NetworkLicenseServiceExceptionDetails { }
	[Serializable] internal class LicenseServiceExceptionBase : Exception
	{
		public LicenseServiceExceptionBase() { }
		protected LicenseServiceExceptionBase(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
	}
	internal class TcpLicenseProvider : ZaltaVex.Licensing.Core.NetworkLicenseProvider { }
	internal class HttpLicenseProvider : ZaltaVex.Licensing.Core.NetworkLicenseProvider { }
	internal class NamedPipeLicenseProvider : ZaltaVex.Licensing.Core.NetworkLicenseProvider { }
	internal partial class NetworkLicenseClient
	{
		public NetworkLicenseClient() : base(new object(), new BasicHttpBinding(), new EndpointAddress("http://localhost/")) { }
		NetworkLicenseMessage INetworkLicenseService.Send(NetworkLicenseMessage message, int desiredVersion) { return null; }
		byte[] INetworkLicenseService.Send(byte[] message) { return null; }
	}
	internal partial class NetworkLicenseServiceException
	{
		public NetworkLicenseServiceException(NetworkLicenseServiceExceptionDetails details, Exception inner) { }
	}
}
