using System.Data;

namespace Veldabex.Reporter
{
    /// <summary>
    /// Writes a report's result tables into an output file.
    /// </summary>
    public interface IDataWriter
    {
        void WriteDataTables(DataSet dataSet);
        void Save(string filename);
    }
}
