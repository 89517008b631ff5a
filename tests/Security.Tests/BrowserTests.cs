using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using System.Threading;
using Xunit;
using ZaltaVex.Licensing;
using ZaltaVex.Licensing.Core;

namespace Security.Tests
{
	// There is no COM here: the WebBrowser control never loads and urlmon is missing, so the static
	// registration finds no URL moniker session. What runs is BrowserHost's own protocol path:
	// Registry, then ProtocolHandler.Start over the registered HttpProtocolHandler, then Read.
	public class BrowserTests
	{
		static readonly Type Host = typeof(BrowserHost);
		static readonly Type Protocol = Host.GetNestedType("IProtocol", BindingFlags.NonPublic);

		// BrowserHost's private IProtocolSink, answered by a proxy that records each call.
		sealed class SinkRecorder : RealProxy
		{
			internal readonly List<string> Calls = new List<string>();

			internal SinkRecorder() : base(Host.GetNestedType("IProtocolSink", BindingFlags.NonPublic))
			{
			}

			public override IMessage Invoke(IMessage message)
			{
				IMethodCallMessage call = (IMethodCallMessage)message;
				Calls.Add(call.MethodName + " " + string.Join(",", call.Args));
				return new ReturnMessage(0u, null, 0, call.LogicalCallContext, call);
			}
		}

		// An HTTP server on this machine that answers one request with the status and a page; url
		// names it under HttpProtocolHandler's protocol.
		static HttpListener ServeOnce(HttpStatusCode status, out string url)
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			ThreadPool.QueueUserWorkItem(delegate
			{
				HttpListenerContext context = listener.GetContext();
				context.Response.StatusCode = (int)status;
				byte[] page = Encoding.ASCII.GetBytes("<html>licence page</html>");
				context.Response.OutputStream.Write(page, 0, page.Length);
				context.Response.Close();
			});
			url = LicenseStrings.GetString(537) + "://127.0.0.1:" + port + "/page";
			return listener;
		}

		static object Start(string url, SinkRecorder sink, out uint result)
		{
			object handler = Activator.CreateInstance(Host.GetNestedType("ProtocolHandler", BindingFlags.NonPublic), true);
			result = (uint)Protocol.GetMethod("Start").Invoke(handler, new object[] { url, sink.GetTransparentProxy(), null, 0u, IntPtr.Zero });
			return handler;
		}

		[Fact]
		public void StaticRegistrationFillsRegistryWithBothProtocols()
		{
			Assert.IsType<ResourceProtocolHandler>(BrowserHost.Registry[LicenseStrings.GetString(536)]);
			Assert.IsType<HttpProtocolHandler>(BrowserHost.Registry[LicenseStrings.GetString(537)]);
		}

		// Before CreateSink has connected the events, nothing navigates: an empty Url queues the
		// default target and a later Url replaces it.
		[Fact]
		public void UrlWaitsInPendingUrlUntilTheSinkExists()
		{
			using (BrowserHost browser = new BrowserHost())
			{
				browser.Url = "";
				Assert.Equal(LicenseStrings.GetString(540), browser.PendingUrl);
				browser.Url = "http://127.0.0.1/page";
				Assert.Equal("http://127.0.0.1/page", browser.PendingUrl);
			}
		}

		// The control reports the back command's state with id 2 and the forward command's with 1.
		[Fact]
		public void CommandStateEventsSetCanGoBackAndCanGoForward()
		{
			using (BrowserHost browser = new BrowserHost())
			{
				browser.CommandStateChanged += delegate { };
				IBrowserEvents events = browser;
				events.CommandStateChange(2, true);
				events.CommandStateChange(1, true);
				Assert.True(browser.CanGoBack);
				Assert.True(browser.CanGoForward);
			}
		}

		[Fact]
		public void ProtocolHandlerReadsHttpProtocolHandlerContentOverHttp()
		{
			string url;
			HttpListener listener = ServeOnce(HttpStatusCode.OK, out url);
			SinkRecorder sink = new SinkRecorder();
			uint result;
			object handler = Start(url, sink, out result);
			IntPtr buffer = Marshal.AllocHGlobal(100);
			object[] args = new object[] { buffer, 100u, 0u };
			Protocol.GetMethod("Read").Invoke(handler, args);
			string text = Marshal.PtrToStringAnsi(buffer, (int)(uint)args[2]);
			Protocol.GetMethod("Read").Invoke(handler, args);
			Marshal.FreeHGlobal(buffer);
			listener.Stop();

			Assert.Equal(0u, result);
			Assert.Equal("<html>licence page</html>", text);
			Assert.Equal(0u, args[2]);
			string progress = "ReportProgress 5," + LicenseStrings.GetString(533);
			Assert.Equal(new[] { "ReportData 1,0,100", progress, progress, "ReportData 4,100,100", "ReportResult 0,200," + LicenseStrings.GetString(534) }, sink.Calls);
		}

		// A refusing server and an unregistered protocol both give INET_E_OBJECT_NOT_FOUND, and the
		// sink hears nothing.
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void ProtocolHandlerStartFailsWithoutContent(bool registered)
		{
			string url = "unregistered://127.0.0.1/page";
			HttpListener listener = registered ? ServeOnce(HttpStatusCode.NotFound, out url) : null;
			SinkRecorder sink = new SinkRecorder();
			uint result;
			Start(url, sink, out result);
			if (listener != null)
				listener.Stop();

			Assert.Equal(0x800C0006u, result);
			Assert.Empty(sink.Calls);
		}
	}
}
