// PLACEHOLDER: compile-only declarations, to be replaced by the embedded-browser work.
using System;

namespace ZaltaVex.Licensing.Core
{
	internal interface IBrowserEvents
	{
		void __nf4e48e664a603543865edc77(string text);
		void __nf4e48e664a603543865edc77(int progress, int progressMax);
		void __nf4e48e664a603543865edc77(int command, bool enable);
		void __nf4e48e664a603543865edc77();
		void __n1f25b319b4010902261d3041();
		void __n1f25b319b4010902261d3041(string text);
		void __n448f8057d0bbd8fa83378543(string property);
		void __nf4e48e664a603543865edc77(object dispatch, ref object url, ref object flags, ref object targetFrameName, ref object postData, ref object headers, ref bool cancel);
		void __nf4e48e664a603543865edc77(int secureLockIcon);
	}
	internal delegate void TextHandler(object sender, string text);
	internal delegate void ProgressHandler2(object sender, int progress, int progressMax);
	internal delegate void CommandHandler(object sender, BrowserHost.NavigationCapability capability, bool enable);
	internal delegate void SecureLockHandler2(object sender, BrowserHost.SecurityLevel level);
	internal delegate bool NavigatingHandler2(object sender, string url, string targetFrameName, byte[] postData, string headers);
	internal interface IProtocolRegistration { }
	internal class ProtocolHandlerA : IProtocolRegistration { }
	internal sealed partial class BrowserHost
	{
		public BrowserHost() : base("8856f961-340a-11d0-a96b-00c04fd705a2") { }
		static void cfy(string protocol, IProtocolRegistration handler) { }
		void cgb(string url) { }
		private sealed partial class ProtocolInfoFactory
		{
			uint IProtocolInfo.QueryInfo(string url, uint queryOption, uint queryFlags, IntPtr buffer, uint bufferLength, ref uint resultLength, uint reserved) { return 0; }
		}
		private sealed partial class ProtocolHandler
		{
			uint IProtocol.Start(string url, IProtocolSink sink, IBindInfo bindInfo, uint flags, IntPtr reserved) { return 0; }
		}
	}
}
