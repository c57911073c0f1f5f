/*
 * Holds the name of the log4net configuration file looked up next to the assembly.
 */
namespace IXNEVAN.SSP.Common
{
    public static class Constants
    {
        public const string CONST_LOG_CONFIG_FILE_NAME = "log.config";
    }
}
