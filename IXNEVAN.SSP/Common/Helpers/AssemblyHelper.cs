/*
 * Finds the folder holding the executing assembly's file.
 */
using System;
using System.IO;
using System.Reflection;

namespace IXNEVAN.SSP.Common.Helpers
{
    public static class AssemblyHelper
    {
        public static string AssemblyDirectory
        {
            get
            {
                var codeBase = Assembly.GetExecutingAssembly().CodeBase;
                var uri = new UriBuilder(codeBase);
                // CodeBase is a file URI. Unescaping its path turns sequences such as %20 back
                // into spaces before the file name is stripped.
                var path = Uri.UnescapeDataString(uri.Path);
                return Path.GetDirectoryName(path);
            }
        }
    }
}
