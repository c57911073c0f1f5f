/*
 * Holds a dynamic property bag for the key-value store, with Created set to local time at
 * construction.
 */
using System;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.KeyValueManager
{
    public class KeyValueItem
    {
        public KeyValueItem(object properties)
        {
            Properties = properties;
            Created = DateTime.Now;
        }

        public dynamic Properties { get; set; }

        public DateTime Created { get; set; }
    }
}
