using System;
using System.Collections;
using System.Collections.Specialized;
using System.Net;
using System.Security.Cryptography;

#pragma warning disable 1591

namespace ZaltaVex.Licensing.Core
{
	internal sealed class LicenseCheck : IProtocolRegistration
	{
		public LicenseCheck()
		{
			Bootstrapper.EnsureInitialized();
		}
		public string EndpointUrl => LicenseStrings.GetString(537);
		public bool IsEnabled => true;
		public bool ValidateUri(Uri uri)
		{
			// A null uri throws; every non-null uri is accepted.
			ArgumentChecks.AssertNotNull(uri, LicenseStrings.GetString(1627));
			return true;
		}
		static LicenseCheck()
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
