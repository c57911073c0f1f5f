/*
 * Manages file metadata records, each of which may point at a separate file-data row through
 * FileDataId. Deleting a metadata record also deletes its linked file data through the injected
 * file-data service, so both rows are removed by one call.
 */
using IXNEVAN.SSP.Data.Interfaces;
using IXNEVAN.SSP.Module.SelfService.Model.Domain;

namespace IXNEVAN.SSP.Module.SelfService.Services
{
    public class FileInfoService : IFileInfoService
    {
        private readonly IRepository<FileInfo> _fileInfoRepository;
        private readonly IFileDataService _fileDataService;

        public FileInfoService(IRepository<FileInfo> fileInfoRepository, IFileDataService fileDataService)
        {
            _fileInfoRepository = fileInfoRepository;
            _fileDataService = fileDataService;
        }

        public void Insert(FileInfo fileInfo)
        {
            _fileInfoRepository.Insert(fileInfo);
        }

        public void Delete(string id)
        {
            // An id with no record returns quietly, leaving any file data untouched.
            var fileInfo = _fileInfoRepository.GetById(id);
            if (fileInfo == null) return;
            // The link is read before the record is deleted. The file-data row is then removed
            // after its metadata record, and only when FileDataId has a value.
            var fileDataId = fileInfo.FileDataId;
            _fileInfoRepository.Delete(fileInfo);
            if (fileDataId != null) _fileDataService.Delete(fileDataId.Value);
        }

        public FileInfo Get(string id)
        {
            return null;
        }
    }
}
