using System;
using System.Reflection;

namespace ZaltaVex.Licensing.Core
{
	internal sealed partial class ScriptValidationRule
	{
		internal ItemCollection dependencies;
		internal string language;
		internal string primaryCode;
		internal string secondaryCode;
		internal string embeddedAssembly;
		internal Type compiledType;
		internal bool cacheAssembly;

		/// <summary>
		/// Runs the primary code, then hands on to the child limit.
		/// </summary>
		public override LicenseStatus Validate(LicenseCallback context)
		{
			LicenseStatus status = RunCode(primaryCode, LicenseStrings.GetString( 1491), context);
			if (status != LicenseStatus.Valid)
				return status;
			return base.Validate(context);
		}

		/// <summary>
		/// Runs the secondary code, then hands on to the child limit.
		/// </summary>
		public override LicenseStatus Verify(LicenseCallback context)
		{
			LicenseStatus status = RunCode(secondaryCode, LicenseStrings.GetString( 1492), context);
			if (status != LicenseStatus.Valid)
				return status;
			return base.Verify(context);
		}

		protected internal override void MakeReadOnly()
		{
			base.MakeReadOnly();
			dependencies.MakeReadOnly();
		}

		/// <summary>
		/// Code that is a method reference calls that method; other code calls the method compiled
		/// from it. Either is passed the context, this rule and the record under check.
		/// </summary>
		private LicenseStatus RunCode(string code, string methodName, LicenseCallback context)
		{
			if (code == null)
				return LicenseStatus.Valid;
			MethodInfo method;
			if (code.StartsWith(LicenseStrings.GetString( 1475)))
			{
				method = ResolveMethod(code);
			}
			else
			{
				EnsureCompiled(false);
				method = compiledType.GetMethod(methodName, BindingFlags.Public | BindingFlags.IgnoreCase | BindingFlags.Static);
			}
			return (LicenseStatus)method.Invoke(null, new object[] { context, this, context.Record });
		}
	}
}
