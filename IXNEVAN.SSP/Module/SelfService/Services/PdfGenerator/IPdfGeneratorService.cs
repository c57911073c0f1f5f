/*
 * Contract that turns an HTML string into the bytes of a PDF document.
 */
using System.ComponentModel.Composition;
using IXNEVAN.SSP.Module.SelfService.Model.Domain;
using IXNEVAN.SSP.Module.SelfService.Services.Ticket;

namespace IXNEVAN.SSP.Module.SelfService.Services.PdfGenerator
{
    public interface IPdfGeneratorService
    {
        byte[] generatePdfFromHtml(string html);
    }
}
