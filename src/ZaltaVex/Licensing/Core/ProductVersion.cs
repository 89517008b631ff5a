namespace ZaltaVex.Licensing.Core {
/// <summary>
/// <para>
/// Specifies a version number.
/// </para>
/// </summary>
internal sealed partial class ProductVersion :
	System.IComparable, System.IFormattable
{
	/// <summary>
	/// All four parts use -1 to mean "not given". ParseVersion resets them to -1, the M/m/b/r
	/// formats print -1 as 0, and the padded format prints it as "x".
	/// </summary>
	internal int		MajorValue;
	internal int		MinorValue;
	internal int		BuildValue;
	internal int		RevisionValue;

	internal string	BuildName;
	internal string	SuffixText;
	internal string	SourceText;

	/// <summary>
	/// <para>
	/// Initializes a new instance of the class.
	/// </para>
	/// </summary>
	/// <remarks>
	/// <para>
	/// This constructor allows the entire version to be specified as a string.  Version numbers
	/// in this format are generally suitable for use by software, rather than displaying
	/// to users.
	/// </para>
	/// </remarks>
	public ProductVersion(string value)
	{
		// This is the same path as setting Source. A null or empty string leaves every part at -1
		// and the texts null.
		ParseVersion(value);
	}

	/// <summary>
	/// <para>
	/// Initializes a new instance of the <see cref="ProductVersion"/> class.
	/// </para>
	/// </summary>
	/// <remarks>
	/// <para>
	/// This constructor uses a .NET version object to initialize the version object.
	/// </para>
	/// </remarks>
	public ProductVersion(System.Version version)
	{
		// System.Version reports an unspecified Build or Revision as -1, which matches this
		// class's own "not given" value. SourceText and SuffixText stay null here.
		this.MajorValue = version.Major;
		this.MinorValue = version.Minor;
		this.BuildValue = version.Build;
		this.RevisionValue = version.Revision;

		// The build name depends only on the build number. A null name makes the 'd' format print
		// the build number.
		this.BuildName = GetRuntimeName(this.BuildValue);
	}

		public int Major
		{
			set { MajorValue = value; }
			get { return MajorValue; }
		}

		public int Minor
		{
			set { MinorValue = value; }
			get { return MinorValue; }
		}

		public int Build
		{
			set { BuildValue = value; }
			get { return BuildValue; }
		}

		public int Revision
		{
			set { RevisionValue = value; }
			get { return RevisionValue; }
		}

		public string OsName
		{
			get { return BuildName; }
		}

		public string Suffix
		{
			set { SuffixText = value; }
			get { return SuffixText; }
		}

		public string Source
		{
			get { return SourceText; }
			// Setting Source reparses everything, so a Suffix or part set earlier through a setter
			// is discarded.
			set { ParseVersion(value); }
		}

	/// <summary>
	/// Tokens are split on '.', space and tab, and empty tokens are skipped. The first token is the
	/// major and the second the minor. After that, any token starting with R or r is the revision.
	/// Otherwise tokens fill build, then revision, then the suffix. Example: "2.1 R5" gives 2, 1,
	/// build -1, revision 5. "3.0.4506.10 beta" gives 3, 0, 4506, 10 with suffix "beta".
	/// </summary>
	public void ParseVersion(string text)
	{
		// Reset first so no part survives from a previous parse.
		MajorValue = MinorValue = BuildValue = RevisionValue = -1;
		BuildName = SuffixText = null;
		SourceText = text;

		if (text != null && text.Length > 0)
		{
			string[]	subv = text.Split(new char[]{'.', ' ', '\t'});
			try
			{
				for (int n = 0; n < subv.Length; n++)
				{
					string	s = subv[n].Trim();
					if (s.Length == 0)
						continue;
					if (MajorValue == -1)
						MajorValue = HostDetector.ParseInt(s);
					else
					if (MinorValue == -1)
						MinorValue = HostDetector.ParseInt(s);
					else
					if (s.Length > 0 && (s[0] == 'R' || s[0] == 'r'))
					{
						// A bare "R" takes its number from the next non-empty token. If none
						// follows, the loop ends and the revision stays unset.
						if (s.Length == 1)
						{
							n++;
							for (; n < subv.Length; n++)
							{
								s = subv[n].Trim();
								if (s.Length != 0)
									break;
							}
							if (n >= subv.Length)
								continue;
							RevisionValue = HostDetector.ParseInt(s);
						}
						else
							RevisionValue = HostDetector.ParseInt(s.Substring(1));
					}
					else
					if (BuildValue == -1)
					{
						BuildValue = HostDetector.ParseInt(s);
						BuildName = GetRuntimeName(BuildValue);
					}
					else
					if (RevisionValue == -1)
						RevisionValue = HostDetector.ParseInt(s);
					else
					{
						// Later suffix tokens are joined with the separator from the string table.
						// The first one is stored as is.
						if (SuffixText != null)
							SuffixText += LicenseStrings.GetString(431);
						SuffixText += s;
					}
				}
			}
			catch (System.Exception ex)
			{
				// Any conversion failure is rethrown as a LicenseException carrying the original
				// text.
				throw new LicenseException(LicenseStrings.GetString(1656), ex, new object[] { text });
			}
		}
	}

	/// <summary>
	/// Returns null for any build number not listed below.
	/// </summary>
	private static string GetRuntimeName(int value)
	{
		switch (value)
		{
		case 1000:
		case 3300:
			return LicenseStrings.GetString(364);

		case 1100:
		case 5000:
			return LicenseStrings.GetString(1657);

		case 2000:
		case 3600:
		case 50727:
			return LicenseStrings.GetString(1658);

		case 3000:
		case 4506:
		case 6920:
			return LicenseStrings.GetString(1659);

		case 3500:
		case 21022:
		case 30729:
			return LicenseStrings.GetString(1660);

		case 4000:
		case 30319:
			return LicenseStrings.GetString(1661);

		}
		return null;
	}

	public override string ToString()
	{
		return ToString(null, null);
	}

	/// <summary>
	/// Formats the version using the specified format string.
	/// </summary>
	public string FormatWith(string format)
	{
		return ToString(format, null);
	}

	/// <remarks>
	/// <para>
	/// The <paramref name="format" /> patterns define the representation of the 
	/// returned string, and are case-sensitive.  The following format specifiers
	/// have pre-defined meanings:
	/// </para>
	/// <h4>Format Strings</h4>
	/// <list type="table">
	/// <listheader><term><paramref name="format" /></term><description>String Representation</description></listheader>
	/// <item><term>M</term><description>major portion (<see cref="Major"/>)</description></item>
	/// <item><term>m</term><description>minor portion (<see cref="Minor"/>)</description></item>
	/// <item><term>b</term><description>build portion (<see cref="Build"/>)</description></item>
	/// <item><term>r</term><description>revision portion (<see cref="Revision"/>)</description></item>
	/// <item><term>x</term><description>suffix portion (<see cref="Suffix"/>)</description></item>
	/// <item><term>f</term><description>build name portion (<see cref="OsName"/>)</description></item>
	/// <item><term>v</term><description>original, unmodified version (<see cref="Source"/>)</description></item>
	/// <item><term>p</term><description>padded format which combines all version portions</description></item>
	/// <item><term>d</term><description>display format which intelligently outputs the version portions (controlling some punctuation)</description></item>
	/// </list>
	/// </remarks>
	public string ToString(string format, System.IFormatProvider formatProvider)
	{
		System.Text.StringBuilder		res = new System.Text.StringBuilder(16);

		// A null format uses the default pattern from the string table.
		if (format == null)
			format = LicenseStrings.GetString(1662);
		for (int n = 0; n < format.Length; n++)
		{
			char		c = format[n];
			switch (c)
			{
			case 'M':
				res.Append(System.Math.Max(MajorValue, 0));
				break;
			case 'm':
				res.Append(System.Math.Max(MinorValue, 0));
				break;
			case 'b':
				res.Append(System.Math.Max(BuildValue, 0));
				break;
			case 'r':
				res.Append(System.Math.Max(RevisionValue, 0));
				break;
			case 'x':
				res.Append(SuffixText);
				break;
			case 'f':
				res.Append(BuildName);
				break;
			case 'v':
				res.Append(SourceText);
				break;
			case 'p':
				AppendPadded(res, MajorValue);
				res.Append('.');
				AppendPadded(res, MinorValue);
				res.Append('.');
				AppendPadded(res, BuildValue);
				res.Append('.');
				AppendPadded(res, RevisionValue);
				if (SuffixText != null)
				{
					res.Append(' ');
					res.Append(SuffixText);
				}
				break;
			case 'd':
				if (MajorValue >= 0)
				{
					res.Append(MajorValue);
					if (MinorValue >= 0)
					{
						res.Append('.');
						res.Append(MinorValue);
						// A named build is left out of the 'd' output. The revision then follows
						// the string-table text instead of a dot. Example: 2.1 build 1234 revision
						// 3 gives "2.1.1234.3". With a named build it gives "2.1" plus that text
						// plus "3". The suffix is always appended after a space.
						if (BuildName == null && BuildValue >= 0)
						{
							res.Append('.');
							res.Append(BuildValue);
							if (RevisionValue >= 0)
							{
								res.Append('.');
								res.Append(RevisionValue);
							}
						}
						else
						{
							if (RevisionValue >= 0)
							{
								res.Append(LicenseStrings.GetString(1663));
								res.Append(RevisionValue);
							}
						}
					}
				}
				if (SuffixText != null)
				{
					res.Append(' ');
					res.Append(SuffixText);
				}
				break;

			// A backslash emits the next character literally, so "\M" gives "M". A trailing
			// backslash emits nothing.
			case '\\':
				if (n + 1 < format.Length)
					res.Append(format[n + 1]);
				n++;
				break;

			default:
				res.Append(c);
				break;
			}
		}
		return res.ToString();
	}

	private static void AppendPadded(System.Text.StringBuilder dest, int r)
	{
		if (r >= 0)
		{
			// Zero-pads to eight digits. 42 becomes "00000042".
			string	n = "00000000" + r;
			dest.Append(n.Substring(n.Length - 8));
		}
		else
			dest.Append("x");
	}

	/// <remarks>
	/// This method adds the ability to compare version objects without the need to cast the IComparable argument.
	/// </remarks>
	public int CompareWithVersionInfo(ProductVersion other)
	{
		return CompareTo(other);
	}

	public int CompareWithVersion(System.Version version)
	{
		return CompareTo(version);
	}

	public System.Version ToSystemVersion()
	{
		// Built from the parts, so a version made from System.Version, or text with a suffix or an
		// R revision, converts too. An unset build or revision is left out as System.Version does;
		// a revision without a build counts the build as 0.
		if (RevisionValue >= 0)
			return new System.Version(MajorValue, MinorValue, System.Math.Max(BuildValue, 0), RevisionValue);
		if (BuildValue >= 0)
			return new System.Version(MajorValue, MinorValue, BuildValue);
		return new System.Version(MajorValue, MinorValue);
	}
}
}
