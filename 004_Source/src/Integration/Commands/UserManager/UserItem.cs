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

        public Object Properties { get; set; }
        public DateTime Created { get; set; }
    }
}
