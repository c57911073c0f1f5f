/*
 * Serves a spreadsheet download. GetTalentExport builds a one-sheet workbook in memory with nine
 * headed columns and fills three fixed sample rows through setRow. It then serializes the workbook
 * to bytes and returns them as an attachment. The constructor only stores the ticket and task
 * services it receives.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Model.Models;
using OfficeOpenXml;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.TabularDataManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.EntityManager;
using IXNEVAN.SSP.Module.SelfService.Model.Domain;
using IXNEVAN.SSP.Module.SelfService.Services.Ticket;
using IXNEVAN.SSP.Module.SelfService.Services.Task;

namespace IXNEVAN.SSP.Module.SelfService.Web.Controllers
{
    public class BrisavikController : System.Web.Http.ApiController
    {
        private readonly ITicketService _ticketService;
        private readonly ITaskService _taskService;


        public BrisavikController(ITicketService ticketService, ITaskService taskService)
        {
            _ticketService = ticketService;
            _taskService = taskService;
        }
        private void setRow(ExcelWorksheet ws, int row, String a, String b, String c, String d, String e, String f, String g, String h, String i)
        {
            ws.Cells["A" + row].Value = a;
            ws.Cells["B" + row].Value = b;
            ws.Cells["C" + row].Value = c;
            ws.Cells["D" + row].Value = d;
            ws.Cells["E" + row].Value = e;
            ws.Cells["F" + row].Value = f;
            ws.Cells["G" + row].Value = g;
            ws.Cells["H" + row].Value = h;
            ws.Cells["I" + row].Value = i;
        }
        /// <summary>
        /// Row 1 holds the headings and rows 2 to 4 hold the data, so the heading texts and the
        /// setRow argument order must stay aligned column for column.
        /// </summary>
        public HttpResponseMessage GetTalentExport(long id)
        {
            var package = new ExcelPackage();
            var ws = package.Workbook.Worksheets.Add("Content");
            ws.Cells["A1"].Value = "Förnamn";
            ws.Cells["B1"].Value = "Efternamn";
            ws.Cells["C1"].Value = "Personligt ID";
            ws.Cells["D1"].Value = "ID för chef";
            ws.Cells["E1"].Value = "Sista anställningsdag";
            ws.Cells["F1"].Value = "E-postadress arbete";
            ws.Cells["G1"].Value = "Global HR 1";
            ws.Cells["H1"].Value = "Global HR 2";
            ws.Cells["I1"].Value = "Local HR";
            // All nine columns get width 30 so headings and values are readable without resizing.
            ws.Column(1).Width = 30;
            ws.Column(2).Width = 30;
            ws.Column(3).Width = 30;
            ws.Column(4).Width = 30;
            ws.Column(5).Width = 30;
            ws.Column(6).Width = 30;
            ws.Column(7).Width = 30;
            ws.Column(8).Width = 30;
            ws.Column(9).Width = 30;

            // Data starts at row 2 because row 1 holds the headings. Each call fills columns A to
            // I, and column E is written as an empty string in every row.
            setRow(ws, 2, "mitt förnamn1", "mitt efternamn1", "mitt id1", "chef id1", "", "minepost@mail.example", "hr.contact@company.example", "hr2", "localhr");
            setRow(ws, 3, "mitt förnamn2", "mitt efternamn2", "mitt id2", "chef id2", "", "minepost@mail.example", "hr.contact@company.example", "hr2", "localhr");
            setRow(ws, 4, "mitt förnamn3", "mitt efternamn3", "mitt id3", "chef id3", "", "minepost@mail.example", "hr.contact@company.example", "hr2", "localhr");

            // GetAsByteArray serializes the whole workbook at this point, so every cell must be
            // set before this line; later changes to package would not reach the response.
            var stream = new MemoryStream(package.GetAsByteArray());

            var result = new HttpResponseMessage
            {
                Content = new StreamContent(stream)
            };
            // The attachment disposition with a file name makes clients save the body as
            // export.xlsx instead of showing it inline. The content type marks the body as an Open
            // XML spreadsheet.
            result.Content.Headers.ContentDisposition =
                new ContentDispositionHeaderValue("attachment") { FileName = "export.xlsx" };
            result.Content.Headers.ContentType =
                new MediaTypeHeaderValue("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
            result.StatusCode = HttpStatusCode.OK;

            return result;
        }
    }
}
