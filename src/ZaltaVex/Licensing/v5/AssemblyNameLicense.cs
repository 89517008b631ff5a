/*
 * Base for licenses that restrict which entry executable may use the licensed code. It holds a
 * list of allowed names and a flag that also admits a fixed set of host executables.
 * IsEntryAssemblyAllowed checks the running process's entry assembly file name against both.
 * ReadSettings and WriteSettings carry the list and flag through XML, and MakeReadOnly freezes the
 * list together with the license. Changes to the list are forwarded as collection-change
 * notifications under the name "Names".
 */
using System;
using System.IO;
using System.Xml;
using System.Security;
using System.Security.Principal;
using System.Security.Cryptography;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using System.Resources;
using ZaltaVex.Licensing.v5;
using ZaltaVex.Licensing.Core;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using System.Drawing.Design;

namespace ZaltaVex.Licensing.v5 {
	[Serializable]
	abstract class AssemblyNameLicense : LicenseBase {

		internal StringCollection AssemblyNameList;
		internal bool KnownNamesFlag;

		protected AssemblyNameLicense() {
			KnownNamesFlag = true;
			AssemblyNameList = new StringCollection();
			// Subscribing here ties every later edit of the list to a "Names" change notification
			// on this license.
			AssemblyNameList.Changed += new CollectionChangeHandler(OnNamesChanged);
		}

		void OnNamesChanged(object sender, CollectionChangedArgs2 e) {
			this.OnCollectionChanged(sender, "Names", e);
		}

		public StringCollection AssemblyNames {
			get { return AssemblyNameList; }
		}

		public bool UseKnownNames {
			get { return KnownNamesFlag; }
			set {
				// AssertNotReadOnly runs before any change, and a notification is raised only when
				// the value actually differs.
				AssertNotReadOnly();
				if (KnownNamesFlag != value) {
					KnownNamesFlag = value;
					OnPropertyChanged("IncludeNameWildcards");
				}
			}
		}

		/// <summary>
		/// Design-time use is always allowed. Otherwise the result is true only on a match, so an
		/// empty list or a null entry assembly denies.
		/// </summary>
		protected bool IsEntryAssemblyAllowed(LicenseCallback context) {
			if ( context.UsageMode == LicenseUsageMode.Designtime )
				return true;

			if ( AssemblyNameList.Count > 0 ) {
				Assembly asm = Assembly.GetEntryAssembly();
				if ( asm != null ) {
					// The match uses the file name without its extension, compared ignoring case;
					// for example, an entry assembly at "C:\apps\Tool.exe" is matched as "Tool".
					string sExeFile = Path.GetFileNameWithoutExtension(asm.Location);
					if ( sExeFile != null ) {
						// With the flag set, the listed host executables are admitted even when
						// they are not in the name list.
						if ( KnownNamesFlag ) {
							// assume running in host
							if ( String.Compare(sExeFile, "devenv", true) == 0 )
								return true;
							if ( String.Compare(sExeFile, "xsp", true) == 0 )
								return true;
							if ( String.Compare(sExeFile, "xsp2", true) == 0 )
								return true;
							if ( String.Compare(sExeFile, "xsp4", true) == 0 )
								return true;
							if ( String.Compare(sExeFile, "vswhere", true) == 0 )
								return true;
							if ( String.Compare(sExeFile, "uninstaller", true) == 0 )
								return true;
						}
						foreach (string sExeName in AssemblyNameList) {
							if ( String.Compare(sExeName, sExeFile, true) == 0 )
								return true;
							// An entry longer than four characters that ends in "*" is treated as
							// a prefix pattern.
							if ( sExeName.Length > 4 ) {
								// For example, the entry "MyApp*" (six characters) compares its
								// first five characters, "MyApp", with the start of "MyAppServer"
								// and allows it. An entry of four or fewer characters, such as
								// "Ab*", is only ever compared exactly.
								if ( String.Compare(sExeName, sExeName.Length-1, "*", 0, 1, true) == 0 ) {
									// The entry's characters before the "*" must begin the
									// executable name.
									if ( String.Compare(sExeName, 0, sExeFile, 0, sExeName.Length-1, true) == 0 )
										return true;
								}
							}
						}
					}
				}
			}

    		return false;
		}

		protected override bool ReadSettings(System.Xml.XmlReader reader) {
			// A missing attribute yields null, which is not "0", so the flag defaults to true.
			KnownNamesFlag = reader.GetAttribute("wildcards") != "0";
			AssemblyNameList.Clear();
			// An empty element has no children, so one Read moves past it and the list stays
			// cleared.
			if (reader.IsEmptyElement) {
				reader.Read();
				return true;
			}

			reader.Read();
			// Child elements are handled until the first non-start node, normally the end tag,
			// which is consumed before leaving the loop. Unknown elements are skipped whole, and a
			// false from either child reader aborts the whole read.
			while ( !reader.EOF ) {
			   if (reader.IsStartElement()) {

				   switch ( reader.Name ) {

				   case "Name":
						if ( !this.AssemblyNameList.ReadXml(reader, null, "Name", "name", false) )
							return false;
						break;

					case "File":
						if ( !this.ReadChildLimit(reader) )
							return false;
						break;

					default:
						reader.Skip();
						break;
				   }
			   } else {
				   reader.Read();
				   break;
			   }
		   }

			return true;
		}

		protected override string ChildElementName {
			get { return "File"; }
		}

		protected override bool WriteSettings(System.Xml.XmlWriter writer, SigningKey signing) {
			// The attribute is written only when the flag is off, which matches ReadSettings
			// treating an absent attribute as true.
			if ( ! KnownNamesFlag )
				writer.WriteAttributeString("wildcards", "0");
			AssemblyNameList.WriteXml(writer, null, "Name", "name");
		    
		   return true;
		}

		protected internal override void MakeReadOnly() {
			base.MakeReadOnly ();
			// The base is frozen first, then the list, so later edits through AssemblyNames are
			// blocked as well.
			AssemblyNameList.MakeReadOnly();
		}
	}

}
