/*
 * Provides the extension strings for raw data, template, result, export and settings files, each
 * returned without a leading dot.
 */
namespace Branelor.CMOS.Base
{
    public static class FileExtensions
    {
        public static string ControlRawData { get { return "cmcr"; } }
        public static string ContolTemplate { get { return "cmct"; } }
        public static string ToolResults    { get { return "cmtr"; } }
        public static string ToolsTemplate  { get { return "cmtt"; } }

        public static string ToolsExport    { get { return "cmte"; } }
        public static string ToolsExportCSV { get { return "csv"; } }

        public static string RawDataSetting { get { return "xml"; } }

    }
}
