/*
 * Wraps an arbitrary properties object and stamps it with the local time at which the wrapper is
 * created.
 */
using System;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.FileManager
{
    public class FileItem
    {
        public FileItem(object properties)
        {
            Properties = properties;
            Created = DateTime.Now;
        }

        public object Properties { get; set; }

        public DateTime Created { get; set; }
    }
}
