/*
 * Looks up select names in the repository that maps document types to selects. It can filter to
 * one document type or return the names for every row. Both methods read through the no-tracking
 * query, so the returned names come from entities that are not tracked for changes.
 */
using IXNEVAN.SSP.Data.Interfaces;
using IXNEVAN.SSP.Module.SelfService.Model.Domain;
using System.Linq;

namespace IXNEVAN.SSP.Module.SelfService.Services
{
    public class DocumentTypeSelectService : IDocumentTypeSelectService
    {
        private readonly IRepository<DocumentTypeSelect> _documentTypeSelectRepository;

        public DocumentTypeSelectService(IRepository<DocumentTypeSelect> documentTypeSelectRepository)
        {
            _documentTypeSelectRepository = documentTypeSelectRepository;
        }

        /// <summary>
        /// The document type is matched by exact equality. A type with no mappings yields an empty
        /// array rather than null.
        /// </summary>
        public string[] GetSelectsByDocumentType(string documentType)
        {
            return _documentTypeSelectRepository.TableNoTracking.Where(d => d.DocumentType == documentType).Select(d=>d.SelectName).ToArray();
        }

        public string[] GetAllSelects()
        {
            // No Distinct is applied, so a select name mapped to several document types appears
            // once per mapping.
            return _documentTypeSelectRepository.TableNoTracking.Select(d => d.SelectName).ToArray();
        }
    }
}
