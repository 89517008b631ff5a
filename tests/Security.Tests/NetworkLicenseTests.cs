/*
 * Starts a licence server process once for the test class and checks the network client and trial
 * validation against it. Each refused request prints one output line, which the tests read to
 * confirm what reached the server. The remaining tests check type name resolution, the binding and
 * address helpers, and exception serialization without the server. Lines are read in order, so
 * each test has to consume exactly the lines its own requests cause.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.ServiceModel;
using Xunit;
using ZaltaVex.Licensing;
using ZaltaVex.Licensing.Core;
using ZaltaVex.Licensing.Nlm.v5;

namespace Security.Tests
{
	// Starts the licence-server stand-in (stubs/LicenseServer), which refuses everything, on two free
	// ports of 127.0.0.1: the network licence service and the trial check over HTTP.
	public sealed class LicenseServerFixture : IDisposable
	{
		/// <summary>
		/// Each port is one the OS hands out for port 0 on the loopback address, then released
		/// again so the server can bind it.
		/// </summary>
		public readonly int NlmPort = FreePort(), TrialPort = FreePort();
		readonly Process server;

		public LicenseServerFixture()
		{
			server = Process.Start(new ProcessStartInfo("mono", "LicenseServer.exe " + NlmPort + " " + TrialPort)
			{
				WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
				UseShellExecute = false,
				RedirectStandardOutput = true
			});
			// Blocks until the server prints its first line, so the tests start only once it is
			// listening.
			Assert.StartsWith("listening on", server.StandardOutput.ReadLine());
		}

		// The stand-in's next line: one per refusal.
		public string NextLine()
		{
			// Blocks until a line arrives, so a request that never reaches the server leaves the
			// test waiting here.
			return server.StandardOutput.ReadLine();
		}

		public static int FreePort()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		public void Dispose()
		{
			// Killing the process ends the server after the class's tests; Dispose then frees the
			// Process object.
			server.Kill();
			server.Dispose();
		}
	}

	/// <summary>
	/// The fixture is created once and shared by every test in the class, and the class serves as
	/// its own callback for the duplex client.
	/// </summary>
	public class NetworkLicenseTests : IClassFixture<LicenseServerFixture>, INetworkLicenseCallback
	{
		readonly LicenseServerFixture server;

		public NetworkLicenseTests(LicenseServerFixture server)
		{
			this.server = server;
		}

		void INetworkLicenseCallback.Receive(NetworkLicenseMessage message)
		{
			// The server only answers requests, so any message pushed to the callback is an error.
			throw new InvalidOperationException("The stand-in sends nothing unasked.");
		}

		// The stand-in answers both requests with a fault carrying NetworkLicenseServiceExceptionDetails.
		// Mono 6.8 can't read a SOAP 1.2 fault from the binary encoding of net.tcp (its client logs
		// "Received an invalid SOAP Fault message"), so here each call ends in a TimeoutException;
		// where the fault is read it is a FaultException. Both are transient faults to the helper.
		[Fact]
		public void ClientSendsAMessageAndBytesOverTheHelpersBindingAndIsRefused()
		{
			Uri address = LicenseServiceHelper.BuildServiceUri("127.0.0.1", server.NlmPort, LMProvider.TCP);
			var client = new NetworkLicenseClient(this, address);
			// Three seconds bounds each call, because here a refusal can end in a timeout rather
			// than a fault.
			client.OperationTimeout = TimeSpan.FromSeconds(3);

			Exception message = Record.Exception(() => client.SendMessage(new NetworkLicenseMessage(), 5));
			Exception bytes = Record.Exception(() => client.SendBytes(new byte[] { 1, 2, 3 }));
			// Abort tears the channel down without the closing exchange that Close would attempt
			// on a faulted channel.
			client.Abort();

			Assert.IsType<NetTcpBinding>(client.Endpoint.Binding);
			Assert.True(LicenseServiceHelper.IsTransientFault(message), message.ToString());
			Assert.True(LicenseServiceHelper.IsTransientFault(bytes), bytes.ToString());
			// The server logs the requests in the order they were sent.
			Assert.Equal("refused SendMessage (desired version 5)", server.NextLine());
			Assert.Equal("refused SendBytes (3 bytes)", server.NextLine());
		}

		// A trial that lists servers, before its expiry, is valid only when a server answers 200.
		[Fact]
		public void TrialFailsWhenTheServerRefusesAndPassesWhenItAnswers200()
		{
			// The space in the token is escaped as %20 in the query, as the server line shows.
			var trial = new TrialLicense { Token = "a b", ExpiryDate = DateTime.Now.AddDays(10) };
			trial.Uris.Add("http://127.0.0.1:" + server.TrialPort + "/trial");
			var context = new LicenseCallback(typeof(NetworkLicenseTests), null, LicenseUsageMode.Runtime);

			Assert.Equal(LicenseStatus.Failed, trial.Validate(context));
			Assert.Contains("did not confirm the trial: The remote server returned an error: (403) Forbidden.", Assert.Single(context.Errors));
			Assert.Equal("refused GET /trial?token=a%20b", server.NextLine());

			bool calledBack = false;
			// The operation comes back already completed with its status, because the server was
			// asked before the call returned. The callback may still arrive later, so the test
			// waits up to five seconds for it.
			ZaltaVex.Licensing.Core.AsyncOperation operation = trial.BeginExecute(context, false, delegate { calledBack = true; });
			Assert.Equal(LicenseStatus.Failed, operation.Status);
			Assert.Equal("refused GET /trial?token=a%20b", server.NextLine());
			Assert.True(operation.IsCompleted);
			System.Threading.SpinWait.SpinUntil(() => calledBack, 5000);
			Assert.True(calledBack);

			var confirming = new HttpListener();
			// A listener on a fresh free port answers one request by closing the response, which
			// sends the default 200 status. The new context keeps the earlier error out of Errors.
			confirming.Prefixes.Add("http://127.0.0.1:" + LicenseServerFixture.FreePort() + "/");
			confirming.Start();
			confirming.BeginGetContext(result => confirming.EndGetContext(result).Response.Close(), null);
			trial.Uris.Clear();
			trial.Uris.Add(confirming.Prefixes.First() + "trial");
			context = new LicenseCallback(typeof(NetworkLicenseTests), null, LicenseUsageMode.Runtime);
			Assert.Equal(LicenseStatus.Valid, trial.Validate(context));
			Assert.Empty(context.Errors);
			confirming.Close();
		}

		[Fact]
		public void RefusalKeepsItsDetailsThroughSerialization()
		{
			var refusal = new NetworkLicenseServiceException(new NetworkLicenseServiceExceptionDetails { Message = "refused" });
			var formatter = new BinaryFormatter();
			var stream = new MemoryStream();
			// The binary round trip has to keep both the details object and the message taken from
			// it.
			formatter.Serialize(stream, refusal);
			stream.Position = 0;

			var read = (NetworkLicenseServiceException)formatter.Deserialize(stream);
			Assert.Equal("refused", read.ErrorMessage);
			Assert.Equal("refused", read.ErrorDetails.Message);
		}

		/// <summary>
		/// Both the NPipe and the NamedPipe names give the named pipe provider; an unknown
		/// provider, or a name without its assembly, gives null.
		/// </summary>
		[Theory]
		[InlineData("ZaltaVex.Licensing.Nlm.v5.TcpLicenseProvider, ZaltaVex.Licensing", typeof(TcpLicenseProvider))]
		[InlineData("ZaltaVex.Licensing.Nlm.v5.HttpLicenseProvider, ZaltaVex.Licensing", typeof(HttpLicenseProvider))]
		[InlineData("ZaltaVex.Licensing.Nlm.v5.NPipeLicenseProvider, ZaltaVex.Licensing", typeof(NamedPipeLicenseProvider))]
		[InlineData("ZaltaVex.Licensing.Nlm.v5.NamedPipeLicenseProvider, ZaltaVex.Licensing", typeof(NamedPipeLicenseProvider))]
		[InlineData("ZaltaVex.Licensing.Nlm.v5.FtpLicenseProvider, ZaltaVex.Licensing", null)]
		[InlineData("ZaltaVex.Licensing.Nlm.v5.TcpLicenseProvider", null)]
		public void ResolverGivesEachProviderForItsTypeName(string name, Type expected)
		{
			NetworkLicenseProvider provider = new NetworkLicenseTypeResolver().ResolveType(name);

			Assert.Equal(expected, provider == null ? null : provider.GetType());
		}

		[Theory]
		[InlineData("http://127.0.0.1:8080/nlm/", typeof(BasicHttpBinding))]
		[InlineData("net.tcp://127.0.0.1:8731/nlm/", typeof(NetTcpBinding))]
		[InlineData("net.pipe://127.0.0.1/nlm/", typeof(NetNamedPipeBinding))]
		public void HelperGivesABindingForEachScheme(string address, Type expected)
		{
			Assert.IsType(expected, LicenseServiceHelper.CreateBinding(new Uri(address)));
		}

		[Fact]
		public void HelperRefusesAnUnknownSchemeNamingIt()
		{
			var error = Assert.Throws<NotSupportedException>(() => LicenseServiceHelper.CreateBinding(new Uri("ftp://127.0.0.1/nlm/")));

			Assert.Contains("'ftp'", error.Message);
		}

		/// <summary>
		/// Provider 0 is HTTP, 1 is TCP and 2 is named pipes. Port 0 gives 80, and the pipe address
		/// leaves the port out.
		/// </summary>
		[Theory]
		[InlineData("127.0.0.1", 8731, 1, "net.tcp://127.0.0.1:8731/nlm/")]
		[InlineData("127.0.0.1", 0, 1, "net.tcp://127.0.0.1:80/nlm/")]
		[InlineData("127.0.0.1", 8080, 0, "http://127.0.0.1:8080/nlm/")]
		[InlineData("127.0.0.1", 8731, 2, "net.pipe://127.0.0.1/nlm/")]
		public void HelperBuildsTheServiceUriOfEachProvider(string address, int port, int provider, string expected)
		{
			Assert.Equal(expected, LicenseServiceHelper.BuildServiceUri(address, port, (LMProvider)provider).ToString());
		}

		[Theory]
		[InlineData(null, null, 0)]
		[InlineData(null, "127.0.0.1", -1)]
		[InlineData("127.0.0.1", null, 1)]
		[InlineData("10.0.0.2", "10.0.0.10", -1)]
		[InlineData("10.0.0.10", "10.0.0.10", 0)]
		[InlineData("::1", "127.0.0.1", 1)]
		public void HelperOrdersTwoAddresses(string x, string y, int expected)
		{
			int order = LicenseServiceHelper.CompareAddresses(x == null ? null : IPAddress.Parse(x), y == null ? null : IPAddress.Parse(y));

			Assert.Equal(expected, Math.Sign(order));
		}
	}
}
