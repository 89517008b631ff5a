/*
 * Parses a comma-separated assembly display name into a simple name, version, culture and public
 * key token. It can turn those parts back into a reflection AssemblyName or a display string. The
 * constructor fills the four fields, and the properties read and write the same fields, so
 * ToAssemblyName and ToDisplayName reflect any later changes.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.Reflection;
using System.Windows.Forms;

namespace ZaltaVex.Licensing.v5 {
	sealed class AssemblyIdentity {

		internal string SimpleName, CultureName, PublicKeyTokenHex;
		internal Version AssemblyVersion;

		public AssemblyIdentity(string name) {
			ArgumentChecks.AssertNotNull(name, "name");
			string[] ss = name.Split (',');
			foreach (string l1 in ss ) {
				int iPos = l1.IndexOf ('=');
				if ( iPos == -1 ) 
					SimpleName = l1.Trim ();
				else {
					string k = l1.Substring (0, iPos).ToLower(System.Globalization.CultureInfo.InvariantCulture).Trim();
					switch ( k ) {
					case "version":
						// The Version constructor throws on text it cannot parse, so a malformed
						// version makes the whole constructor fail.
						AssemblyVersion = new Version(l1.Substring (iPos + 1).Trim());
						break;
					case "culture":
						CultureName = l1.Substring (iPos + 1).Trim();
						break;
					case "publickeytoken":
						PublicKeyTokenHex = l1.Substring (iPos + 1).Trim();
						break;
					default:
						throw new NotSupportedException ();
					}
				}
			}
		}

		public string Name {
			get { return SimpleName; }
			set { SimpleName = value; }
		}

		public Version Version {
			get { return AssemblyVersion; }
			set { AssemblyVersion = value; }
		}

		public string Culture {
			get { return CultureName; }
			set { CultureName = value; }
		}

		public string PublicKeyToken {
			get { return PublicKeyTokenHex; }
			set { PublicKeyTokenHex = value; }
		}

		public AssemblyName ToAssemblyName() {
			System.Reflection.AssemblyName an = new AssemblyName ();
			an.Name = SimpleName;
			an.Version  = AssemblyVersion;
			// A culture of "neutral" is left unset instead of being passed to CultureInfo.
			if ( CultureName != null && Culture != "neutral" )
				an.CultureInfo = new System.Globalization.CultureInfo (Culture);
			if ( PublicKeyTokenHex != null ) {
   			  // The token is read two hex digits per byte into an 8-byte buffer, so a 16-digit
   			  // token such as "0011223344556677" fills it exactly, with bytes 0x00, 0x11 and so on
   			  // up to 0x77.
   			  byte [] oByteArray = new byte[8];
              for (int i = 0; i < PublicKeyToken.Length; i += 2) {
                  byte abyte = (byte)Convert.ToInt32(PublicKeyTokenHex.Substring(i, 2), 16);
                  oByteArray[i >> 1] = abyte;
              }
			  an.SetPublicKeyToken(oByteArray);
			}
			return an;
		}

		public string ToDisplayName() {
			System.Text.StringBuilder sb = new System.Text.StringBuilder ();
			if ( SimpleName != null ) {
				sb.Append (SimpleName);
				// The version, culture and token are appended only when all three are set;
				// otherwise the result is just the simple name. The result is an empty string when
				// SimpleName is null.
				if ( AssemblyVersion != null && CultureName != null && PublicKeyTokenHex != null ) {
					sb.Append (", ");
					if ( AssemblyVersion != null ) {
						sb.Append ("Version=");
						sb.Append (AssemblyVersion.ToString ());
					}
					sb.Append (", ");
					if ( CultureName != null ) {
						sb.Append ("Culture=");
						sb.Append (CultureName);
					}
					sb.Append (", ");
					if ( PublicKeyTokenHex != null ) {
						sb.Append ("PublicKeyToken=");
						sb.Append (PublicKeyTokenHex);
					}
				}
			}
			return sb.ToString ();

		}
	}
}
