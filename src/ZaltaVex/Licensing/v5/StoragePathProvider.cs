/*
 * Works out a storage directory and exposes it through a lazily created shared instance: when
 * HostDetector.fuq is set, the path is mapped through the current web request, otherwise it lies
 * under the common application data folder.
 */
namespace ZaltaVex.Licensing.v5
{

internal class StoragePathProvider
{
internal static StoragePathProvider Instance;
internal string BasePath;

public StoragePathProvider()
{
Bootstrapper.EnsureInitialized();
if (HostDetector.fuq)
{
this.StoragePath = System.Web.HttpContext.Current.Request.MapPath(LicenseStrings.GetString(40));
}
else
{
this.StoragePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), LicenseStrings.GetString(41));
}
}

static StoragePathProvider()
{
Bootstrapper.EnsureInitialized();
}

public static StoragePathProvider Current
{
get
{
// The first read creates and caches the instance, and later reads return the cached one.
return StoragePathProvider.Instance ?? (StoragePathProvider.Instance = new StoragePathProvider());
}
}

public string StoragePath
{
get
{
return this.BasePath;
}
set
{
this.BasePath = value;
}
}

private string SanitizePath(string path)
{
System.Text.StringBuilder builder = new System.Text.StringBuilder(path);
System.Collections.Generic.List<char> invalidChars = new System.Collections.Generic.List<char>(System.IO.Path.GetInvalidPathChars());
// Each invalid path character is replaced with an underscore, so the length stays unchanged.
for (int index = 0; index < builder.Length; index++)
if (invalidChars.Contains(builder[index]))
builder[index] = '_';
return builder.ToString();
}
}
}
