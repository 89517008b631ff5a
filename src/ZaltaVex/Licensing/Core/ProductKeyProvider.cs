/*
 * License entry with no settings of its own: it writes nothing extra and reads only the base
 * elements. It exposes a shared two-name list built once in the static constructor. DefaultName
 * falls back to the first of those names when defaultName is null.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace ZaltaVex.Licensing.Core
{
  internal partial class ProductKeyProvider : LicenseBase
  {
    static ProductKeyProvider()
    {
      names = new List<string>();
      names.Add(LicenseStrings.GetString( 1463));
      names.Add(LicenseStrings.GetString( 1464));
    }
    public ProductKeyProvider()
    {
    }
    
    public override string Title
    {
      get
      {
        return Localization.Localize(LicenseStrings.GetString( 1465));
      }
    }
    
    public override string Kind
    {
      get
      {
        return LicenseStrings.GetString( 1466);
      }
    }
    
    public override string DefaultName
    {
      get
      {
        return defaultName ?? LicenseStrings.GetString( 1463);
      }
    }
    public override IList<string> Names
    {
      get
      {
        return names;
      }
    }
    
    protected virtual bool IsWindowsCe(LicenseCallback context)
    {
      // True only when the platform ID has the WinCE bit set and the system-metrics query returns
      // nonzero; the decision comes from these two checks alone, not from context.
      return (Environment.OSVersion.Platform & PlatformID.WinCE) != 0 && CursorMessageHandler.GetSystemMetrics(4096) != 0;
    }

    
    protected override bool WriteSettings(XmlWriter writer, SigningKey signing)
    {
      return true;
    }
    protected override bool ReadSettings(XmlReader reader)
    {
      return ReadBaseElements( reader);
    }
  }
}
