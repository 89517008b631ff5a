/*
 * Runs licence rules against a LicenseCallback context built for this test type: single rules,
 * chains linked through ChildLimit, the XML round trip of a full chain, and read-only locking.
 * Each failing rule adds a message to the context's Errors, so a test that reuses one context
 * counts errors cumulatively. One test runs the LicenseCheck program under mono against a licence
 * file written to a temporary folder.
 */
using System;
using LicenseUsageMode = System.ComponentModel.LicenseUsageMode;
using System.IO;
using System.Diagnostics;
using System.Xml;
using Xunit;
using ZaltaVex.Licensing;
using ZaltaVex.Licensing.Core;
using ZaltaVex.Licensing.v5;

namespace Security.Tests
{
	public class LicenseRuleTests
	{
		/// <summary>
		/// Rules judge this context, built from this test type, and ProductRule accepts
		/// Security.Tests against it. Runtime mode is the default; ValidationRule passes at design
		/// time.
		/// </summary>
		static LicenseCallback Context(LicenseUsageMode mode = LicenseUsageMode.Runtime)
		{
			return new LicenseCallback(typeof(LicenseRuleTests), null, mode);
		}

		static FlagSet ThisPlatform
		{
			// Picks the flag for the running OS, so a PlatformRule with it passes on either
			// platform.
			get { return Environment.OSVersion.Platform == PlatformID.Unix ? FlagSet.Unix : FlagSet.Windows; }
		}

		static string Write(LicenseBase rule)
		{
			StringWriter text = new StringWriter();
			// WriteXml must report success. The default writer settings keep the XML declaration,
			// so two outputs compare as whole text.
			using (XmlWriter writer = XmlWriter.Create(text))
				Assert.True(rule.WriteXml(writer, SigningKey.None));
			return text.ToString();
		}

		static LicenseBase Read(string xml)
		{
			using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
			{
				// ReadRule starts on the root element and builds the rule type named in the XML.
				reader.MoveToContent();
				return LicenseBase.ReadRule(reader);
			}
		}

		[Fact]
		public void RulesDecideOnTheirContext()
		{
			LicenseCallback context = Context();
			Assert.Equal(LicenseStatus.Valid, new ProductRule { Value = "Security.Tests" }.Validate(context));
			Assert.Equal(LicenseStatus.Valid, new PlatformRule { Flags = ThisPlatform }.Execute(context));
			// Passing rules leave Errors empty. Each of the three failures below adds one message,
			// and a PlatformRule with no flags fails as well.
			Assert.Empty(context.Errors);

			Assert.Equal(LicenseStatus.Failed, new ProductRule { Value = "Another.Product" }.Validate(context));
			Assert.Equal(LicenseStatus.Failed, new PlatformRule { Flags = FlagSet.MacOSX }.Execute(context));
			Assert.Equal(LicenseStatus.Failed, new PlatformRule().Execute(context));
			Assert.Equal(3, context.Errors.Count);
		}

		[Fact]
		public void ProductRuleChecksAgainOnVerifyOnlyWhenNotPermanent()
		{
			ProductRule rule = new ProductRule { Value = "Another.Product" };
			// A permanent rule passes Verify without checking its value again, so the wrong
			// product still passes. Once it isn't permanent, Verify repeats the check and fails
			// and CheckStatus reports Invalid; a disabled rule is Valid regardless.
			Assert.Equal(LicenseStatus.Valid, rule.Verify(Context()));
			rule.IsPermanent = false;
			Assert.Equal(LicenseStatus.Failed, rule.Verify(Context()));
			Assert.Equal(ValidationStatus.Invalid, rule.CheckStatus(Context()));
			rule.IsEnabled = false;
			Assert.Equal(ValidationStatus.Valid, rule.CheckStatus(Context()));
		}

		[Fact]
		public void OsRecordRuleMatchesTheRunningSystem()
		{
			OsRecordRule rule = new OsRecordRule();
			// With no records the rule fails. An extra record for this platform at minimum 1.0
			// passes, while a minimum of 9999.0 in Records, with the extras removed, leaves it
			// Invalid.
			Assert.Equal(LicenseStatus.Failed, rule.Execute(Context()));
			rule.ExtraRecords.Add(new OsRecord { Platform = Environment.OSVersion.Platform, MinimumVersion = new Version(1, 0) });
			Assert.Equal(LicenseStatus.Valid, rule.Execute(Context()));
			rule.Records.Add(new OsRecord { Platform = Environment.OSVersion.Platform, MinimumVersion = new Version(9999, 0) });
			rule.ExtraRecords.Clear();
			Assert.Equal(ValidationStatus.Invalid, rule.CheckStatus(Context()));
		}

		[Fact]
		public void ValidationRuleAllowsListedEntryAssembliesAndDesignTime()
		{
			ValidationRule rule = new ValidationRule();
			Assert.Equal(LicenseStatus.Valid, rule.Validate(Context(LicenseUsageMode.Designtime)));
			LicenseCallback context = Context();
			// At run time, with no assembly names listed, the rule fails and its message contains
			// Low.
			Assert.Equal(LicenseStatus.Failed, rule.Validate(context));
			Assert.Contains("Low", context.Errors[0]);

			// The test host has no entry assembly, so the LicenseCheck example runs the rule: its
			// refusal names the rule's reason only where no entry admits LicenseCheck.exe.
			string admitted = CheckWithValidationRule("LicenseC*");
			Assert.Contains("No trusted signature", admitted);
			Assert.DoesNotContain(LicenseStrings.GetString(1205), admitted);
			Assert.Contains(LicenseStrings.GetString(1205), CheckWithValidationRule("LicenseX*"));
		}

		static string CheckWithValidationRule(string entry)
		{
			// A GUID in N format, 32 hex digits without hyphens, keeps each run's folder apart.
			string folder = Path.Combine(Path.GetTempPath(), "licences-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			// The licence file takes the name in localized string 649 and wraps the rule in an
			// element named by string 248; entry is the name pattern the rule admits.
			File.WriteAllText(Path.Combine(folder, LicenseStrings.GetString(649)), String.Format(
				"<LicenseFile><License type='ZaltaVex.Licensing.v5.License, ZaltaVex.Licensing' name='LicenseCheck.Program'><{0}>" +
				"<Rule type='ZaltaVex.Licensing.Core.ValidationRule, ZaltaVex.Licensing'><Name name='{1}'/></Rule>" +
				"</{0}></License></LicenseFile>", LicenseStrings.GetString(248), entry));
			Process check = Process.Start(new ProcessStartInfo("mono", "LicenseCheck.exe \"LicenseCheck.Program, LicenseCheck\" " + folder)
			{
				WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
				UseShellExecute = false,
				RedirectStandardOutput = true
			});
			// Reading all the output before WaitForExit keeps the child from blocking on a full
			// output pipe.
			string output = check.StandardOutput.ReadToEnd();
			check.WaitForExit();
			return output;
		}

		[Fact]
		public void TrialFailsOnceExpiryAndGracePeriodHavePassed()
		{
			TrialLicense trial = new TrialLicense { ExpiryDate = DateTime.Now.AddHours(-1) };
			// An hour past expiry is still valid within the default grace period. With a grace
			// period of 0 it fails with an expired message, and a trial with no expiry set fails
			// too.
			Assert.Equal(LicenseStatus.Valid, trial.Validate(Context()));
			trial.GracePeriod = 0;
			LicenseCallback context = Context();
			Assert.Equal(LicenseStatus.Failed, trial.Validate(context));
			Assert.Contains("expired", context.Errors[0]);
			Assert.Equal(LicenseStatus.Failed, new TrialLicense().Validate(Context()));
		}

		[Fact]
		public void IncludeListRuleResolvesItsEntriesWithinLimit()
		{
			License included = new License { Name = "Included", ChildLimit = new PlatformRule() };
			LicenseCallback context = Context();
			context.Licenses = new SecureLicenseCollection { included };
			IncludeListRule rule = new IncludeListRule();
			rule.Entries.Add("Included");
			rule.Entries.Add("Missing");
			// With Limit 0 the rule passes and logs nothing, although Missing is absent. With
			// Limit -1, executing against the same context adds two errors, the one naming Missing
			// second.
			rule.Limit = 0;
			Assert.Equal(LicenseStatus.Valid, rule.Execute(context));
			Assert.Empty(context.Errors);
			rule.Limit = -1;
			rule.Execute(context);
			Assert.Equal(2, context.Errors.Count);
			Assert.Contains("Missing", context.Errors[1]);
		}

		[Fact]
		public void RuleChainHandsOnToTheChildLimit()
		{
			ProductKeyProvider provider = new ProductKeyProvider { ChildLimit = new ProductRule { Value = "Security.Tests" } };
			// Validate runs the provider's whole chain. The product rule alone passes, and hanging
			// a MacOSX platform rule under it makes the chain fail on the Windows and Unix hosts
			// that ThisPlatform covers.
			Assert.Equal(LicenseStatus.Valid, provider.Validate(Context()));
			provider.ChildLimit.ChildLimit = new PlatformRule { Flags = FlagSet.MacOSX };
			Assert.Equal(LicenseStatus.Failed, provider.Validate(Context()));
		}

		[Fact]
		public void ScriptRuleRefusesAnUnknownLanguageAndPassesWithoutCode()
		{
			ScriptValidationRule rule = new ScriptValidationRule();
			// Setting an unknown language throws at once; with no code the rule has nothing to run
			// and passes.
			Assert.Throws<LicenseException>(() => rule.Language = "Fortran");
			Assert.Equal(LicenseStatus.Valid, rule.Validate(Context()));
		}

		[Fact]
		public void RulesReadBackWhatTheyWrite()
		{
			PlatformRule platform = new PlatformRule { Name = "platform", Flags = FlagSet.Unix | FlagSet.Windows };
			platform.Items.Add("x64");
			IncludeListRule include = new IncludeListRule { Limit = 2, ShowAll = true, ChildLimit = platform };
			include.Entries.Add("Other");
			OsRecordRule os = new OsRecordRule { ChildLimit = include };
			os.Records.Add(new OsRecord { Platform = PlatformID.Unix, MinimumVersion = new Version(4, 0) });
			TrialLicense trial = new TrialLicense { IsEnabled = true, GracePeriod = 2, Token = "t1", RetryCount = 1, ExpiryDate = new DateTime(2030, 1, 2, 3, 4, 5), ChildLimit = os };
			trial.Uris.Add("http://127.0.0.1/trial");
			ProductRule product = new ProductRule { Value = "P", Description = "D", IsPermanent = false, ChildLimit = trial };
			ValidationRule validation = new ValidationRule { ChildLimit = product };
			validation.AssemblyNames.Add("App");
			ScriptValidationRule script = new ScriptValidationRule { Language = LicenseStrings.GetString(1484), PrimaryCode = "return 0;", ChildLimit = validation };
			script.Dependencies.Add("System.Xml");
			// The chain runs License, ProductKeyProvider, script, validation, product, trial, OS
			// records, include list and platform. Every rule gets non-default values and
			// collection entries, so writing all of them is exercised.
			License license = new License { Name = "Some.Type", ChildLimit = new ProductKeyProvider { ChildLimit = script } };

			string xml = Write(license);
			LicenseBase read = Read(xml);
			Assert.IsType<License>(read);
			// The rewritten text must equal the first. Five ChildLimit steps from the License
			// reach the trial, whose expiry must come back exact to the second.
			Assert.Equal(xml, Write(read));
			Assert.Equal(new DateTime(2030, 1, 2, 3, 4, 5), ((TrialLicense)read.ChildLimit.ChildLimit.ChildLimit.ChildLimit.ChildLimit).ExpiryDate);
		}

		[Fact]
		public void LockedRuleRefusesChanges()
		{
			PlatformRule child = new PlatformRule();
			IncludeListRule rule = new IncludeListRule { ChildLimit = child };
			// MakeReadOnly locks the rule and its child chain, including their collections; the
			// script rule is locked the same way when it is only a child.
			rule.MakeReadOnly();
			Assert.Throws<LicenseException>(() => rule.Limit = 3);
			Assert.Throws<LicenseException>(() => rule.Entries.Add("x"));
			Assert.Throws<LicenseException>(() => child.Flags = FlagSet.Unix);
			Assert.Throws<LicenseException>(() => child.Items.Clear());
			ScriptValidationRule script = new ScriptValidationRule();
			new IncludeListRule { ChildLimit = script }.MakeReadOnly();
			Assert.Throws<LicenseException>(() => script.Dependencies.Add("x"));
		}
	}
}
