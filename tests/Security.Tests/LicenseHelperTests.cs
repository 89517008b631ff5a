/*
 * Checks helper types on their own: version parsing, formatting and ordering; serial settings with
 * their validation, XML reading and locking; type and assembly name resolution; and running work
 * on a separate thread.
 */
using System;
using System.Reflection;
using System.Xml;
using Xunit;
using ZaltaVex.Licensing;
using ZaltaVex.Licensing.Core;
using ZaltaVex.Licensing.v5;
using LicenseException = ZaltaVex.Licensing.LicenseException;

namespace Security.Tests
{
	public class LicenseHelperTests
	{
		[Fact]
		public void VersionsParseFormatAndOrder()
		{
			// "d" gives the text as parsed, "p" pads each of the four numbers to eight digits and
			// keeps the suffix, and a backslash makes the next M literal, so \MM gives M followed
			// by the major number 3.
			ProductVersion version = new ProductVersion("3.0.4507.10 beta");
			Assert.Equal("3.0.4507.10 beta", version.FormatWith("d"));
			Assert.Equal("00000003.00000000.00004507.00000010 beta", version.FormatWith("p"));
			Assert.Equal("M3", version.FormatWith("\\MM"));
			ProductVersion revision = new ProductVersion("2.1 R5");
			Assert.Equal("2.1.0.5", revision.FormatWith("M.m.b.r"));

			Assert.True(version.CompareWithVersionInfo(revision) > 0);
			Assert.True(revision.CompareWithVersion(new Version(2, 1, 0, 6)) < 0);
			Assert.Equal(0, new ProductVersion("2.1.0.6").CompareWithVersion(new Version(2, 1, 0, 6)));
			Assert.Equal(new Version(3, 0, 4507, 10), version.ToSystemVersion());
			Assert.Equal(new Version(2, 1, 0, 5), revision.ToSystemVersion());
			Assert.Throws<LicenseException>(() => new ProductVersion("2.x"));
		}

		[Fact]
		public void SerialSettingsCheckTheirCharacterSetAndSeedRange()
		{
			SerialNumberInfo serial = new SerialNumberInfo(null);
			serial.CharacterSet = "AB1";
			Assert.Equal("AB1", serial.CharacterSet);
			// The character set refuses lower-case letters and repeated characters.
			Assert.Throws<LicenseException>(() => serial.CharacterSet = "ab1");
			Assert.Throws<LicenseException>(() => serial.CharacterSet = "AA1");
			Assert.Throws<ArgumentOutOfRangeException>(() => serial.MaxSeed = SerialNumberInfo.MaximumPossibleSeed + 1);

			// Changed reports the name of the changed property; here adding to the FlagNames list
			// raises it, not a setter.
			string changed = null;
			((IReadOnlyNotifier)serial).Changed += (sender, e) => changed = e.PropertyName;
			serial.FlagNames.Add("Pro");
			Assert.Equal("FlagNames", changed);

			using (XmlReader reader = XmlReader.Create(new System.IO.StringReader("<Serials><Serial Prefix='P' Flag0='A' Flag1='B' Step='2' Min='5' Max='100'/><Serial Min='-1'/></Serials>")))
			{
				// MoveToContent stops on Serials and Read steps onto the first Serial element,
				// where ReadXml has to start.
				reader.MoveToContent();
				reader.Read();
				Assert.True(serial.ReadXml(reader));
				// Flag0 and Flag1 replace the earlier Pro entry, Max sets MaxSeed, and SHA256 is
				// taken when no algorithm is given; the second element's Min of -1 makes ReadXml
				// return false.
				Assert.Equal(new[] { "A", "B" }, serial.FlagNames);
				Assert.Equal(SerialAlgorithm.SHA256, serial.Algorithm);
				Assert.Equal(100, serial.MaxSeed);
				Assert.False(serial.ReadXml(reader));
			}
			((IReadOnlyNotifier)serial).SetChangeTrackingComplete();
			// Once change tracking is complete the settings are locked, so a setter throws.
			Assert.Throws<LicenseException>(() => serial.Prefix = "Q");
		}

		[Fact]
		public void TypeAndAssemblyNamesResolve()
		{
			string name = typeof(XmlDocument).AssemblyQualifiedName;
			Assert.Same(typeof(XmlDocument), TypeNameHelper.ResolveType(name, true));
			Assert.Same(typeof(XmlDocument), TypeNameHelper.ResolveType(TypeNameHelper.GetQualifiedTypeName(typeof(XmlDocument)), true));
			// A version the loaded assembly doesn't have still resolves, and a short type name
			// resolves when its namespace is passed as the third argument; with throwOnError false
			// an unknown type gives null.
			Assert.Same(typeof(XmlDocument), TypeNameHelper.ResolveType("System.Xml.XmlDocument, System.Xml, Version=99.0.0.0", true));
			Assert.Same(typeof(XmlDocument), TypeNameHelper.ResolveType("XmlDocument, System.Xml", true, "System.Xml"));
			Assert.Null(TypeNameHelper.ResolveType("No.Such.Type, System.Xml", false));

			AssemblyIdentity identity = new AssemblyIdentity("Lib, Version=1.2.3.4, Culture=neutral, PublicKeyToken=b77a5c561934e089");
			Assert.Equal("Lib, Version=1.2.3.4, Culture=neutral, PublicKeyToken=b77a5c561934e089", identity.ToDisplayName());
			AssemblyName assemblyName = identity.ToAssemblyName();
			Assert.Equal(new Version(1, 2, 3, 4), assemblyName.Version);
			// A partial version is left out of the display name, and an attribute the parser
			// doesn't know throws NotSupportedException.
			Assert.Equal("Lib", new AssemblyIdentity("Lib, Version=1.0").ToDisplayName());
			Assert.Throws<NotSupportedException>(() => new AssemblyIdentity("Lib, Flavour=x"));
		}

		[Fact]
		public void WorkRunsOnANewThreadAndItsErrorComesBack()
		{
			int thread = 0;
			// InvokeOnNewThread waits for the work, so thread is set once it returns and its id
			// differs from the caller's; an exception thrown in the work reaches the caller with
			// its type.
			NativeHandleHolder.InvokeOnNewThread(() => thread = System.Threading.Thread.CurrentThread.ManagedThreadId);
			Assert.NotEqual(0, thread);
			Assert.NotEqual(System.Threading.Thread.CurrentThread.ManagedThreadId, thread);
			Assert.Throws<InvalidOperationException>(() => NativeHandleHolder.InvokeOnNewThread(() => { throw new InvalidOperationException(); }));
		}
	}
}
