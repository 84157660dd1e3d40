namespace Veldabex.Export
{
    /// <summary>
    /// A file handler whose DataStream the caller uploads under FileName.
    /// </summary>
    public interface IUploadableFileHandler : IFileHandler
    {
        string FileName { get; set; }
    }
}
