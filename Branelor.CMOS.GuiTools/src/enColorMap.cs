/*
 * Enumerates four color map choices: BlueRed, WhiteRed, BlackWhite and Parula.
 */
namespace Branelor.CMOS.GuiTools{
  public enum enColorMap{
    BlueRed,
    WhiteRed,
    BlackWhite,
    Parula,
  }
}
