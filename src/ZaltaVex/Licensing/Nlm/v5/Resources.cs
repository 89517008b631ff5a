namespace ZaltaVex.Licensing.Nlm.v5
{
    internal static class Resources
    {
        /// <summary>
        /// The message for an address whose URI scheme ({0}) has no binding.
        /// </summary>
        internal const string UnsupportedScheme = "The licence service cannot be reached over the URI scheme '{0}'.";
    }
}
