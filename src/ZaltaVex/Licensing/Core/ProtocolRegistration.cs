using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Security.Cryptography;

#pragma warning disable 1591

namespace ZaltaVex.Licensing.Core
{
	/// <summary>
	/// A handler that BrowserHost registers for a protocol: Start asks it for a URL's content.
	/// </summary>
	internal interface IProtocolRegistration
	{
		string ProtocolName { get; }
		bool IsEnabled { get; }
		bool ValidateUri(Uri uri);
		Stream GetContent(Uri uri);
	}
	/// <summary>
	/// Serves this assembly's manifest resources; the URL after its protocol name and any slashes
	/// names the resource, and an unknown name gives null.
	/// </summary>
	internal sealed class ResourceProtocolHandler : IProtocolRegistration
	{
		public string ProtocolName => LicenseStrings.GetString(536);
		public bool IsEnabled => true;
		public bool ValidateUri(Uri uri)
		{
			ArgumentChecks.AssertNotNull(uri, LicenseStrings.GetString(1627));
			return true;
		}
		public Stream GetContent(Uri uri)
		{
			return GetType().Assembly.GetManifestResourceStream(uri.OriginalString.Substring(uri.Scheme.Length + 1).TrimStart('/'));
		}
	}
	internal sealed class HttpProtocolHandler : IProtocolRegistration
	{
		public HttpProtocolHandler()
		{
			Bootstrapper.EnsureInitialized();
		}
		public string ProtocolName => LicenseStrings.GetString(537);
		public bool IsEnabled => true;
		public bool ValidateUri(Uri uri)
		{
			// A null uri throws; every non-null uri is accepted.
			ArgumentChecks.AssertNotNull(uri, LicenseStrings.GetString(1627));
			return true;
		}
		/// <summary>
		/// The URL with its protocol name swapped for http is fetched through HostDetector.Request,
		/// with the default HttpSettings; a failed request gives null.
		/// </summary>
		public Stream GetContent(Uri uri)
		{
			try
			{
				return HostDetector.Request(Uri.UriSchemeHttp + uri.OriginalString.Substring(uri.Scheme.Length), null).GetResponseStream();
			}
			catch (WebException)
			{
				return null;
			}
		}
		static HttpProtocolHandler()
		{
			Bootstrapper.EnsureInitialized();
		}
	}
	internal sealed class HttpSettings
	{
		internal bool BypassProxy;
		internal IWebProxy Proxy;
		internal NameValueCollection Headers;
		internal int TimeoutMilliseconds;
		internal string UserAgent;
		public HttpSettings()
		{
			Bootstrapper.EnsureInitialized();
			// Header lookups ignore case, so "User-Agent" and "user-agent" refer to the same
			// entry.
			Headers = new NameValueCollection(new CaseInsensitiveHashCodeProvider(), new CaseInsensitiveComparer());
			// 120000 ms is two minutes.
			TimeoutMilliseconds = 120000;
		}
		static HttpSettings()
		{
			Bootstrapper.EnsureInitialized();
		}
	}
}
