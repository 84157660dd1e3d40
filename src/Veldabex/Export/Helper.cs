namespace Veldabex.Export
{
    public static class Helper
    {
        /// <summary>
        /// The formats that FileHandlerFactory writes.
        /// </summary>
        public enum ExportFormat
        {
            CSV,
            EXCEL
        }
    }
}
