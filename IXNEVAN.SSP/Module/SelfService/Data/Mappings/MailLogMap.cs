/*
 * Maps the MailLog entity to the table MailLog with Id as key, exported through MEF as an
 * IEntityTypeConfiguration so it is discovered.
 */
using System.ComponentModel.Composition;
using IXNEVAN.SSP.Model;
using IXNEVAN.SSP.Model.Interfaces;
using IXNEVAN.SSP.Module.SelfService.Model.Domain;

namespace IXNEVAN.SSP.Module.SelfService.Data.Mappings
{
    [Export(typeof(IEntityTypeConfiguration))]
    public class MailLogMap : BaseEntityTypeConfiguration<MailLog>
    {
        public MailLogMap()
        {
            ToTable("MailLog");
            HasKey(x => x.Id);
        }

    }
}
