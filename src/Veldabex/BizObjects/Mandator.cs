/*
 * Keeps a mandator's participant-list export format at the end of a chain of settings objects,
 * each created with its owner and exposed read-only, so the path down to MailSettings never yields
 * null and only the format can be set.
 */
using Veldabex.Core.Enums;

namespace Veldabex.BizObjects
{
    /// <summary>
    /// A mandator's settings, as the web application sets them.
    /// </summary>
    public class Mandator
    {
        public VeldabexSettings VeldabexSettings { get; } = new VeldabexSettings();
    }

    public class VeldabexSettings
    {
        public FeatureSettings Features { get; } = new FeatureSettings();
    }

    public class FeatureSettings
    {
        public TrainingSettings Trainings { get; } = new TrainingSettings();
    }

    public class TrainingSettings
    {
        public MailSettings MailSettings { get; } = new MailSettings();
    }

    public class MailSettings
    {
        public ExportFormat ParticipantListExportFormat { get; set; }

        /// <summary>
        /// A new MailSettings gives EXCEL, the enum's zero value.
        /// </summary>
        public ExportFormat GetParticipantListExportFormat()
        {
            return ParticipantListExportFormat;
        }
    }
}
