namespace ZaltaVex.Licensing.Nlm.v5
{
    /// <summary>
    /// The transports a network licence server is reached over; LicenseServiceHelper.BuildServiceUri
    /// gives each its URI scheme.
    /// </summary>
    internal enum LMProvider
    {
        HTTP,
        TCP,
        NPipe,
        HTTPS,
        Custom
    }

    /// <summary>
    /// Reaches the licence server over net.tcp.
    /// </summary>
    internal class TcpLicenseProvider : ZaltaVex.Licensing.Core.NetworkLicenseProvider
    {
    }

    /// <summary>
    /// Reaches the licence server over http.
    /// </summary>
    internal class HttpLicenseProvider : ZaltaVex.Licensing.Core.NetworkLicenseProvider
    {
    }

    /// <summary>
    /// Reaches the licence server over a named pipe (net.pipe).
    /// </summary>
    internal class NamedPipeLicenseProvider : ZaltaVex.Licensing.Core.NetworkLicenseProvider
    {
    }
}
