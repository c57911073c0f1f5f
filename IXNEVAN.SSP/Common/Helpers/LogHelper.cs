/*
 * Reports the path of the first file appender on the log4net root logger, or an empty string when
 * none is attached, so callers can locate the current log file.
 */
using System.IO;
using System.Linq;
using log4net;
using log4net.Appender;
using log4net.Repository.Hierarchy;

namespace IXNEVAN.SSP.Common.Helpers
{
    public static class LogHelper
    {
        public static string FileName
        {
            get
            {
                var file = ((Hierarchy)LogManager.GetRepository()).Root
                    .Appenders.OfType<FileAppender>().FirstOrDefault();

                if (file == null)
                {
                    return string.Empty;
                }
                return file.File;
            }
        }

    }
}
