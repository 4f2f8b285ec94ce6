namespace Branelor.WebUpdate
{
  /// <summary>
  /// The programs the update server holds versions of.
  /// </summary>
  public static class SoftwareName
  {
    public enum enSoftwareName { CMOS_MEA_Control }
  }
}
