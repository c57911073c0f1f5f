/*
 * Wraps an arbitrary properties object and stamps Created with the local clock time at
 * construction.
 */
using System;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.FileManager
{
    public class FileManagerItem
    {
        public FileManagerItem(object properties)
        {
            Properties = properties;
            Created = DateTime.Now;
        }

        public Object Properties { get; set; }

        public DateTime Created { get; set; }
    }
}
