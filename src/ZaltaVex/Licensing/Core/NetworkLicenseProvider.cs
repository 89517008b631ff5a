namespace ZaltaVex.Licensing.Core
{
	/// <summary>
	/// A way to reach the network licence server: each provider speaks over one transport.
	/// </summary>
	internal abstract class NetworkLicenseProvider
	{
		/// <summary>
		/// The base of what picks a provider by its type name.
		/// </summary>
		internal class NlmManager
		{
		}
	}
}
