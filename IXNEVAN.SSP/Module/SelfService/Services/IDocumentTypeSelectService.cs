/*
 * Contract returning selects as string arrays, either those for one document type or all of them.
 */
using System.ComponentModel.Composition;
using IXNEVAN.SSP.Module.SelfService.Model.Domain;

namespace IXNEVAN.SSP.Module.SelfService.Services
{
    public interface IDocumentTypeSelectService
    {
        string[] GetSelectsByDocumentType(string documentType);
        string[] GetAllSelects();
    }
}
