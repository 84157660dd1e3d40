/*
 * Serializable holder pairing an exports table with an acknowledge table.
 */
using System;
using System.Data;

namespace Export.EducationTimes
{
    [Serializable]
    public class ScoreExportData
    {
        public DataTable Exports { get; set; }
        public DataTable Acknowledge { get; set; }
    }
}
