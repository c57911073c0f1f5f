/*
 * Describes a user command for the service that changes AD data: which operation to run, the
 * ticket it belongs to, the person's details to apply, and the user name and CreateEmail value the
 * service reports back.
 */
using System;
using System.Linq;

namespace IXNEVAN.SSP.Module.SelfService.Model.Domain
{
    public class UserModelCmd
    {
        public int Id { get; set; }
        public int Cmd { get; set; }   // 1 create, 2 delete, 3 update

        /// <summary>
        /// Link this command to a SSP ticket
        /// </summary>
        public int TicketId { get; set; }

		/// <summary>
		/// The values line up with the Cmd integer, so casting Cmd to UserCmd names the operation;
		/// CreateExternalUser adds the value 4.
		/// </summary>
		public enum UserCmd {
			CreateUser = 1,
			DeleteUser = 2,
			UpdateUser = 3,
			CreateExternalUser = 4
		}

		/// <summary>
		/// make changes to the AD data
		/// </summary>
		public bool ExecuteInProd { get; set; }

        // Cmd to Service

        public string FirstName { get; set; }
        public string LastName { get; set; }

        public string ExternalEmail { get; set; }

        public string Title { get; set; }
        public string Company { get; set; }
        public string Location { get; set; }
        public string Phone { get; set; }
        public string MobilePhone { get; set; }
        public string Manager { get; set; }
        public string ManagedBy { get; set; }
        public string MainRole { get; set; }
        /// <summary>
        /// Unlike in MsgOut, the dates here are nullable DateTime values and EndAction is an int,
        /// so copying between the two types needs a conversion.
        /// </summary>
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public int EndAction { get; set; }
        public int IntStatus { get; set; }

        public string Role { get; set; }

        public string ADGroups { get; set; }

        // Feed back from Service

        public string UserName { get; set; }
        public int CreateEmail { get; set; }

		public DateTime? CmdExecuteDate { get; set; }
    }
}
