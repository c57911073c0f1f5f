/*
 * Static log4net facade, configured once in the static constructor from log.config beside the
 * executing assembly and watched for edits. If that file is missing at startup, the logger
 * reference stays null. Every method then returns without logging, so the application runs
 * silently instead of failing. Error and Fatal prefix messages with the caller's source file and
 * member name, which the compiler supplies.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using IXNEVAN.SSP.Common.Helpers;

namespace IXNEVAN.SSP.Common.Logging
{
    public static class Logger
    {
        private static readonly log4net.ILog Log;

        static Logger()
        {
            var fileInfo = new FileInfo(Path.Combine(AssemblyHelper.AssemblyDirectory, Constants.CONST_LOG_CONFIG_FILE_NAME));
            // Configuration is applied before the existence check; the check decides only whether
            // any logging is attempted.
            log4net.Config.XmlConfigurator.ConfigureAndWatch(fileInfo);

            if (!fileInfo.Exists)
            {
                Log = null;
            }
            else
            {
                Log = log4net.LogManager.GetLogger(typeof(Logger));
            }

        }

        public static void Info(object msg)
        {
            if (Log == null) return;
            Log.Info(msg);
        }

        public static void Error(object msg, Exception ex
            , [CallerFilePath] string sourceFilePath = ""
            , [CallerLineNumber] int sourceLineNumber = 0
            , [CallerMemberName] string sourceMemberName = "")
        {
            if (Log == null) return;
            Log.Error($"{sourceFilePath} [{sourceMemberName}] : {msg}", ex);
        }

        public static void Fatal(object msg, Exception ex
            , [CallerFilePath] string sourceFilePath = ""
            , [CallerLineNumber] int sourceLineNumber = 0
            , [CallerMemberName] string sourceMemberName = "")
        {
            if (Log == null) return;
            Log.Fatal($"{sourceFilePath} [{sourceMemberName}] : {msg}", ex);
        }

        public static void Debug(object msg)
        {
            if (Log == null) return;
            Log.Debug(msg);
        }

        public static void Debug(string msg, params string[] param)
        {
            if (Log == null) return;
            // Formatting happens only when arguments are passed, so a message with literal braces
            // logs unchanged when called with none.
            Log.Debug(param.Length != 0 ? string.Format(msg, param) : msg);
        }

        public static void DebugWithTime(object msg, Stopwatch stopWatch)
        {
            // The stopwatch is stopped even when logging is off, so it no longer runs after this
            // call.
            stopWatch.Stop();
            if (Log == null) return;

            // Anything over one second is flagged. For example, 1500 elapsed logs "msg [1500ms]
            // [SLOW]", while exactly 1000 does not.
            if (stopWatch.ElapsedMilliseconds > 1000)
            {
                Log.Debug($"{msg} [{stopWatch.ElapsedMilliseconds}ms] [SLOW]");
            }
            else
            {
                Log.Debug($"{msg} [{stopWatch.ElapsedMilliseconds}ms]");
            }
        }

        public static void Warn(string msg)
        {
            if (Log == null) return;
            Log.Warn(msg);
        }

    }
}
