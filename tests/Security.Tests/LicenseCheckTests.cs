/*
 * Tests how LicenseSession resolves a type against a licence file, and how the storage path, the
 * licence limit and the licence collection behave. Session points the shared
 * StoragePathProvider.Current at a new, empty temporary folder, so each test that calls it starts
 * with no licence file. LicenceFile names the file inside whichever folder is current at the time.
 * The refusal tests check the exception message, so they depend on its wording naming the type and
 * every reason.
 */
using System;
using System.IO;
using Xunit;
using ZaltaVex.Licensing;
using ZaltaVex.Licensing.Core;
using ZaltaVex.Licensing.v5;
using LicenseException = ZaltaVex.Licensing.LicenseException;

namespace Security.Tests
{
	public class LicenseCheckTests
	{
		static LicenseSession Session()
		{
			string folder = Path.Combine(Path.GetTempPath(), "licences-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			// Every later LicenceFile and Resolve call reads this path. The new Guid folder keeps
			// files left from other runs out of it.
			StoragePathProvider.Current.StoragePath = folder;
			return new LicenseSession(new LicenseLimit(1));
		}

		static string LicenceFile
		{
			get { return Path.Combine(StoragePathProvider.Current.StoragePath, LicenseStrings.GetString(649)); }
		}

		[Fact]
		public void CheckRefusesATypeWithoutLicence()
		{
			LicenseSession session = Session();
			LicenseException error = Assert.Throws<LicenseException>(() => session.Resolve(null, typeof(LicenseCheckTests), LicenseOptions.None));
			Assert.Contains("No licence", error.Message);
			// A licence file with an empty root still refuses. The message then names the type it
			// looked for.
			File.WriteAllText(LicenceFile, "<LicenseFile/>");
			error = Assert.Throws<LicenseException>(() => session.Resolve(null, typeof(LicenseCheckTests), LicenseOptions.None));
			Assert.Contains("No licence for Security.Tests.LicenseCheckTests in", error.Message);
		}

		[Fact]
		public void CheckRefusesAnUnsignedLicenceAndNamesEveryReason()
		{
			LicenseSession session = Session();
			File.WriteAllText(LicenceFile, String.Format(
				"<LicenseFile><License type='ZaltaVex.Licensing.v5.License, ZaltaVex.Licensing' name='Security.Tests.LicenseCheckTests'>" +
				"<{0}><Trial type='ZaltaVex.Licensing.Core.TrialLicense, ZaltaVex.Licensing' {1}='01/02/2020 00:00:00'/></{0}>" +
				"</License></LicenseFile>", LicenseStrings.GetString(248), LicenseStrings.GetString(1314)));
			LicenseException error = Assert.Throws<LicenseException>(() => session.Resolve(null, typeof(LicenseCheckTests), LicenseOptions.None));
			// The refusal lists both the missing signature and the expired trial, not only the
			// first reason found.
			Assert.Contains("No trusted signature", error.Message);
			Assert.Contains("The trial expired on 01/02/2020", error.Message);
		}

		[Fact]
		public void LicenceFolderIsUnderTheMachineWideApplicationData()
		{
			Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), LicenseStrings.GetString(41)), new StoragePathProvider().StoragePath);
		}

		[Fact]
		public void SetLimitChangesCapacityAndRaisesChanged()
		{
			LicenseSession session = new LicenseSession(new LicenseLimit(2));
			int changes = 0;
			session.Changed += delegate { changes++; };
			LicenseLimit limit = new LicenseLimit(5);
			session.SetLimit(limit);
			Assert.Equal(5, session.Capacity);
			Assert.Same(limit, session.Limit);
			Assert.Equal(1, changes);
		}

		[Fact]
		public void LicenceListFindsRemovesAndCopies()
		{
			SecureLicenseCollection licenses = new SecureLicenseCollection();
			// An empty collection gives null from ToArray, not an empty array.
			Assert.Null(licenses.ToArray());
			License first = new License { Name = "A" };
			License second = new License { Name = "B" };
			licenses.Add(first);
			licenses.Add(second);
			Assert.Same(second, licenses["B"]);
			// An unknown name reads as null rather than throwing.
			Assert.Null(licenses["C"]);
			licenses.RemoveByName("A");
			Assert.Equal(new[] { second }, licenses.ToArray());
		}
	}
}
