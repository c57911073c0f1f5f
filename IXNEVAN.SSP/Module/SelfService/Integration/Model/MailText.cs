namespace IXNEVAN.SSP.Module.SelfService.Integration.Model
{
	/// <summary>
	/// Addresses and text for one mail. MailInfo holds one of these per recipient slot.
	/// </summary>
	public class MailText
	{
		public string MailTo { get; set; }
		public string MailFrom { get; set; }
		public string Subject { get; set; }
		public string Body { get; set; }
	}

	/// <summary>
	/// Every slot starts null and init leaves it that way, so each slot must be assigned before its
	/// MailTo or text is read.
	/// </summary>
	public class MailInfo {
		public void init() {
		}

		// MailTo: Ansvarig chef - inga namn men kolla in JSON input i workflowet
		public MailText Ansvarigchef = null;

		// MailTo: IXNEVAN Servicedesk
		public MailText IxnevanServicedesk = null;

		// MailTo: SYVOLIA Admin
		public MailText SYVOLIAAdmin = null;

		// MailTo: BITS - visa ärendet
		public MailText BITS = null;

		// MailTo: Inköp IT
		public MailText InkopIT = null;

		// MailTo: Växeln
		public MailText vaxeln = null;

		// MailTo: Facken
		public MailText facken = null;

		// MailTo: Chef för den avdelningen eller gruppen som personen ska sitta i. Leta fram chefen för gruppen och mejla till honom/henne.
		public MailText it = null;

		// MailTo: Chef för den avdelningen eller gruppen som personen ska sitta i. Leta fram chefen för gruppen och mejla till honom/henne.
		public MailText ekonomi = null;

		public MailText martin = null;

		// MailTo: Lön
		public MailText lon = null;

		// MailTo: HR manager
		public MailText hrmanager = null;

		// MailTo: Chefs HR Advisor
		public MailText hradvisor = null;

		public MailText tony = null;

		public MailText snall = null;

		// MailTo: Leaseplan
		public MailText LeasePlan = null;

		// MailTo: Chef för den avdelningen eller gruppen som personen ska sitta i. Leta fram chefen för gruppen och mejla till honom/henne.
		public MailText ejimpl1 = null;

		public MailText chef = null;
	}
}
