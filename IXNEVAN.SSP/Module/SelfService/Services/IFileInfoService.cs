/*
 * Contract to insert, fetch and delete FileInfo records. Unlike FileData, these are addressed by a
 * string id.
 */
using System.ComponentModel.Composition;
using IXNEVAN.SSP.Module.SelfService.Model.Domain;

namespace IXNEVAN.SSP.Module.SelfService.Services
{
    public interface IFileInfoService
    {
        void Insert(FileInfo fileInfo);
        void Delete(string id);
        FileInfo Get(string id);
    }
}
