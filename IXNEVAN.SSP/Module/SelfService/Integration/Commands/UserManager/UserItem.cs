/*
 * Holds a dynamic property bag for a user record, with Created set to local time when the item is
 * built.
 */
using System;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.UserManager
{
    public class UserItem
    {
        public UserItem(object properties)
        {
            Properties = properties;
            Created = DateTime.Now;
        }

        public dynamic Properties { get; set; }
        public DateTime Created { get; set; }
    }
}
