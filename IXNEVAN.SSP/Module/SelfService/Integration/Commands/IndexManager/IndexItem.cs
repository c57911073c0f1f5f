/*
 * Pairs an identifier with an untyped property bag for the index; Created records local
 * construction time.
 */
using System;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.IndexManager
{
    public class IndexItem
    {
        public IndexItem(object id, Object properties)
        {
            Id = id;
            Properties = properties;
            Created = DateTime.Now;
        }

        public Object Id; // usually a long
        /// <summary>
        /// dynamic defers member lookups on Properties to run time, so a misspelled member fails
        /// only when reached.
        /// </summary>
        public dynamic Properties { get; set; }

        public DateTime Created { get; set; }
    }
}
