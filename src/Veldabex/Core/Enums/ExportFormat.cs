namespace Veldabex.Core.Enums
{
    /// <summary>
    /// The formats a mandator can choose for its participant list export.
    /// </summary>
    public enum ExportFormat
    {
        EXCEL,
        EXCEL_PDF,
        CSV
    }
}
