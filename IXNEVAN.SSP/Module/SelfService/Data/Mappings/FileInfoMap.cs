/*
 * Maps the FileInfo entity to the table FileInfo with Id as key, exported through MEF as an
 * IEntityTypeConfiguration so it can be discovered.
 */
using System.ComponentModel.Composition;
using IXNEVAN.SSP.Model;
using IXNEVAN.SSP.Model.Interfaces;
using IXNEVAN.SSP.Module.SelfService.Model.Domain;

namespace IXNEVAN.SSP.Module.SelfService.Data.Mappings
{
    [Export(typeof (IEntityTypeConfiguration))]
    public class FileInfoMap : BaseEntityTypeConfiguration<FileInfo>
    {
        public FileInfoMap()
        {
            ToTable("FileInfo");
            HasKey(x => x.Id);
        }
    }
}
