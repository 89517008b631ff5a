namespace ZaltaVex.Licensing.Core {
internal sealed partial class ProductVersion
{
	/// <summary>
	/// Orders by major, minor, build and revision, where a part not given counts as below 0. A
	/// System.Version is compared as a version made from it; null and other objects come first.
	/// </summary>
	public int CompareTo(object value)
	{
		System.Version version = value as System.Version;
		ProductVersion other = version != null ? new ProductVersion(version) : value as ProductVersion;
		if (other == null)
			return 1;
		if (MajorValue != other.MajorValue)
			return MajorValue.CompareTo(other.MajorValue);
		if (MinorValue != other.MinorValue)
			return MinorValue.CompareTo(other.MinorValue);
		if (BuildValue != other.BuildValue)
			return BuildValue.CompareTo(other.BuildValue);
		return RevisionValue.CompareTo(other.RevisionValue);
	}
}
}
