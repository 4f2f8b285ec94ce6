// Stand-in for Syncfusion.Licensing, which can't be had here (a paid, licensed library).
// It only takes the keys the program registers; it checks nothing and unlocks nothing.
namespace Syncfusion.Licensing
{
  public static class SyncfusionLicenseProvider
  {
    public static void RegisterLicense(string licenseKey)
    {
    }
  }
}
