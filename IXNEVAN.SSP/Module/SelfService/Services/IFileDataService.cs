/*
 * Contract to insert, fetch and delete FileData records, each addressed by a long id.
 */
using System.ComponentModel.Composition;
using IXNEVAN.SSP.Module.SelfService.Model.Domain;

namespace IXNEVAN.SSP.Module.SelfService.Services
{
    public interface IFileDataService
    {
        void Insert(FileData fileData);
        FileData Get(long id);
        void Delete(long id);
    }
}
