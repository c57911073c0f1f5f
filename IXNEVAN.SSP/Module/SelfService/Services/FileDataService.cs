/*
 * Wraps the file-data repository with insert, read-by-id and delete-by-id. Reads go through the
 * no-tracking query, while delete first loads the entity with GetById and hands that entity to the
 * repository.
 */
using IXNEVAN.SSP.Data.Interfaces;
using IXNEVAN.SSP.Module.SelfService.Model.Domain;
using System.Linq;

namespace IXNEVAN.SSP.Module.SelfService.Services
{
    public class FileDataService : IFileDataService
    {
        private readonly IRepository<FileData> _fileDataRepository;

        public FileDataService(IRepository<FileData> fileDataRepository)
        {
            _fileDataRepository = fileDataRepository;
        }

        public void Insert(FileData fileData)
        {
            _fileDataRepository.Insert(fileData);
        }

        public FileData Get(long id)
        {
            // Returns null when no row has the given id.
            return _fileDataRepository.TableNoTracking.FirstOrDefault(f => f.Id == id);
        }

        public void Delete(long id)
        {
            var fileData = _fileDataRepository.GetById(id);
            // An unknown id is ignored instead of raising an error, so a second delete of the same
            // id does nothing.
            if (fileData != null) _fileDataRepository.Delete(fileData);
        }
    }
}
