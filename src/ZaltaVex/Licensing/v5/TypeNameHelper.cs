/*
 * Builds assembly and type names without the version part and resolves type name strings back to
 * Type objects, falling back through looser assembly lookups. It also reads an assembly's file
 * version from its attribute, from the file on disk, or from the assembly name.
 */
using System;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Reflection;
using ZaltaVex.Licensing.Core;

namespace ZaltaVex.Licensing.v5 {
	sealed class TypeNameHelper {

		private TypeNameHelper() {
		}

		public static string StripVersion(Assembly a) {
			return TypeNameHelper.StripVersion(a.FullName);
		}

		public static string StripVersion(string sAssemblyName) {
			int iFirstComma = sAssemblyName.IndexOf ("Version=");
			if ( iFirstComma == -1 )
				return sAssemblyName;
			iFirstComma = sAssemblyName.LastIndexOf (',', iFirstComma);
			if ( iFirstComma == -1 )
				return null;
			int iSecondComma = sAssemblyName.IndexOf (',', iFirstComma + 1);
			if ( iSecondComma == -1 )
				return sAssemblyName.Substring (0, iFirstComma);
			return sAssemblyName.Substring (0, iFirstComma) + sAssemblyName.Substring (iSecondComma);
		}

		public static string GetQualifiedTypeName(Type a) {
			return a.FullName + ", " + StripVersion(a.Assembly);
		}

		public static Type ResolveType(string sType, bool bThrow, string defaultNamespace) {

			Type d = null;

			try {
				// The runtime lookup ignores case and does not throw on a missing type; any
				// exception it does raise is swallowed so that the fallbacks still run.
				d = Type.GetType (sType, false, true);
			} catch {
			}

			if ( d == null ) {

				if ( defaultNamespace != null && defaultNamespace[defaultNamespace.Length - 1] != '.' )
					defaultNamespace += '.';

				// The string is split at its first comma into the type name and the assembly name.
				int iPos2 = sType.IndexOf (',');
				if ( iPos2 > -1 ) {
					string asmtn = sType.Substring (0, iPos2);
					string asmn = sType.Substring (iPos2 + 1).Trim ();
					Assembly c = null;
					try {
						c = Assembly.Load (asmn);
					} catch {
					}
					if ( c == null ) {
						try {
							c = Assembly.Load (asmn);
						} catch {
						}
					}
					if ( c == null ) {
						try {
							//remove Version, Culture, PublicKeyToken parts from the assembly info
							asmn = Regex.Replace (asmn, @"(?i),\s*(Version|Culture|PublicKeyToken)\s*\=\s*[^,]*", "");
							c = Assembly.Load (asmn);
						} catch {
						}
					}
					// As a last resort, assemblies already loaded are matched by simple name,
					// ignoring case, but only when the name has no commas left.
					if ( c == null && asmn.IndexOf(',') < 0 ) {
						Assembly[] aa = AppDomain.CurrentDomain.GetAssemblies ();
						foreach (Assembly aa2 in aa) {
							if ( String.Compare (aa2.GetName ().Name, asmn, true) == 0 ) {
								c = aa2;
								break;
							}
						}
					}
					if ( c != null ) {
						// With a default namespace to try, the first lookup must not throw.
						d = c.GetType (asmtn, bThrow && defaultNamespace == null, true);
						if ( d == null && defaultNamespace != null )
							d = c.GetType (defaultNamespace + asmtn, bThrow, true);
					}
				} else {
					// With no assembly part, every loaded assembly is searched, first for the name
					// as given and then with the default namespace prefixed. The first hit wins,
					// so the order from GetAssemblies decides between duplicates.
					Assembly[] aa = AppDomain.CurrentDomain.GetAssemblies ();
					foreach (Assembly aa2 in aa) {
						d = aa2.GetType (sType, false, true);
						if ( d != null )
							break;
						if ( defaultNamespace != null )
							d = aa2.GetType (defaultNamespace + sType, false, true);
						if ( d != null )
							break;
					}
				}

			}

			// When every lookup failed and bThrow is set, the original name is resolved again with
			// throwing on, so the caller gets the runtime's exception.
			if (d == null & bThrow ) {
				d = Type.GetType (sType, true, true);
			}

			return d;
		}

		public static Type ResolveType(string sType, bool bThrow) {
			return ResolveType (sType, bThrow, null);
		}

		public static ProductVersion GetFileVersion(Assembly asm) {

			ArgumentChecks.AssertNotNull(asm, "Assembly");

		   // The version comes from the file version attribute first, then from the file on disk,
		   // and is an all-zero version when reading the file throws.
		   AssemblyFileVersionAttribute afv = Attribute.GetCustomAttribute(asm, typeof(AssemblyFileVersionAttribute), true) as AssemblyFileVersionAttribute;

		   if ( afv != null )
		      return new ProductVersion(afv.Version);

		   try {
		      return GetVersionFromFile(asm);
		   } catch {
		   }
		   return new ProductVersion(new Version());
	    }

		private static ProductVersion GetVersionFromFile(Assembly a) {

		   System.Diagnostics.FileVersionInfo fvi = null;

		   // Only assemblies with a "file:" code base are read from disk, and dynamic assemblies
		   // are excluded. In every other case, and when no FileVersionInfo is returned, the
		   // version from the assembly name is used.
		   if ( !(a is System.Reflection.Emit.AssemblyBuilder)
			 && a.GetType ().Name != "RuntimeType"
			 && String.Compare ("file:", 0, a.CodeBase, 0, 4, true, System.Globalization.CultureInfo.InvariantCulture) == 0) {
		      fvi = System.Diagnostics.FileVersionInfo.GetVersionInfo (new System.Uri (a.CodeBase).LocalPath);
		      if ( fvi != null )
		         return new ProductVersion(fvi.FileVersion);
		   }

		   return new ProductVersion(a.GetName ().Version.ToString ());
		}		
	}
}
