using System;
using System.Linq;

namespace IXNEVAN.SSP.Module.SelfService.Model.Domain
{
    /// <summary>
    /// One command row sent to the service. The service writes IntStatus, UserName and
    /// CmdExecuteDate back.
    /// </summary>
    public class MsgOut
    {
        public int? Id { get; set; }

        /// <summary>
        /// The command to process, meaning which specific function needs to be called in the service.
        /// </summary>
        public int? Cmd { get; set; }

        /// <summary>
        /// Link this command to a SSP ticket
        /// </summary>
        public int? TicketId { get; set; }

        // Service to User

        /// <summary>
        /// Is the service running in production or test mode
        /// </summary>
        public bool ExecuteInProd { get; set; }

        // Cmd to Service

        /// <summary>
        /// calls Set-ADUser -GivenName
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// calls Set-ADUser -Surname
        /// </summary>
        public string LastName { get; set; }


        /// <summary>
        /// calls Set-ADUser -Title
        /// </summary>
        public string Title { get; set; }

		public string Company { get; set; }

		/// <summary>
		/// calls Set-ADUser -Office
		/// </summary>
		public string Location { get; set; }

        /// <summary>
        /// calls Set-ADUser -OfficePhone
        /// </summary>
        public string Phone { get; set; }

        /// <summary>
        /// calls Set-ADUser -MobilePhone
        /// </summary>
        public string MobilePhone { get; set; }

        /// <summary>
        /// Manager has no Set-ADUser note. ManagedBy is the one documented as -Manager.
        /// </summary>
        public string Manager { get; set; }

        /// <summary>
        /// calls Set-ADUser -Manager
        /// </summary>
        public string ManagedBy { get; set; }

		public string ExternalEmail { get; set; }

		public string MainRole { get; set; }

		/// <summary>
		/// The dates and EndAction are strings here, while UserModelCmd types them as DateTime? and
		/// int.
		/// </summary>
		public string StartDate { get; set; }
		public string EndDate { get; set; }
		public string EndAction { get; set; }
		public string Role { get; set; }

        // Feed back from Service

        /// <summary>
        /// 3 - command error
        /// 9 - command processed
        /// </summary>
        public int? IntStatus { get; set; }

        /// <summary>
        /// CreateEmail is nullable here but a plain int on UserModelCmd.
        /// </summary>
        public int? CreateEmail { get; set; }

        public string ADGroups { get; set; }
		public string UserName { get; set; }
		public DateTime? CmdExecuteDate { get; set; }

	}
}
