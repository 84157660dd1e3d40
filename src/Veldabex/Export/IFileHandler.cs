using System.IO;

namespace Veldabex.Export
{
    public interface IFileHandler
    {
        /// <summary>
        /// The written file's content.
        /// </summary>
        MemoryStream DataStream { get; }
    }
}
