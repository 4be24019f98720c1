// Stand-in for the Zoo SDK's ZooPlugin assembly: the interfaces that the Zoo licence
// server calls a licence plug-in through, written from rmZooLicense's use of them.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace ZooPlugin
{
  /// <summary>
  /// Identity of a licence plug-in and its vendor's contact
  /// </summary>
  public interface IZooPlugin
  {
    Guid ZooPluginId();
    string Organization();
    string Address();
    string Country();
    string Email();
    string Phone();
    string Fax();
    string Web();
  }

  /// <summary>
  /// Product and product key validation
  /// </summary>
  public interface IZooPlugin2 : IZooPlugin
  {
    Guid RhinoPluginId();
    string ProductTitle();
    string ProductKeyTextMask();
    int ValidateProductKey(string productKey, out ZooPluginLicenseData licenseData);
    string FormatErrorMessage(int messageId, CultureInfo locale);
  }

  /// <summary>
  /// Key entry, licence deletion and release state
  /// </summary>
  public interface IZooPlugin3 : IZooPlugin2
  {
    int ValidateProductKeyUI(string productKey, out string validatedKey);
    int ValidateProductKeyUI(string productKey, out string validatedKey, out List<string> clusterSerialNumbers);
    int OnDeleteLicense(string productKey, out string errorMessage);
    bool IsReleased { get; }
  }

  /// <summary>
  /// Build type of a licence
  /// </summary>
  public enum LicenseBuildType
  {
    Release
  }

  /// <summary>
  /// Licence data that a plug-in fills for a validated key
  /// </summary>
  public class ZooPluginLicenseData
  {
    public string ProductLicense { get; set; }
    public string SerialNumber { get; set; }
    public string LicenseTitle { get; set; }
    public LicenseBuildType BuildType { get; set; }
    public int LicenseCount { get; set; }
    public DateTime? DateToExpire { get; set; }
  }
}
