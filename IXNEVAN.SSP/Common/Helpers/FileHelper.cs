/*
 * File utilities: a case-insensitive line filter over a UTF-8 text file, and a delete that logs
 * its outcome and returns a bool instead of throwing for common IO failures.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace IXNEVAN.SSP.Common.Helpers
{
    public static class FileHelper
    {
        public static List<string> ReadFromFileWithPattern(string fileName, string pattern)
        {
            // The whole file is read into memory. Lowering both sides lets "ERROR" match the
            // pattern "error", and an empty pattern keeps every line.
            return File.ReadAllLines(fileName, Encoding.UTF8).Where(x => x.ToLower().Contains(pattern.ToLower())).ToList();
        }

        public static bool DeleteFile(string fileName)
        {
            try
            {
                File.Delete(fileName);
                Logging.Logger.Info("Deleted log file " + fileName);
                return true;
            }
            catch (DirectoryNotFoundException ex)
            {
                Logging.Logger.Error("Could not delete file " + fileName, ex);
                return false;
            }
            catch (IOException ex)
            {
                Logging.Logger.Error("Could not delete file " + fileName, ex);
                return false;
            }
            catch (NotSupportedException ex)
            {
                Logging.Logger.Error("Could not delete file " + fileName, ex);
                return false;
            }
            catch (UnauthorizedAccessException ex)
            {
                Logging.Logger.Error("Could not delete file " + fileName, ex);
                return false;
            }
        }

    }
}
