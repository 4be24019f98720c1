/*
 * Loads RhinoMembraneZoo.dll from the application's directory and creates the first exported type
 * that implements IZooPlugin3. It prints the plug-in's product identity and vendor contact, then
 * handles each key argument according to the command. Delete calls OnDeleteLicense. Add first runs
 * ValidateProductKeyUI, then passes its output to ValidateProductKey and prints the returned
 * licence data. The exit code is 2 for a missing or unknown command and 0 otherwise.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using ZooPlugin;

namespace ZooHost
{
  /// <summary>
  /// Does the Zoo licence server's part: loads the plug-in and calls it through the ZooPlugin interfaces
  /// </summary>
  public static class Program
  {
    public static int Main(string[] args)
    {
      Assembly assembly = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, "RhinoMembraneZoo.dll"));
      // First throws if no exported type implements IZooPlugin3; if several do, the first in
      // GetExportedTypes order is used.
      Type type = assembly.GetExportedTypes().First(t => typeof(IZooPlugin3).IsAssignableFrom(t));
      // CreateInstance requires a public parameterless constructor on the chosen type.
      IZooPlugin3 plugin = (IZooPlugin3)Activator.CreateInstance(type);

      Console.WriteLine("{0} (Rhino plug-in {1}, Zoo plug-in {2}), key mask {3}, released {4}",
        plugin.ProductTitle(), plugin.RhinoPluginId(), plugin.ZooPluginId(), plugin.ProductKeyTextMask(), plugin.IsReleased);
      Console.WriteLine("{0}, {1}, {2}; {3}, phone {4}, fax {5}, {6}",
        plugin.Organization(), plugin.Address(), plugin.Country(), plugin.Email(), plugin.Phone(), plugin.Fax(), plugin.Web());

      string command = args.Length > 0 ? args[0] : "";
      if (command != "add" && command != "delete")
      {
        Console.Error.WriteLine("usage: ZooHost add|delete KEY...");
        return 2;
      }

      // Skip(1) drops the command word, so with no keys nothing is processed and 0 is returned.
      foreach (string key in args.Skip(1))
      {
        if (command == "delete")
        {
          string message;
          int deleted = plugin.OnDeleteLicense(key, out message);
          Console.WriteLine("delete \"{0}\": code {1} {2}", key, deleted, message);
          continue;
        }
        string validatedKey;
        ZooPluginLicenseData data;
        // The return code is not checked; only validatedKey, not the raw argument, reaches
        // ValidateProductKey.
        plugin.ValidateProductKeyUI(key, out validatedKey);
        int code = plugin.ValidateProductKey(validatedKey, out data);
        Console.WriteLine("add \"{0}\": code {1}", key, code);
        Console.WriteLine("  licence {0}, serial number {1}, title {2}, build {3}, count {4}, expires {5}",
          data.ProductLicense, data.SerialNumber, data.LicenseTitle, data.BuildType, data.LicenseCount,
          data.DateToExpire.HasValue ? data.DateToExpire.Value.ToShortDateString() : "none");
        // Only a non-zero code is turned into text, in the current culture.
        if (code != 0)
        {
          Console.WriteLine("  " + plugin.FormatErrorMessage(code, CultureInfo.CurrentCulture));
        }
      }
      // Refused keys still give exit code 0; their codes are only printed.
      return 0;
    }
  }
}
