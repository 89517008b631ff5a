using System.Runtime.InteropServices;

namespace ZaltaVex.Licensing.Core {
   /// <summary>
   /// DWebBrowserEvents2, the event dispinterface of the WebBrowser control. The control calls the
   /// sink through IDispatch, so the DispId alone picks the method.
   /// </summary>
   [ComImport]
   [Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D")]
   [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
   internal interface IBrowserEvents {
      [DispId(102)]
      void StatusTextChange(string text);
      
      [DispId(108)]
      void ProgressChange(int progress, int progressMax);
      
      [DispId(105)]
      void CommandStateChange(int command, bool enable);
      
      [DispId(253)]
      void OnQuit();
      
      /// <summary>
      /// DownloadComplete (104) is the completion event without arguments; DocumentComplete (259)
      /// carries the frame and its URL, which this signature could not take.
      /// </summary>
      [DispId(104)]
      void DownloadComplete();
      
      [DispId(113)]
      void TitleChange(string text);
      
      [DispId(112)]
      void PropertyChange(string property);
      
      [DispId(250)]
      void BeforeNavigate2(object dispatch, ref object url, ref object flags, ref object targetFrameName, ref object postData, ref object headers, ref bool cancel);
      
      [DispId(269)]
      void SetSecureLockIcon(int secureLockIcon);
   }
   
   internal delegate void TextHandler(object sender, string text);
   
   internal delegate void ProgressChangedHandler(object sender, int progress, int progressMax);
   
   internal delegate void CommandHandler(object sender, BrowserHost.NavigationCapability capability, bool enable);
   
   internal delegate void SecureLockChangedHandler(object sender, BrowserHost.SecurityLevel level);
   
   /// <summary>
   /// A true result cancels the navigation.
   /// </summary>
   internal delegate bool BeforeNavigateHandler(object sender, string url, string targetFrameName, byte[] postData, string headers);
}
