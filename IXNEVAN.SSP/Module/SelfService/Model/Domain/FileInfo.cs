/*
 * FileInfo stores a file's name, extension and owner as a persisted entity and reaches its bytes
 * through FileDataId and FileData; FileInfoModel is a separate record of strings only.
 */
using IXNEVAN.SSP.Model;

namespace IXNEVAN.SSP.Module.SelfService.Model.Domain
{
    public class FileInfo : BaseDomainEntity
    {
        public string Name { get; set; }

        public string Extension { get; set; }

        /// <summary>
        /// Nullable, so a FileInfo row can exist without any stored FileData behind it.
        /// </summary>
        public long? FileDataId { get; set; }

        public int OwnerId { get; set; }

        public int OwnerType { get; set; }

        public FileData FileData { get; set; }
    }

    public class FileInfoModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string hemligt { get; set; }
    }
}
