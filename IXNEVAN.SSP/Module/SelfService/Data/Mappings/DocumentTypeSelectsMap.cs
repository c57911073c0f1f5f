/*
 * Maps the DocumentTypeSelect entity to the table DocumentTypeSelects with Id as key, exported
 * through MEF as an IEntityTypeConfiguration to be picked up.
 */
using System.ComponentModel.Composition;
using IXNEVAN.SSP.Model;
using IXNEVAN.SSP.Model.Interfaces;
using IXNEVAN.SSP.Module.SelfService.Model.Domain;

namespace IXNEVAN.SSP.Module.SelfService.Data.Mappings
{
    [Export(typeof (IEntityTypeConfiguration))]
    public class DocumentTypeSelectsMap : BaseEntityTypeConfiguration<DocumentTypeSelect>
    {
        public DocumentTypeSelectsMap()
        {
            ToTable("DocumentTypeSelects");
            HasKey(x => x.Id);
        }
    }
}
