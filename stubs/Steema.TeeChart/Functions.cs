// Stand-in for Steema TeeChart for .NET (WinForms), a licensed charting library that can't be had here.
// Steema.TeeChart.Functions: calculated series; the code imports the namespace and uses none of them.
namespace Steema.TeeChart.Functions
{
    public abstract class Function
    {
    }
}
