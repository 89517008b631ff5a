/*
 * Rule on top of AssemblyNameLicense that first checks IsEntryAssemblyAllowed. When that check
 * fails, Validate reports a low-severity error, while CheckStatus returns Invalid without
 * reporting. Otherwise both defer to the base class.
 */
using System;
using ZaltaVex.Licensing.v5;

namespace ZaltaVex.Licensing.Core
{
  [Serializable()]
  internal class ValidationRule : AssemblyNameLicense
  {
    public ValidationRule() : base()
    {
    }
    
    public override string Title
    {
      get
      {
        return Localization.Localize(LicenseStrings.GetString( 1206));
      }
    }
    
    public override string Kind
    {
      get
      {
        return LicenseStrings.GetString( 1207);
      }
    }
    
    public override LicenseStatus Validate(LicenseCallback context)
    {
      if (IsEntryAssemblyAllowed( context))
      return base.Validate( context);
      return context.ReportError( LicenseStrings.GetString( 1205), this, null, ErrorSeverity.Low);
    }
    public override ValidationStatus CheckStatus(LicenseCallback context)
    {
      if (!IsEntryAssemblyAllowed( context))
      return ValidationStatus.Invalid;
      return base.CheckStatus( context);
    }
  }
}
