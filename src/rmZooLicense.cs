/*
 * Supplies the Zoo license manager with a fixed plugin identity, vendor contact details and key
 * mask, and checks product keys through a native library. ValidateProductKey fills a license
 * record from the key: the serial number is a random shuffle of the key, the license count comes
 * from the native key test, and the expiry date is read from the native library separately. The UI
 * validation, delete and release members accept every call without checks, so only
 * ValidateProductKey can reject a key.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using ZooPlugin;
namespace RhinoMembraneZoo
{
  /// <summary>
  /// rmZooLicense
  /// </summary>
  public class rmZooLicense : IZooPlugin3
  {
    #region IZooPlugin Members

    /// <summary>
    /// ZooPluginId
    /// </summary>
    /// <returns>ZooPluginId value</returns>
    public Guid ZooPluginId()
    {
      return new Guid("70AdC6A1-4Ca8-4Aef-8A0F-5599F71F952D");
    }

    /// <summary>
    /// Organization
    /// </summary>
    /// <returns>Organization value</returns>
    public string Organization()
    {
      return "ralriVio ltd";
    }

    /// <summary>
    /// Address
    /// </summary>
    /// <returns>Address value</returns>
    public string Address()
    {
      return "1 Sample Street,Exampletown";
    }

    /// <summary>
    /// Country
    /// </summary>
    /// <returns>Country value</returns>
    public string Country()
    {
      return "Malta";
    }

    /// <summary>
    /// Email
    /// </summary>
    /// <returns>Email value</returns>
    public string Email()
    {
      return "info@vendor.example";
    }

    /// <summary>
    /// Phone
    /// </summary>
    /// <returns>Phone value</returns>
    public string Phone()
    {
      return "+00000000000";
    }

    /// <summary>
    /// Fax
    /// </summary>
    /// <returns>Fax value</returns>
    public string Fax()
    {
      return "+00000000000";
    }

    /// <summary>
    /// Web
    /// </summary>
    /// <returns>Web value</returns>
    public string Web()
    {
      return "http://www.vendor.example";
    }

    #endregion
    #region IZooPlugin2 Members

    /// <summary>
    /// RhinoPluginId
    /// </summary>
    /// <returns>RhinoPluginId value</returns>
    public Guid RhinoPluginId()
    {
      return new Guid("34E0D158-EE73-412B-B4B3-0AA3272C22D0");
    }

    /// <summary>
    /// ProductTitle
    /// </summary>
    /// <returns>ProductTitle value</returns>
    public string ProductTitle()
    {
      return "RhinoMembrane";
    }

    /// <summary>
    /// ProductKeyTextMask
    /// </summary>
    /// <returns>ProductKeyTextMask value</returns>
    public string ProductKeyTextMask()
    {
      // Ten groups of five mask characters joined by hyphens, giving the layout the key entry
      // field expects.
      return "AAAAA-AAAAA-AAAAA-AAAAA-AAAAA-AAAAA-AAAAA-AAAAA-AAAAA-AAAAA";
    }

    /// <summary>
    /// ValidateProductKey
    /// </summary>
    public int ValidateProductKey(string productKey, out ZooPlugin.ZooPluginLicenseData licenseData)
    {
      // The record is created before any check so the out parameter is assigned even when the key
      // is rejected.
      licenseData = new ZooPlugin.ZooPluginLicenseData();
      if (string.IsNullOrEmpty(productKey))
      {
        // -1(認証失敗)、0(認証成功)
        return -1;
      }

      licenseData.ProductLicense = productKey;
      // The shuffle is random on each call, so the same key gives a different serial number each
      // time.
      licenseData.SerialNumber = Scramble(productKey);
      licenseData.LicenseTitle = "Rhino Membrane";
      licenseData.BuildType = LicenseBuildType.Release;
      // This native result decides acceptance below: zero or negative rejects the key even though
      // every field has been filled.
      licenseData.LicenseCount = text_license_key(productKey);
      DateTime dt;
      dt = System.DateTime.Now;
      // Stays null unless the native library reports an expiry date.
      licenseData.DateToExpire = null;
      if (get_license_expire_date(out dt))
      {
        licenseData.DateToExpire = dt;
      }
      if (licenseData.LicenseCount <= 0)
      {
        // -1(認証失敗)、0(認証成功)
        return -1;
      }
      return 0;
    }
    /// <summary>
    /// Gets the expiry date through a 255-byte unmanaged buffer that is read back as a
    /// null-terminated UTF-16 string. Only a native result of 2 counts as having a date, and the
    /// text is then split on ':' into year, month and day. Otherwise dt keeps the current time and
    /// false is returned.
    /// </summary>
    public bool get_license_expire_date(out DateTime dt)
    {
      dt = System.DateTime.Now;
      IntPtr szDate = System.Runtime.InteropServices.Marshal.AllocHGlobal(255);
      int n = (int)UnsafeNativeMethods32.get_expire_date(szDate);
      string szEDate = System.Runtime.InteropServices.Marshal.PtrToStringUni(szDate);
      // The buffer is freed before parsing, so an exception in the parsing below cannot leak it.
      System.Runtime.InteropServices.Marshal.FreeHGlobal(szDate);
      if (n == 2)
      {
        string[] dt_arr = szEDate.Split(':');
        // Fewer than three parts, non-numeric parts or an impossible date throw here instead of
        // returning false.
        dt = new System.DateTime(Convert.ToInt32(dt_arr[0]),
                                     Convert.ToInt32(dt_arr[1]),
                                     Convert.ToInt32(dt_arr[2]));
        return true;
      }
      return false;
    }


    /// <summary>
    /// Copies the key into unmanaged UTF-16 memory, passes it to the native test and returns that
    /// result as the license count. A null key throws at the Length read before anything is
    /// allocated.
    /// </summary>
    public short text_license_key(string productKey)
    {
      short n = 0;
      int len = productKey.Length;
      IntPtr szKey =
             System.Runtime.InteropServices.Marshal.StringToHGlobalUni(productKey);
      // Call unmanaged code
      n = (short)UnsafeNativeMethods32.test_license(szKey);
      System.Runtime.InteropServices.Marshal.FreeHGlobal(szKey);
      return n;
    }
    /// <summary>
    /// FormatErrorMessage
    /// </summary>
    public string FormatErrorMessage(int messageId, CultureInfo locale)
    {
      // The same text is returned whatever message id or culture is given.
      return "The license is invalid.";
    }

    /// <summary>
    /// プロダクトキーの文字をランダムに並べ替えた文字列へ変換する。
    /// </summary>
    /// <param name="input">プロダクトキー</param>
    /// <returns>並べ替えたシリアル番号</returns>
    private string Scramble(string input)
    {
      if (string.IsNullOrEmpty(input))
      {
        return input;
      }

      // Fills the result from the end. For each position i, a character is taken from the
      // remaining pool at an index below i (0 when i is 0), placed at i and removed from the pool.
      // For "ABC", i=2 takes index 0 or 1, then i=1 and i=0 each take index 0, so the result
      // always uses the same characters.
      List<char> characters = new List<char>(input);
      char[] ret = new char[characters.Count];
      System.Random r = new System.Random();
      for (int i = characters.Count - 1; i >= 0; --i)
      {
        int index = r.Next(i);
        ret[i] = characters[index];
        characters.RemoveAt(index);
      }
      return new string(ret);
    }
    #endregion

    #region IZooPlugin3 メンバー

    /// <summary>
    /// 製品キーの妥当性を検証
    /// </summary>
    /// <param name="productKey">検証されるプロダクトキー</param>
    /// <param name="validatedKey">プロダクトキーを検証結果を含む文字列へ整形した文字列</param>
    /// <returns>検証成功で0</returns>
    public int ValidateProductKeyUI(string productKey, out string validatedKey)
    {
      List<string> clusterSerialNumbers;
      // The cluster list is discarded; only the key and the status are passed back.
      return ValidateProductKeyUI(productKey, out validatedKey, out clusterSerialNumbers);
    }

    /// <summary>
    /// 製品キーを更新
    /// </summary>
    /// <param name="productKey">検証されるプロダクトキー</param>
    /// <param name="validatedKey">プロダクトキーを検証結果を含む文字列へ整形した文字列</param>
    /// <param name="clusterSerialNumbers">複数のシリアルを取得するプラグイン用の追加パラメータ</param>
    /// <returns>検証成功で0</returns>
    public int ValidateProductKeyUI(string productKey, out string validatedKey, out List<string> clusterSerialNumbers)
    {
      // Every key is accepted unchanged with status 0 and no cluster serial numbers.
      validatedKey = productKey;
      clusterSerialNumbers = new List<string>();
      return 0;
    }

    /// <summary>
    /// ライセンスの削除
    /// </summary>
    /// <param name="productKey">削除されるプロダクトキー</param>
    /// <param name="errorMessage">エラーメッセージ</param>
    /// <returns>成功で0</returns>
    public int OnDeleteLicense(string productKey, out string errorMessage)
    {
      // Deletion always reports success with an empty error message.
      errorMessage = "";
      return 0;
    }

    /// <summary>
    /// 製品がリリースされているか
    /// </summary>
    public bool IsReleased
    {
      get { return true; }
    }
    #endregion
  }
   #region define import library from dll
  /// <summary>
  /// Entry points of the native license library, called with the Cdecl convention. Each takes a
  /// pointer to unmanaged UTF-16 memory that the managed caller allocates and frees.
  /// </summary>
  internal static class UnsafeNativeMethods32
  {
    /// <summary>
    /// Returns the license count for the key text. Callers treat zero or less as invalid.
    /// </summary>
    [DllImport("mk_prs_Win32.dll", CallingConvention = CallingConvention.Cdecl)]
    internal static extern short test_license(IntPtr szKey);

    /// <summary>
    /// Writes the expiry text into the buffer. A return of 2 means a date was written.
    /// </summary>
    [DllImport("mk_prs_Win32.dll", CallingConvention = CallingConvention.Cdecl)]
    internal static extern int get_expire_date(IntPtr szDate);

  }
   #endregion
}
