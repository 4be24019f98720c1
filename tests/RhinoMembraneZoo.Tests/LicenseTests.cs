/*
 * Exercises rmZooLicense only through IZooPlugin3, as the Zoo server would. Adding a key passes UI
 * validation unchanged with code 0, while ValidateProductKey returns -1 but still fills licence
 * data. Deleting returns 0 with an empty message.
 */
using System.Globalization;
using System.Linq;
using Xunit;
using ZooPlugin;

namespace RhinoMembraneZoo.Tests
{
  /// <summary>
  /// Adding a licence: every key is refused behind the licence library stand-in
  /// </summary>
  public class AddingLicenseTests
  {
    /// <summary>
    /// xUnit builds a new class instance for each fact, so every test gets a fresh plug-in.
    /// </summary>
    private readonly IZooPlugin3 plugin = new rmZooLicense();

    [Fact]
    public void EmptyKeyIsRefused()
    {
      ZooPluginLicenseData data;
      Assert.Equal(-1, plugin.ValidateProductKey("", out data));
    }

    [Fact]
    public void KeyIsRefusedWithLicenseDataFilled()
    {
      const string key = "ABCDE-FGHIJ-KLMNO";
      string validatedKey;
      Assert.Equal(0, plugin.ValidateProductKeyUI(key, out validatedKey));
      Assert.Equal(key, validatedKey);

      ZooPluginLicenseData data;
      int code = plugin.ValidateProductKey(validatedKey, out data);
      Assert.Equal(-1, code);
      Assert.Equal(key, data.ProductLicense);
      // Comparing sorted characters requires the serial number to be a rearrangement of the key's
      // characters without fixing their order.
      Assert.Equal(key.OrderBy(c => c), data.SerialNumber.OrderBy(c => c));
      Assert.Equal(0, data.LicenseCount);
      Assert.Null(data.DateToExpire);
      // Under the invariant culture, code -1 formats to this message.
      Assert.Equal("The license is invalid.", plugin.FormatErrorMessage(code, CultureInfo.InvariantCulture));
    }
  }

  /// <summary>
  /// Deleting a licence
  /// </summary>
  public class DeletingLicenseTests
  {
    [Fact]
    public void DeleteSucceedsWithEmptyMessage()
    {
      IZooPlugin3 plugin = new rmZooLicense();
      string message;
      Assert.Equal(0, plugin.OnDeleteLicense("ABCDE-FGHIJ-KLMNO", out message));
      Assert.Equal("", message);
    }
  }
}
