using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ZaltaVex.Licensing.Core {
   internal sealed partial class BrowserHost {
      public BrowserHost() : base("{8856f961-340a-11d0-a96b-00c04fd705a2}") {
      }
      
      /// <summary>
      /// Registry answers Start for the protocol. Where a URL moniker session exists, the protocol
      /// is also registered with it, so the browser asks infoFactory for its ProtocolHandler.
      /// Without urlmon (outside Windows) there is no session.
      /// </summary>
      static void RegisterProtocol(string protocol, IProtocolRegistration handler) {
         Registry[protocol] = handler;
         ISession session;
         try {
            if (CoInternetGetSession(0, out session, 0) != 0 || session == null) return;
         } catch (DllNotFoundException) {
            return;
         }
         if (infoFactory == null) infoFactory = new ProtocolInfoFactory();
         Guid classId = typeof(ProtocolInfoFactory).GUID;
         session.RegisterNameSpace(infoFactory, ref classId, protocol, 0, IntPtr.Zero, 0);
      }
      
      /// <summary>
      /// Until CreateSink has connected the events, the URL waits in PendingUrl.
      /// </summary>
      void Navigate(string url) {
         if (SinkCookie == null) {
            PendingUrl = url;
            return;
         }
         PendingUrl = null;
         ControlType.InvokeMember(LicenseStrings.GetString(549), BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, ControlObject, new object[] {url});
      }
      
      /// <summary>
      /// The handler that Registry holds for the protocol before the URL's first colon, or null
      /// when there is none, it is disabled or it refuses the URL.
      /// </summary>
      static IProtocolRegistration FindHandler(string url, out Uri uri) {
         uri = null;
         int colon = url.IndexOf(':');
         IProtocolRegistration handler = colon > 0 ? Registry[url.Substring(0, colon)] as IProtocolRegistration : null;
         if (handler == null || !handler.IsEnabled || !Uri.TryCreate(url, UriKind.Absolute, out uri) || !handler.ValidateUri(uri)) return null;
         return handler;
      }
      
      private sealed partial class ProtocolInfoFactory {
         /// <summary>
         /// Only QUERY_CAN_NAVIGATE (7) is answered, with a four-byte 1 where a registered handler
         /// takes the URL and 0 elsewhere. Other options are left to urlmon's default.
         /// </summary>
         uint IProtocolInfo.QueryInfo(string url, uint queryOption, uint queryFlags, IntPtr buffer, uint bufferLength, ref uint resultLength, uint reserved) {
            if (queryOption != 7) return HrCodes.HrQueryOptionUnknown;
            Uri uri;
            byte[] answer = FindHandler(url, out uri) != null ? OneBytes : ZeroBuffer;
            resultLength = (uint) answer.Length;
            if (bufferLength < answer.Length) return HrCodes.HrFalse;
            Marshal.Copy(answer, 0, buffer, answer.Length);
            return HrCodes.HrOk;
         }
      }
      
      private sealed partial class ProtocolHandler {
         /// <summary>
         /// An unknown protocol, a refused URL or a handler with no content gives
         /// HrObjectNotFound. Otherwise the sink learns that data is ready, and Read delivers it.
         /// </summary>
         uint IProtocol.Start(string url, IProtocolSink sink, IBindInfo bindInfo, uint flags, IntPtr reserved) {
            this.sink = sink;
            Uri uri;
            IProtocolRegistration handler = FindHandler(url, out uri);
            if (handler != null) Content = handler.GetContent(uri);
            if (Content == null) return HrCodes.HrObjectNotFound;
            sink.ReportData(1, 0, 100);
            return HrCodes.HrOk;
         }
      }
   }
}
