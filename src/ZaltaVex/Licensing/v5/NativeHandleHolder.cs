/*
 * Pairs a capture and a release through CursorMessageHandler with the lifetime of an instance,
 * meant for a using block. The constructor captures into NativeHandle when the handler is active,
 * and Dispose releases that handle when it is active. A static helper runs a delegate on a new
 * thread, blocks until it finishes and rethrows its exception on the calling thread.
 */
using System;
using System.Windows.Forms;


namespace ZaltaVex.Licensing.v5 {
	class NativeHandleHolder : IDisposable {

		public NativeHandleHolder() {
			// NativeHandle starts at zero and keeps that value when no capture happens.
			NativeHandle = IntPtr.Zero;
			if ( CursorMessageHandler.IsActive ) {
				BeginHack ();
			}
		}

		public void Dispose() {
			// IsActive is read again here instead of being remembered from construction, so
			// capture and release pair up only when it has the same value both times.
			if ( CursorMessageHandler.IsActive ) {
				EndHack ();
			}
		}

		internal IntPtr NativeHandle;

		void BeginHack() {
			CursorMessageHandler.Capture(ref NativeHandle);
		}

		void EndHack() {
			CursorMessageHandler.Release(NativeHandle);
		}

		/// <summary>
		/// Runs m on a new thread and waits for it; an exception it throws is thrown again here.
		/// </summary>
		public static void InvokeOnNewThread(MethodInvoker m) {
			ThreadInvoker x = new ThreadInvoker ();
			x.Target = m;
			x.Error = null;
			System.Threading.Thread ct = new System.Threading.Thread (new System.Threading.ThreadStart (x.Run));
			ct.Start ();
			// Join blocks the caller until the worker ends, so Error is fully set before it is
			// checked.
			ct.Join ();
			if ( x.Error != null )
				throw x.Error;
		}

		sealed class ThreadInvoker {

			internal MethodInvoker Target;
			internal Exception Error;

			internal void Run() {
				// Every exception is caught so none escapes the worker thread, and it is stored
				// for InvokeOnNewThread to rethrow after Join.
				try {
					Target ();
				} catch ( Exception ex ) {
					Error = ex;
				}
			}
		}
	}
}
