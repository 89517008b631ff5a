/*
 * Hosts an ActiveX browser control inside a Windows Forms control and adds in-process URL protocol
 * support. BrowserHost drives the control through reflection on the object that GetOcx returns,
 * calling members whose names come from LicenseStrings ids. It receives the control's events
 * through a connection point and forwards each one to a matching .NET event. AttachInterfaces must
 * run before any member that uses ControlObject or ControlType, and CreateSink navigates to
 * PendingUrl once the sink is connected. The nested factory and protocol classes implement the COM
 * interfaces declared at the end and copy a Stream to the browser in chunks of up to 8192 bytes.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Text;
using System.Web;
using System.Windows.Forms;

namespace ZaltaVex.Licensing.Core {
   [AxHost.ClsidAttribute("{8856f961-340a-11d0-a96b-00c04fd705a2}")]
   internal sealed partial class BrowserHost : AxHost, IBrowserEvents {
      /// <summary>
      /// The control's COM object and its runtime Type, both set by AttachInterfaces. Every
      /// reflective call below goes through this pair, so they must be set before those calls run.
      /// </summary>
      internal object ControlObject;
      internal Type ControlType;
      /// <summary>
      /// Read by CreateSink: when it is non-null, the host navigates to it right after the event
      /// sink is connected.
      /// </summary>
      internal string PendingUrl;
      /// <summary>
      /// Links the control's event source to this object as the IBrowserEvents sink. DetachSink
      /// disconnects it.
      /// </summary>
      internal AxHost.ConnectionPointCookie SinkCookie;
      /// <summary>
      /// Backing delegates for the public events below. Each IBrowserEvents callback invokes its
      /// delegate directly and skips the call when the delegate is null, meaning there are no
      /// subscribers.
      /// </summary>
      internal TextHandler StatusTextHandler;
      internal ProgressChangedHandler ProgressHandler;
      internal CommandHandler CommandStateHandler;
      internal EventHandler DownloadCompleteHandler;
      internal EventHandler QuitHandler;
      internal TextHandler TitleHandler;
      internal TextHandler PropertyHandler;
      internal SecureLockChangedHandler SecureLockHandler;
      internal BeforeNavigateHandler NavigatingHandler;
      /// <summary>
      /// Hold the last enable state that CommandStateChange reported for Back and Forward. Both
      /// start false and are exposed read-only through CanGoBack and CanGoForward.
      /// </summary>
      internal bool CanGoBackFlag;
      internal bool CanGoForwardFlag;
      private static ProtocolInfoFactory infoFactory;
      /// <summary>
      /// A static table shared by every BrowserHost instance and created once, in the static
      /// constructor.
      /// </summary>
      internal static Hashtable Registry;
      
      /// <summary>
      /// Custom accessors combine subscribers into the internal delegate fields, so the COM
      /// callbacks can invoke the combined delegate without another lookup.
      /// </summary>
      public event TextHandler StatusTextChanged {
         add { StatusTextHandler += value; }
         remove { StatusTextHandler -= value; }
      }
      
      public event ProgressChangedHandler ProgressChanged {
         add { ProgressHandler += value; }
         remove { ProgressHandler -= value; }
      }
      
      public event CommandHandler CommandStateChanged {
         add { CommandStateHandler += value; }
         remove { CommandStateHandler -= value; }
      }
      
      public event EventHandler DownloadComplete {
         add { DownloadCompleteHandler += value; }
         remove { DownloadCompleteHandler -= value; }
      }
      
      public event EventHandler Quit {
         add { QuitHandler += value; }
         remove { QuitHandler -= value; }
      }
      
      public event TextHandler TitleChanged {
         add { TitleHandler += value; }
         remove { TitleHandler -= value; }
      }
      
      public event TextHandler PropertyChanged {
         add { PropertyHandler += value; }
         remove { PropertyHandler -= value; }
      }
      
      public event SecureLockChangedHandler SecureLockChanged {
         add { SecureLockHandler += value; }
         remove { SecureLockHandler -= value; }
      }
      
      /// <summary>
      /// Handlers return a bool, and BeforeNavigate2 turns a true result into a cancelled
      /// navigation.
      /// </summary>
      public event BeforeNavigateHandler BeforeNavigate {
         add { NavigatingHandler += value; }
         remove { NavigatingHandler -= value; }
      }
      
      /// <summary>
      /// P/Invoke into urlmon. The ISession it returns declares RegisterNameSpace, which adds a
      /// protocol factory to the session.
      /// </summary>
      [DllImport("urlmon", EntryPoint="CoInternetGetSession")]
      private static extern int CoInternetGetSession(uint mode, out ISession session, uint reserved);
      /// <summary>
      /// This runs once, before the type is first used. Registry is created before the two
      /// RegisterProtocol calls so that it already exists when they run.
      /// </summary>
      static BrowserHost() {
         Registry = new Hashtable();
         // Each call pairs the protocol name string for one LicenseStrings id with a new handler
         // instance, in the order 536 and then 537.
         RegisterProtocol(LicenseStrings.GetString(536), new ResourceProtocolHandler());
         RegisterProtocol(LicenseStrings.GetString(537), new HttpProtocolHandler());
      }
      
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public string Url {
         get {
            // Returns null until AttachInterfaces has set ControlType. Otherwise it reads a
            // control property by reflection and casts it with as, so a non-string value also
            // yields null.
            if (ControlType == null) return null;
            return ControlType.InvokeMember(LicenseStrings.GetString(550), BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty, null, ControlObject, new object[0]) as string;
         }
         
         set {
            string url = value;
            // A null or empty value is replaced by the string for id 540, the same target
            // WriteHtml navigates to first. Setting Url therefore never hands an empty string to
            // Navigate.
            if (value == null || value.Length == 0) url = LicenseStrings.GetString(540);
            Navigate(url);
         }
      }
      
      public bool CanGoBack {
         get {
            return CanGoBackFlag;
         }
      }
      
      public bool CanGoForward {
         get {
            return CanGoForwardFlag;
         }
      }
      
      protected override void AttachInterfaces() {
         ControlObject = GetOcx();
         // Throwing here stops the host before any reflective call can run against a null
         // ControlObject or ControlType.
         if (ControlObject == null) throw new NotSupportedException();
         ControlType = ControlObject.GetType();
      }

      protected override void CreateSink() {
         SinkCookie = new AxHost.ConnectionPointCookie(ControlObject, this, typeof(IBrowserEvents)); 
         // The navigation happens after the cookie is created, so events raised while PendingUrl
         // loads reach the IBrowserEvents methods below.
         if (PendingUrl != null) Navigate(PendingUrl);
      }

      protected override void DetachSink() {
         try {
            // Any exception from Disconnect is swallowed, so detaching never throws. SinkCookie
            // keeps its value either way.
            if (SinkCookie != null) SinkCookie.Disconnect();
         } catch {
         }
      }
      
      public void WriteHtml(string html) {
         // Does nothing before AttachInterfaces has run.
         if (ControlObject == null) return;
         bool hadFocus = this.ContainsFocus;
         // If focus is inside the browser, it moves to the next control for the duration of the
         // write and is given back at the end.
         if (hadFocus) this.SelectNextControl(this, true, true, true, true);
         // The order is: navigate to the id 540 target, call method 544, read the document
         // property (541), call method 542 with the html and then method 543, call 544 again, and
         // finally restore focus.
         Navigate(LicenseStrings.GetString(540));
         SuspendRendering();
         object document = ControlType.InvokeMember(LicenseStrings.GetString(541), BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty, null, ControlObject, new object[0]);
         Type documentType = document.GetType();
         documentType.InvokeMember(LicenseStrings.GetString(542), BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, document, new object[] {html});
         documentType.InvokeMember(LicenseStrings.GetString(543), BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, document, new object[0]);
         SuspendRendering();
         if (hadFocus) this.Focus();
      }
      
      public void SuspendRendering() {
         try {
            // Calls method id 544 by reflection. Any exception is caught and ignored, so callers
            // get no sign of failure.
            ControlType.InvokeMember(LicenseStrings.GetString(544), BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, ControlObject, new object[0]);
         } catch (Exception) {
         }
      }
      
      public void StopLoading() {
         try {
            // Follows the same pattern as SuspendRendering with method id 545: failures are
            // swallowed silently.
            ControlType.InvokeMember(LicenseStrings.GetString(545), BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, ControlObject, new object[0]);
         } catch {
         }
      }
      
      public void GoBack() {
         try {
            // Failures are swallowed. CanGoBack reflects the control's last report and can be
            // checked before calling.
            ControlType.InvokeMember(LicenseStrings.GetString(546), BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, ControlObject, new object[0]);
         } catch {
         }
      }
      
      public void GoForward() {
         try {
            // Failures are swallowed. CanGoForward reflects the control's last report and can be
            // checked before calling.
            ControlType.InvokeMember(LicenseStrings.GetString(547), BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, ControlObject, new object[0]);
         } catch {
         }
      }
      
      public void Print(bool withoutPrompt) {
         // true prints without asking the user and false shows the print dialog first.
         // PrintWithPrompt is the false case.
         this.ExecCommand(BrowserCommand.Print, withoutPrompt ? ExecOptions.DontPromptUser : ExecOptions.PromptUser);
      }
      
      public void PrintWithPrompt() {
         this.Print(false);
      }
      
      public void ExecCommand(BrowserCommand command, ExecOptions options) {
         // The method receives four arguments: the command and options as given, then Type.Missing
         // twice, which reflection passes as omitted optional arguments. Unlike the navigation
         // wrappers, this method lets exceptions propagate to the caller.
         object[] args = new object[] {command, options, Type.Missing, Type.Missing};
         ControlType.InvokeMember(LicenseStrings.GetString(548), BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, ControlObject, args);
      }
      
      void IBrowserEvents.StatusTextChange(string text) {
         // Each event method passes this as the sender, forwards its arguments unchanged, and does
         // nothing when no handler is attached.
         if (StatusTextHandler != null) StatusTextHandler(this, text);
      }
      
      void IBrowserEvents.ProgressChange(int progress, int progressMax) {
         if (ProgressHandler != null) ProgressHandler(this, progress, progressMax);
      }
      
      void IBrowserEvents.CommandStateChange(int command, bool enable) {
         // The flags are updated only inside this check. With no CommandStateChanged subscribers,
         // CanGoBack and CanGoForward keep their previous values.
         if (CommandStateHandler != null) {
            // Raw command ids are cast without checking. Ids other than Back (2) and Forward (1)
            // are still passed on but change no flag.
            NavigationCapability capability = (NavigationCapability) command;
            switch (capability) {
               case NavigationCapability.Back: 
                  CanGoBackFlag = enable;
                  break;
               
               case NavigationCapability.Forward: 
                  CanGoForwardFlag = enable;
                  break;
            }
            // Example: command 2 with enable true sets CanGoBackFlag to true, and then handlers
            // receive Back and true.
            CommandStateHandler(this, capability, enable);
         }
      }
      
      void IBrowserEvents.OnQuit() {
         if (QuitHandler != null) QuitHandler(this, EventArgs.Empty);
      }
      
      void IBrowserEvents.DownloadComplete() {
         if (DownloadCompleteHandler != null) DownloadCompleteHandler(this, EventArgs.Empty);
      }
      
      void IBrowserEvents.TitleChange(string text) {
         if (TitleHandler != null) TitleHandler(this, text);
      }
      
      void IBrowserEvents.PropertyChange(string property) {
         if (PropertyHandler != null) PropertyHandler(this, property);
      }
      
      void IBrowserEvents.BeforeNavigate2(object dispatch, ref object url, ref object flags, ref object targetFrameName, ref object postData, ref object headers, ref bool cancel) {
         // The as-casts turn values of unexpected types into null for the handler. A true result
         // cancels the navigation.
         if (NavigatingHandler != null && NavigatingHandler(this, url as string, targetFrameName as string, postData as byte[], headers as string)) {
            cancel = true;
         }
      }
      
      void IBrowserEvents.SetSecureLockIcon(int secureLockIcon) {
         // The raw icon value is cast without a range check, so values outside 0 to 6 reach
         // handlers as unnamed SecurityLevel values.
         if (SecureLockHandler != null) SecureLockHandler(this, (SecurityLevel) secureLockIcon);
      }
      
      protected override void OnVisibleChanged(EventArgs e) {
         base.OnVisibleChanged(e);
         // The handle is recreated only when the control becomes visible after its handle already
         // exists. Showing it before a handle is created skips this step.
         if (this.Visible && this.IsHandleCreated) this.RecreateHandle();
      }
      
      /// <summary>
      /// HrOk and HrFalse are success results. Every other value is above 2147483647, so its high
      /// bit is set and COM treats it as a failure.
      /// </summary>
      private struct HrCodes {
         internal const uint HrOk = 0u;
         
         internal const uint HrFalse = 1u;
         
         /// <summary>
         /// These are raw HRESULT bit patterns. The PreserveSig interface methods below return them
         /// as uint values instead of raising exceptions.
         /// </summary>
         internal const uint HrPending = 2147483658u;
         
         internal const uint HrNoInterface = 2147500034u;
         
         internal const uint HrNoAggregation = 2147746064u;
         
         internal const uint HrDefaultAction = 2148270097u;
         
         internal const uint HrObjectNotFound = 2148270086u;
         
         internal const uint HrQueryOptionUnknown = 2148270099u;
      }
      
      [Guid("12A06489-7498-4492-BB48-12D35A470AE9")]
      private sealed partial class ProtocolInfoFactory : IObjectFactory, IProtocolInfo {
         /// <summary>
         /// Set once by the static constructor. OneBytes holds the four bytes of the int 1 in the
         /// machine's byte order, and ZeroBuffer holds four zero bytes.
         /// </summary>
         internal static readonly byte[] OneBytes;
         internal static readonly byte[] ZeroBuffer;
         public ProtocolInfoFactory() {
         }
         
         static ProtocolInfoFactory() {
            OneBytes = BitConverter.GetBytes(1);
            ZeroBuffer = new byte[4];
         }
         
         uint IObjectFactory.CreateInstance(IntPtr outer, ref Guid interfaceId, out IntPtr instance) {
            instance = IntPtr.Zero;
            // Aggregation is refused: a non-null outer unknown returns HrNoAggregation and leaves
            // instance zero.
            if (outer != IntPtr.Zero) return HrCodes.HrNoAggregation;
            instance = IntPtr.Zero;
            // GenerateGuidForType on a ComImport interface yields its Guid attribute. Each
            // IProtocol request gets a new ProtocolHandler, and any other interface gets
            // HrNoInterface.
            if (interfaceId == Marshal.GenerateGuidForType(typeof(IProtocol))) {
               ProtocolHandler handler = new ProtocolHandler();
               // GetComInterfaceForObject returns a pointer with its reference count already
               // incremented, so the caller that receives instance owns that reference.
               instance = Marshal.GetComInterfaceForObject(handler, typeof(IProtocol));
               return HrCodes.HrOk;
            }
            return HrCodes.HrNoInterface;
         }
         
         uint IObjectFactory.LockServer(bool lockServer) {
            // Lock requests are accepted and ignored, and no server count is kept.
            return HrCodes.HrOk;
         }
         
         uint IProtocolInfo.ParseUrl(string url, uint parseAction, uint parseFlags, IntPtr result, uint resultLength, out uint resultSize, uint reserved) {
            // All three URL services return HrDefaultAction and produce no output. resultSize is
            // zeroed so the out value is defined.
            resultSize = 0;
            return HrCodes.HrDefaultAction;
         }
         
         uint IProtocolInfo.CombineUrl(string baseUrl, string relativeUrl, uint combineFlags, IntPtr result, uint resultLength, out uint resultSize, uint reserved) {
            resultSize = 0;
            return HrCodes.HrDefaultAction;
         }
         
         uint IProtocolInfo.CompareUrls(string firstUrl, string secondUrl, uint compareFlags) {
            return HrCodes.HrDefaultAction;
         }
      }
      
      [Guid("22F8F04F-556F-4DE5-90D6-C3817ED609E8")]
      private sealed partial class ProtocolHandler : IDisposable, IProtocol {
         /// <summary>
         /// Read calls this to report progress, data and the final result. It dereferences the
         /// field without a check, so it must be set before the first Read.
         /// </summary>
         private IProtocolSink sink;
         /// <summary>
         /// The stream served to the browser. When it is null, Read has nothing to return.
         /// Terminate and the end-of-data branch of Read both close it and set it to null.
         /// </summary>
         internal Stream Content;
         internal byte[] ReadBuffer;
         public ProtocolHandler() {
            // 8192 is the largest number of bytes Read copies per call, whatever count the caller
            // requests.
            ReadBuffer = new byte[8192];
         }
         
         public void Dispose() {
            // Closes Content if it is still open but leaves the field set, unlike Terminate, which
            // clears it.
            if (Content != null) Content.Close();
            GC.SuppressFinalize(this);
         }
         
         uint IProtocol.Continue(IntPtr protocolData) {
            // Continue, Abort, Suspend, Resume, Seek, LockRequest and UnlockRequest report success
            // without other work. After an Abort, Content stays open until Terminate or Dispose
            // runs.
            return HrCodes.HrOk;
         }
         
         uint IProtocol.Abort(uint reason, uint options) {
            return HrCodes.HrOk;
         }
         
         uint IProtocol.Terminate(uint options) {
            if (Content != null) {
               Content.Close();
               Content = null;
            }
            return HrCodes.HrOk;
         }
         
         uint IProtocol.Suspend() {
            return HrCodes.HrOk;
         }
         
         uint IProtocol.Resume() {
            return HrCodes.HrOk;
         }
         
         uint IProtocol.Read(IntPtr buffer, uint count, out uint bytesRead) {
            if (Content == null) {
               bytesRead = 0;
               return HrCodes.HrFalse;
            }
            // Trace with a requested count of 10000, clamped to 8192. If the stream yields 8192
            // bytes, Read returns HrOk. If it yields 3000, Read returns HrFalse. If it yields 0,
            // Read reports data flags 4 at 100 of 100 and result 200, closes the stream, and
            // returns HrFalse. Any later call then hits the null check above.
            count = (uint) Math.Min(count, ReadBuffer.Length);
            bytesRead = (uint) Content.Read(ReadBuffer, 0, (int) count);
            // Only the bytes actually read are copied, but the caller's unmanaged buffer must hold
            // at least count bytes.
            Marshal.Copy(ReadBuffer, 0, buffer, (int) bytesRead);
            // Progress status 5 is reported on every call that reaches this line, including the
            // final empty read.
            sink.ReportProgress(5, LicenseStrings.GetString(533));
            if (bytesRead == 0) {
               sink.ReportData(4, 100, 100);
               sink.ReportResult(0, 200, LicenseStrings.GetString(534));
               if (Content != null) Content.Close();
               Content = null;
            }
            if (bytesRead >= count)
               return HrCodes.HrOk;
            else
               return HrCodes.HrFalse;
         }
         
         uint IProtocol.Seek(long move, uint origin, out ulong newPosition) {
            // Reports position 0 and success without moving Content.
            newPosition = 0;
            return HrCodes.HrOk;
         }
         
         uint IProtocol.LockRequest(uint options) {
            return HrCodes.HrOk;
         }
         
         uint IProtocol.UnlockRequest() {
            return HrCodes.HrOk;
         }
      }
      
      /// <summary>
      /// The values match the raw command ids cast in CommandStateChange: 1 is Forward and 2 is
      /// Back. UpdateCommands is -1, which has every bit set.
      /// </summary>
      [Flags]
      public enum NavigationCapability {
         Forward = 1,
         
         Back = 2,
         
         UpdateCommands = -1
      }
      
      /// <summary>
      /// The values are the integers cast from the icon argument in SetSecureLockIcon.
      /// </summary>
      public enum SecurityLevel {
         Unsecured = 0,
         
         MixedSecurity = 1,
         
         SecureUnknownBits = 2,
         
         Secure40Bit = 3,
         
         Secure56Bit = 4,
         
         SecureFortezza = 5,
         
         Secure128Bit = 6
      }
      
      /// <summary>
      /// Sent as the second argument by ExecCommand. Print picks DontPromptUser (2) or PromptUser
      /// (1), values that are not in declaration order.
      /// </summary>
      public enum ExecOptions {
         DoDefault = 0,
         
         DontPromptUser = 2,
         
         PromptUser = 1,
         
         ShowHelp = 3
      }
      
      /// <summary>
      /// Listed alphabetically rather than by value. ExecCommand passes the numeric value to the
      /// control.
      /// </summary>
      public enum BrowserCommand {
         AllowUILessSaveAs = 46,
         
         ClearSelection = 18,
         
         Close = 45,
         
         Copy = 12,
         
         Cut = 11,
         
         Delete = 33,
         
         DontDownloadCss = 47,
         
         EnableInteraction = 36,
         
         Find = 32,
         
         FocusViewControls = 57,
         
         FocusViewControlsQuery = 58,
         
         GetPrintTemplate = 52,
         
         GetZoomRange = 20,
         
         HideToolbars = 24,
         
         HttpEquiv = 34,
         
         HttpEquivDone = 35,
         
         New = 2,
         
         OnToolbarActivated = 31,
         
         OnUnload = 37,
         
         Open = 1,
         
         PageActionBlocked = 55,
         
         PageActionUIQuery = 56,
         
         PageSetup = 8,
         
         Paste = 13,
         
         PasteSpecial = 14,
         
         PreRefresh = 39,
         
         Print = 6,
         
         Print2 = 49,
         
         PrintPreview = 7,
         
         PrintPreview2 = 50,
         
         Properties = 10,
         
         PropertyBag2 = 38,
         
         Redo = 16,
         
         Refresh = 22,
         
         Save = 3,
         
         SaveAs = 4,
         
         SaveCopyAs = 5,
         
         SelectAll = 17,
         
         SetDownloadState = 29,
         
         SetPrintTemplate = 51,
         
         SetProgressMax = 25,
         
         SetProgressPos = 26,
         
         SetProgressText = 27,
         
         SetTitle = 28,
         
         ShowFind = 42,
         
         ShowMessage = 41,
         
         ShowPageActionMenu = 59,
         
         ShowPageSetup = 43,
         
         ShowPrint = 44,
         
         ShowScriptError = 40,
         
         Spell = 9,
         
         Stop = 23,
         
         StopDownload = 30,
         
         Undo = 15,
         
         UpdateCommands = 21,
         
         UpdatePageStatus = 48,
         
         Zoom = 19
      }
      
      [ComImport]
      [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
      [Guid("00000001-0000-0000-C000-000000000046")]
      private interface IObjectFactory {
         /// <summary>
         /// PreserveSig keeps each method returning the raw uint result rather than turning failure
         /// codes into exceptions.
         /// </summary>
         [MethodImpl(MethodImplOptions.PreserveSig)]
         uint CreateInstance([In] IntPtr outer, [In] ref Guid interfaceId, out IntPtr instance);
         
         [MethodImpl(MethodImplOptions.PreserveSig)]
         uint LockServer([In] bool lockServer);
      }
      
      [ComImport]
      [Guid("79eac9e7-baf9-11ce-8c82-00aa004ba90b")]
      [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
      private interface ISession {
         [MethodImpl(MethodImplOptions.PreserveSig)]
         uint RegisterNameSpace([In] [MarshalAs(UnmanagedType.Interface)] IObjectFactory factory, [In] ref Guid classId, [In] [MarshalAs(UnmanagedType.LPWStr)] string protocol, [In] uint patternCount, [In] IntPtr patterns, [In] uint reserved);
         
         /// <summary>
         /// Methods declared without PreserveSig return void, and the interop layer converts their
         /// failing HRESULTs into exceptions.
         /// </summary>
         void UnregisterNameSpace([In] [MarshalAs(UnmanagedType.Interface)] IObjectFactory factory, [In] [MarshalAs(UnmanagedType.LPWStr)] string protocol);
         
         void RegisterMimeFilter([In] [MarshalAs(UnmanagedType.Interface)] IObjectFactory factory, [In] ref Guid classId, [In] [MarshalAs(UnmanagedType.LPWStr)] string mimeType);
         
         void UnregisterMimeFilter([In] [MarshalAs(UnmanagedType.Interface)] IObjectFactory factory, [In] [MarshalAs(UnmanagedType.LPWStr)] string mimeType);
         
         void CreateBinding([In] IntPtr bindContext, [In] [MarshalAs(UnmanagedType.LPWStr)] string url, [In] IntPtr outer, [Out] IntPtr unknown, [Out] IntPtr protocol, [In] uint options);
         
         void SetSessionOption([In] uint option, [In] [MarshalAs(UnmanagedType.LPArray, SizeConst=0)] byte[] buffer, [In] uint bufferLength, [In] uint reserved);
         
         void GetSessionOption([In] uint option, [In] [Out] [MarshalAs(UnmanagedType.LPArray, SizeConst=0)] byte[] buffer, [In] [Out] ref uint bufferLength, [In] uint reserved);
      }
      
      [ComImport]
      [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
      [Guid("79eac9e4-baf9-11ce-8c82-00aa004ba90b")]
      private interface IProtocol {
         [MethodImpl(MethodImplOptions.PreserveSig)]
         uint Start([In] [MarshalAs(UnmanagedType.LPWStr)] string url, [In] [MarshalAs(UnmanagedType.Interface)] IProtocolSink sink, [In] [MarshalAs(UnmanagedType.Interface)] IBindInfo bindInfo, [In] uint flags, [In] IntPtr reserved);
         
         [MethodImpl(MethodImplOptions.PreserveSig)]
         uint Continue([In] IntPtr protocolData);
         
         [MethodImpl(MethodImplOptions.PreserveSig)]
         uint Abort([In] uint reason, [In] uint options);
         
         [MethodImpl(MethodImplOptions.PreserveSig)]
         uint Terminate([In] uint options);
         
         [MethodImpl(MethodImplOptions.PreserveSig)]
         uint Suspend();
         
         [MethodImpl(MethodImplOptions.PreserveSig)]
         uint Resume();
         
         /// <summary>
         /// The buffer is unmanaged memory supplied by the caller, and bytesRead reports how much
         /// of it was filled.
         /// </summary>
         [MethodImpl(MethodImplOptions.PreserveSig)]
         uint Read([In] IntPtr buffer, [In] uint count, out uint bytesRead);
         
         [MethodImpl(MethodImplOptions.PreserveSig)]
         uint Seek([In] long move, [In] uint origin, out ulong newPosition);
         
         [MethodImpl(MethodImplOptions.PreserveSig)]
         uint LockRequest([In] uint options);
         
         [MethodImpl(MethodImplOptions.PreserveSig)]
         uint UnlockRequest();
      }
      
      [ComImport]
      [Guid("79eac9e5-baf9-11ce-8c82-00aa004ba90b")]
      [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
      private interface IProtocolSink {
         /// <summary>
         /// Read calls ReportProgress, ReportData and ReportResult and ignores their return values.
         /// </summary>
         [MethodImpl(MethodImplOptions.PreserveSig)]
         uint SwitchProtocol([In] IntPtr protocolData);
         
         [MethodImpl(MethodImplOptions.PreserveSig)]
         uint ReportProgress([In] uint statusCode, [In] [MarshalAs(UnmanagedType.LPWStr)] string statusText);
         
         [MethodImpl(MethodImplOptions.PreserveSig)]
         uint ReportData([In] uint flags, [In] uint progress, [In] uint progressMax);
         
         [MethodImpl(MethodImplOptions.PreserveSig)]
         uint ReportResult([In] uint result, [In] uint error, [In] [MarshalAs(UnmanagedType.LPWStr)] string resultText);
      }
      
      [ComImport]
      [Guid("79eac9e1-baf9-11ce-8c82-00aa004ba90b")]
      [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
      private interface IBindInfo {
         [MethodImpl(MethodImplOptions.PreserveSig)]
         uint GetBindInfo(out uint flags, [In] [Out] IntPtr bindInfo);
         
         [MethodImpl(MethodImplOptions.PreserveSig)]
         uint GetBindString([In] uint stringType, [In] [Out] [MarshalAs(UnmanagedType.LPWStr)] ref string value, [In] uint count, [In] [Out] ref uint fetched);
      }
      
      [ComImport]
      [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
      [Guid("79eac9ec-baf9-11ce-8c82-00aa004ba90b")]
      private interface IProtocolInfo {
         [MethodImpl(MethodImplOptions.PreserveSig)]
         uint ParseUrl([MarshalAs(UnmanagedType.LPWStr)] string url, uint parseAction, uint parseFlags, IntPtr result, uint resultLength, out uint resultSize, uint reserved);
         
         [MethodImpl(MethodImplOptions.PreserveSig)]
         uint CombineUrl([MarshalAs(UnmanagedType.LPWStr)] string baseUrl, [MarshalAs(UnmanagedType.LPWStr)] string relativeUrl, uint combineFlags, IntPtr result, uint resultLength, out uint resultSize, uint reserved);
         
         [MethodImpl(MethodImplOptions.PreserveSig)]
         uint CompareUrls([MarshalAs(UnmanagedType.LPWStr)] string firstUrl, [MarshalAs(UnmanagedType.LPWStr)] string secondUrl, uint compareFlags);
         
         /// <summary>
         /// Unlike the out size parameters of ParseUrl and CombineUrl, resultLength here is passed
         /// by ref.
         /// </summary>
         [MethodImpl(MethodImplOptions.PreserveSig)]
         uint QueryInfo([MarshalAs(UnmanagedType.LPWStr)] string url, uint queryOption, uint queryFlags, IntPtr buffer, uint bufferLength, ref uint resultLength, uint reserved);
      }
   }
}
