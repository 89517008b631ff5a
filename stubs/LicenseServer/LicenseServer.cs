// A stand-in for the licence server, which can't be had here. It ALWAYS refuses:
// - the network licence service (INetworkLicenseService) on net.tcp://127.0.0.1:<nlm-port>/nlm/,
//   over the binding LicenseServiceHelper picks, answers every SendMessage and SendBytes with a
//   fault carrying NetworkLicenseServiceExceptionDetails;
// - plain HTTP on http://127.0.0.1:<trial-port>/ (the trial check) answers every request 403 Forbidden.
// Usage: mono LicenseServer.exe <nlm-port> <trial-port>
// It prints one line when it listens and one per refusal, and runs until it is stopped.
using System;
using System.Net;
using System.ServiceModel;
using ZaltaVex.Licensing.Nlm.v5;

namespace LicenseServer
{
	class Refusal : INetworkLicenseService
	{
		public NetworkLicenseMessage Send(NetworkLicenseMessage message, int desiredVersion)
		{
			throw Refuse("SendMessage (desired version " + desiredVersion + ")");
		}

		public byte[] Send(byte[] message)
		{
			throw Refuse("SendBytes (" + message.Length + " bytes)");
		}

		static FaultException<NetworkLicenseServiceExceptionDetails> Refuse(string request)
		{
			Console.WriteLine("refused " + request);
			var details = new NetworkLicenseServiceExceptionDetails { Message = "This licence server grants no licence: it refused " + request + "." };
			return new FaultException<NetworkLicenseServiceExceptionDetails>(details, details.Message);
		}
	}

	static class Program
	{
		static void Main(string[] args)
		{
			Uri nlm = LicenseServiceHelper.BuildServiceUri("127.0.0.1", int.Parse(args[0]), LMProvider.TCP);
			var host = new ServiceHost(typeof(Refusal));
			host.AddServiceEndpoint(typeof(INetworkLicenseService), LicenseServiceHelper.CreateBinding(nlm), nlm);
			host.Open();
			string trial = "http://127.0.0.1:" + int.Parse(args[1]) + "/";
			var http = new HttpListener();
			http.Prefixes.Add(trial);
			http.Start();
			Console.WriteLine("listening on " + nlm + " and " + trial);
			while (true)
			{
				HttpListenerContext context = http.GetContext();
				Console.WriteLine("refused " + context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery);
				context.Response.StatusCode = (int)HttpStatusCode.Forbidden;
				context.Response.Close();
			}
		}
	}
}
