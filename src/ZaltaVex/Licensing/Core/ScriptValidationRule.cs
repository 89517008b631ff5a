/*
 * License rule whose checks come from two optional code strings. Each string is either source
 * compiled at runtime by CodeDOM into a static class, or a prefixed reference to an existing
 * static method. EnsureCompiled produces compiledType on demand: it first tries a base64 assembly
 * embedded in the XML when caching is on, then compiles from source. Changing either code string
 * discards both the embedded assembly and the compiled type. When caching, WriteSettings can
 * compile and embed the assembly so later loads reuse it instead of recompiling.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Xml;
using System.CodeDom;
using System.Reflection;
using ZaltaVex.Licensing.v5;

namespace ZaltaVex.Licensing.Core
{
	[Serializable()]
	internal sealed partial class ScriptValidationRule : LicenseBase
	{
		public ScriptValidationRule()
		{
			dependencies = new ItemCollection();
			dependencies.Changed += new CollectionChangeHandler(this.OnDependenciesChanged);

		}
		
		private void OnDependenciesChanged(object sender, CollectionChangedArgs2 e)
		{
			OnCollectionChanged(sender, LicenseStrings.GetString( 246), e);
		}
		
		public string Language{
			get
			{
				return language;
			}
			set
			{
				AssertNotReadOnly();
				if (language != value)
				{
					if (value != null)
					{
						// The value is upper-cased before comparison, so any casing of the six
						// accepted names passes; null is allowed and makes CreateProvider use its
						// default language.
						string upper = value.ToUpper();
						if (upper != LicenseStrings.GetString( 1486) && upper != LicenseStrings.GetString( 1485) && upper != LicenseStrings.GetString( 1484) && upper != LicenseStrings.GetString( 1487) && upper != LicenseStrings.GetString( 1489) && upper != LicenseStrings.GetString( 1488))
							throw new LicenseException(LicenseStrings.GetString( 1490));
					}
					language = value;
					OnPropertyChanged(LicenseStrings.GetString( 1497));
				}
			}
		}
		
		public string PrimaryCode{
			get
			{
				return primaryCode;
			}
			set
			{
				AssertNotReadOnly();
				if (primaryCode != value)
				{
					// The reference is validated before it is assigned, so a rejected value
					// throws, leaves the old code in place and raises no change event.
					ValidateMethodReference(value);
					primaryCode = value;
					OnPropertyChanged(LicenseStrings.GetString( 1498));
					// Clearing both caches makes EnsureCompiled rebuild from the new code instead
					// of reusing a type compiled from the old code.
					embeddedAssembly = null;
					compiledType = null;
				}
			}
		}
		/// <summary>
		/// Only strings that start with the reference prefix are checked: they need a comma and at
		/// least one dot before it, the same positions ResolveMethod splits on. Other code passes
		/// unchecked.
		/// </summary>
		private void ValidateMethodReference(string code)
		{
			if (code != null && code.StartsWith(LicenseStrings.GetString( 1475)))
			{
				var comma = code.IndexOf(',');
				if (comma == -1)
					throw new LicenseException(LicenseStrings.GetString( 1476));
				if (code.LastIndexOf('.', comma) == -1)
					throw new LicenseException(LicenseStrings.GetString( 1476));
			}
		}
		
		public string SecondaryCode{
			get
			{
				return secondaryCode;
			}
			set
			{
				AssertNotReadOnly();
				if (secondaryCode != value)
				{
					ValidateMethodReference(value);
					secondaryCode = value;
					OnPropertyChanged(LicenseStrings.GetString( 1499));
					embeddedAssembly = null;
					compiledType = null;
				}
			}
		}
		
		public bool CacheAssembly{
			get
			{
				return cacheAssembly;
			}
			set
			{
				AssertNotReadOnly();
				if (cacheAssembly != value)
				{
					cacheAssembly = value;
					OnPropertyChanged(LicenseStrings.GetString( 1500));
				}
			}
		}
		
		public ItemCollection Dependencies{
			get
			{
				return dependencies;
			}
		}
		
		public override string Title
		{
			get
			{
				return Localization.Localize(LicenseStrings.GetString( 1501));
			}
		}
		
		public override string Kind
		{
			get
			{
				return LicenseStrings.GetString( 1343);
			}
		}
		
		private void EnsureCompiled(bool forSigning)
		{
			if (compiledType == null)
			{
				// When neither string holds source (each is null or a method reference), there is
				// nothing to compile, and typeof(object) marks the type as resolved so later calls
				// return at once.
				if (primaryCode == null || primaryCode.StartsWith( LicenseStrings.GetString( 1475)))
				{
					if (secondaryCode == null || secondaryCode.StartsWith( LicenseStrings.GetString( 1475)))
					{
						compiledType = typeof(object);
						return;
					}
				}
				string typeName;
				CodeCompileUnit unit;
				ICodeCompiler compiler;
				CompilerParameters parameters;
				CompilerResults results;
				// The embedded assembly is tried only for non-signing runs with caching enabled; a
				// signing call compiles from source.
				if (!forSigning && embeddedAssembly != null && cacheAssembly)
				{
//Try to load from embedded assembly
					try
					{
						var bytes = Convert.FromBase64String(embeddedAssembly);
						string path = null;
						Assembly assembly;
						// Up to four target paths are tried in order: a temp file, the dynamic
						// directory, common application data, then the system folder. The loop
						// stops at the first write that succeeds, and any exception moves on to
						// the next candidate. The dynamic-directory case is skipped when AppDomain
						// has none.
						for (var attempt = 0; attempt < 4; attempt++)
						{
							try
							{
								switch ( attempt) {
									case 0 :
										path = Path.GetTempFileName();
										break;
									case 1 :
										if (AppDomain.CurrentDomain.DynamicDirectory == null)
											continue;
										path = Path.Combine(AppDomain.CurrentDomain.DynamicDirectory, String.Format( LicenseStrings.GetString( 1477), Name));
										break;
									case 2 :
										path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), String.Format( LicenseStrings.GetString( 1477), Name));
										break;
									case 3 :
										path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), String.Format( LicenseStrings.GetString( 1478), Name));
										break;
								}
								using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
								{
									stream.Write(bytes, 0, bytes.Length);
									stream.Flush();
									stream.Close();
								}
								break;
							}
							catch
							{
							}
						}
						// Loads the last assigned path and looks up the type by namespace and
						// Name, ignoring case. If the type is absent, the file is deleted and
						// compilation below runs. Any exception in this block also falls through
						// to compilation.
						assembly = Assembly.LoadFile(path);
						compiledType = assembly.GetType(String.Format( LicenseStrings.GetString( 1479), typeof(ScriptValidationRule).Namespace, Name), false, true);
						if (compiledType != null)
							return;
						File.Delete(path);
					}
					catch
					{
					}
				}
				// The type name is formatted from Name and either 0 for signing or the current
				// tick count, so non-signing compilations get distinct type names.
				typeName = String.Format( LicenseStrings.GetString( 1480), Name, (forSigning ? 0 : DateTime.Now.Ticks));
				unit = new CodeCompileUnit();
				compiler = CreateProvider(unit, typeName).CreateCompiler();
				// The referenced assemblies are two fixed entries plus this assembly's location,
				// so generated code can use LicenseCallback, ScriptValidationRule and
				// LicenseRecord.
				parameters = new CompilerParameters(new string[] {LicenseStrings.GetString( 1481), LicenseStrings.GetString( 1482), typeof(ScriptValidationRule).Assembly.Location});
				// Only a signing compile with caching goes to disk, which gives WriteSettings a
				// file to read back; every other compile is generated in memory.
				parameters.GenerateInMemory = !cacheAssembly || !forSigning;
				parameters.IncludeDebugInformation = false;
				results = compiler.CompileAssemblyFromDom(parameters, unit);
				// All compiler error texts are joined, one per line, into the exception's Details
				// before it is thrown.
				if (results.Errors.HasErrors)
				{
					var error = new LicenseException(LicenseStrings.GetString( 1483));
					var details = new System.Text.StringBuilder();
					foreach (CompilerError compilerError in results.Errors)
					{
						details.Append(compilerError.ErrorText);
						details.Append(Environment.NewLine);
					}
					error.Details = details.ToString();
					throw error;
				}
				// The type is looked up as namespace + separator + typeName, ignoring case and
				// throwing if it is absent.
				compiledType = results.CompiledAssembly.GetType(String.Concat(typeof(ScriptValidationRule).Namespace, LicenseStrings.GetString( 174), typeName), true, true);
			}
		}
		/// <summary>
		/// Chooses the provider from the language, with null or empty falling back to a default
		/// name, and also fills unit with one namespace holding one class named typeName. Each
		/// non-null code string becomes a public static method returning LicenseStatus, with
		/// parameters for the callback, this rule and a LicenseRecord. The code text is inserted as
		/// the method body exactly as given.
		/// </summary>
		private CodeDomProvider CreateProvider(CodeCompileUnit unit, string typeName)
		{
			CodeDomProvider provider = null;
			var lang = language;
			if (String.IsNullOrEmpty(lang))
				lang = LicenseStrings.GetString( 1484);
			string upper = lang.ToUpper();
			if (upper == LicenseStrings.GetString( 1484) || upper == LicenseStrings.GetString( 1485) || upper == LicenseStrings.GetString( 1486))
				provider = new Microsoft.CSharp.CSharpCodeProvider();
			else if (upper == LicenseStrings.GetString( 1487) || upper == LicenseStrings.GetString( 1488) || upper == LicenseStrings.GetString( 1489))
				provider = new Microsoft.VisualBasic.VBCodeProvider();
			else
				throw new LicenseException(LicenseStrings.GetString( 1490));
			var codeNamespace = new CodeNamespace(typeof(ScriptValidationRule).Namespace);
			unit.Namespaces.Add(codeNamespace);
			var declaration = new System.CodeDom.CodeTypeDeclaration(typeName);
			codeNamespace.Types.Add(declaration);
			System.CodeDom.CodeMemberMethod method = null;
			if (primaryCode != null)
			{
				method = new CodeMemberMethod();
				method.Name = LicenseStrings.GetString( 1491);
				method.Attributes = MemberAttributes.Public | MemberAttributes.Static;
				method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(LicenseCallback), LicenseStrings.GetString( 350)));
				method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(ScriptValidationRule), LicenseStrings.GetString( 248)));
				method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(LicenseRecord), LicenseStrings.GetString( 84)));
				method.Statements.Add(new CodeSnippetStatement(primaryCode));
				method.ReturnType = new CodeTypeReference(typeof(LicenseStatus));
				declaration.Members.Add(method);
			}
			if (secondaryCode != null)
			{
				method = new CodeMemberMethod();
				method.Name = LicenseStrings.GetString( 1492);
				method.Attributes = MemberAttributes.Public | MemberAttributes.Static;
				method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(LicenseCallback), LicenseStrings.GetString( 350)));
				method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(ScriptValidationRule), LicenseStrings.GetString( 248)));
				method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(LicenseRecord), LicenseStrings.GetString( 84)));
				method.Statements.Add(new CodeSnippetStatement(secondaryCode));
				method.ReturnType = new CodeTypeReference(typeof(LicenseStatus));
				declaration.Members.Add(method);
			}
			return provider;
		}
		private static MethodInfo ResolveMethod(string reference)
		{
			// The reference is split at the first comma and at the last dot before it. The text
			// after the first 8 characters and up to that dot is the type name, the text between
			// the dot and the comma is the method name, and everything after the comma is appended
			// as the assembly part. The method must be public and static, and is matched ignoring
			// case.
			var comma = reference.IndexOf(',');
			var dot = reference.LastIndexOf('.', comma);
			var type = TypeNameHelper.ResolveType(String.Concat(reference.Substring(8, dot - 8), LicenseStrings.GetString( 291), reference.Substring(comma + 1)), true);
		var methodName = reference.Substring(dot + 1, comma - dot - 1);
		var method = type.GetMethod(methodName, BindingFlags.Public | BindingFlags.IgnoreCase | BindingFlags.Static);
			if (method == null)
				throw new LicenseException(LicenseStrings.GetString( 1476));
			return method;
		}
		
		protected override bool ReadSettings(XmlReader reader)
		{
			// All code state, including the compiled type, is reset before reading;
			// embeddedAssembly is not reset here, so it keeps its value when the element has no
			// embedded child.
			primaryCode = null;
			secondaryCode = null;
			dependencies.Clear();
			compiledType = null;
			cacheAssembly = reader.GetAttribute(LicenseStrings.GetString( 1493)) == LicenseStrings.GetString( 117);
			language = reader.GetAttribute(LicenseStrings.GetString( 1494));
			if (reader.IsEmptyElement)
			{
				reader.Read();
				return true;
			}
			reader.Read();
			while (!reader.EOF)
			{
				if (reader.IsStartElement())
				{
					string name = reader.Name;
					if (name == LicenseStrings.GetString( 1491))
					{
						// Read, ReadString, Read: steps into the element, takes its text, then
						// moves past the end tag.
						reader.Read();
						primaryCode = reader.ReadString();
						reader.Read();
					}
					else if (name == LicenseStrings.GetString( 1492))
					{
						reader.Read();
						secondaryCode = reader.ReadString();
						reader.Read();
					}
					else if (name == LicenseStrings.GetString( 246))
					{
						dependencies.ReadFrom(reader);
					}
					else if (name == LicenseStrings.GetString( 248))
					{
						if (!ReadChildLimit(reader))
							return false;
					}
					else if (name == LicenseStrings.GetString( 1495))
					{
						reader.Read();
						embeddedAssembly = reader.ReadString();
						reader.Read();
					}
					else
					{
						// Unrecognised children are passed with a single Read rather than Skip, so
						// the loop continues into their content.
						reader.Read();
					}
				}
				else
				{
					reader.Read();
					break;
				}
			}
			return true;
		}
		
		protected override bool WriteSettings(XmlWriter writer, SigningKey signing)
		{
			if (language != null)
				writer.WriteAttributeString(LicenseStrings.GetString( 1494), language);
			if (cacheAssembly)
				writer.WriteAttributeString(LicenseStrings.GetString( 1493), LicenseStrings.GetString( 117));
			if (primaryCode != null)
			{
				writer.WriteStartElement(LicenseStrings.GetString( 1491));
				writer.WriteCData(primaryCode);
				writer.WriteEndElement();
			}
			if (secondaryCode != null)
			{
				writer.WriteStartElement(LicenseStrings.GetString( 1492));
				writer.WriteCData(secondaryCode);
				writer.WriteEndElement();
			}
			if (dependencies.Count > 0)
			{
				dependencies.WriteTo(writer, LicenseStrings.GetString( 246));
			}
			// With caching on, the first write signed with CryptographicHash compiles for signing
			// and stores the assembly file's bytes as base64; the embedded element is then written
			// on every caching write.
			if (cacheAssembly)
			{
//embed library
				if (embeddedAssembly == null && signing == SigningKey.CryptographicHash)
				{
					EnsureCompiled(true);
				// The file at the compiled assembly's Location is read back; GenerateInMemory is
				// false for a signing compile with caching, which is what puts that file on disk.
				using (var stream = new FileStream(compiledType.Assembly.Location, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					var bytes = new byte[stream.Length];
					stream.Read(bytes, 0, bytes.Length);
						embeddedAssembly = Convert.ToBase64String(bytes);
					}
				}
				writer.WriteStartElement(LicenseStrings.GetString( 1495));
				writer.WriteString(embeddedAssembly);
				writer.WriteEndElement();
			}
			return true;
		}
	}
}
