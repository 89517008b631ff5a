namespace ZaltaVex.Licensing.Core {
/// <summary>
/// <para>
/// Provides access to the shared resource localizer.
/// </para>
/// </summary>
internal sealed class Localization
{
	/// <summary>
	/// Created once in the static constructor, with its base resource name taken from the string
	/// table. Every caller shares it.
	/// </summary>
	internal static readonly ResourceLocalizer SharedLocalizer;

	private Localization()
	{
	}

	static Localization()
	{
		SharedLocalizer = new ResourceLocalizer(LicenseStrings.GetString(417));
	}

	public static ResourceLocalizer Instance
	{
		get { return SharedLocalizer; }
	}

	/// <summary>
	/// <para>
	/// Resolves the specified resource.
	/// </para>
	/// </summary>
	/// <param name="name">
	///		<para>
	///		The resource name.
	///		</para>
	/// </param>
	/// <param name="param">
	///		<para>
	///		The parameters.
	///		</para>
	/// </param>
	public static string Localize(string name, params object[] param)
	{
		// The replace flag is always true for the shared instance.
		return SharedLocalizer.LookupResourceString(name, true, param);
	}

	public static void LocalizeObject(object target, bool wholeTrace, params object[] param)
	{
		SharedLocalizer.LocalizeObject(target, true, wholeTrace, param);
	}

	public static void LocalizeControl(System.Windows.Forms.Control target, bool wholeTrace, params object[] param)
	{
		SharedLocalizer.LocalizeControl(target, true, wholeTrace, param);
	}
}
}
