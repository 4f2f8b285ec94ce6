namespace Branelor.CMOS.GuiTools.MePlot2D
{
    // The namespace is imported (007 SpikeToolArrayView) but holds nothing that is used yet;
    // a namespace only exists in an assembly through a type.
    internal static class NamespaceDoc
    {
    }
}
