/*
 * Carries the outcome of a server call: success, any exception, a returned license copy and a
 * retry hint, all fixed at construction, with only IsNetworkError changeable afterwards.
 */
using System;

namespace ZaltaVex.Licensing.v5
{
	[global::System.Serializable()]
	sealed class ServerResult
	{
		bool _success;
		Exception _exception;
		License _copyLicense;
		bool _retry;
		bool _connectionError;

		public ServerResult(bool success, Exception exception, License copyLicense, bool retry)
		{
			_success = success;
			_exception = exception;
			_copyLicense = copyLicense;
			_retry = retry;

			// True only when the exception wraps a WebException as its InnerException; a
			// WebException passed in directly gives false.
			_connectionError = (exception != null && exception.InnerException is System.Net.WebException);
		}

		public bool Success
		{ 
			get { return _success; }
		}
		public Exception Failure
		{ 
			get { return _exception; }
		}
		public License CopyLicense
		{ 
			get { return _copyLicense; }
		}
		public bool Retry
		{ 
			get { return _retry; }
		}
		public bool IsNetworkError
		{
			get { return _connectionError; }
			set { _connectionError = value; }
		}
	}
}
