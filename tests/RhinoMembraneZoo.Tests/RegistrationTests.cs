/*
 * Checks that rmZooLicense, reached only through IZooPlugin3, reports fixed Zoo and Rhino plug-in
 * GUIDs and the product title the Zoo server reads.
 */
using System;
using Xunit;
using ZooPlugin;

namespace RhinoMembraneZoo.Tests
{
  /// <summary>
  /// Registration: the Zoo server reads the plug-in's identity
  /// </summary>
  public class RegistrationTests
  {
    [Fact]
    public void ReportsIdentityThroughZooInterface()
    {
      IZooPlugin3 plugin = new rmZooLicense();
      Assert.Equal(new Guid("70adc6a1-4ca8-4aef-8a0f-5599f71f952d"), plugin.ZooPluginId());
      Assert.Equal(new Guid("34e0d158-ee73-412b-b4b3-0aa3272c22d0"), plugin.RhinoPluginId());
      Assert.Equal("RhinoMembrane", plugin.ProductTitle());
    }
  }
}
