/*
 * Persisted entity that pairs a document type with a select name.
 */
using IXNEVAN.SSP.Model;

namespace IXNEVAN.SSP.Module.SelfService.Model.Domain
{
	public class DocumentTypeSelect : BaseDomainEntity
	{
		public string DocumentType { get; set; }
		public string SelectName { get; set; }
	}
}
