using System;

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
        return Localization.Localize(LicenseStrings.Get( 1206));
      }
    }
    
    public override string Kind
    {
      get
      {
        return LicenseStrings.Get( 1207);
      }
    }
    
    public override LicenseStatus ValidateLicense(LicenseCallback context)
    {
      if (IsEntryAssemblyAllowed( context))
      return base.ValidateLicense( context);
      return context.ReportError( LicenseStrings.Get( 1205), this, null, ErrorSeverity.Low);
    }
    public override ValidationStatus CheckStatus(LicenseCallback context)
    {
      if (!IsEntryAssemblyAllowed( context))
      return ValidationStatus.Invalid;
      return base.CheckStatus( context);
    }
  }
}
