/*
 * Exports the records returned for the "demandes" query as an .xlsx download. GetExport writes
 * nineteen headings in row 1, then calls getAll, which asks the tabular data manager actor
 * synchronously and hands back its rows as dictionaries. Each dictionary becomes one worksheet row
 * through setRow. Field values are read by key and converted with ToString, and absent or null
 * keys are left as empty strings. Any exception during the build is logged and answered with HTTP
 * 500 instead of a file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Model.Models;
using OfficeOpenXml;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.TabularDataManager;

namespace IXNEVAN.SSP.Module.SelfService.Web.Controllers
{
    public class ExcelController : System.Web.Http.ApiController
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public ExcelController()
        {
        }

        #endregion

        /// <summary>
        /// Writes nineteen values into columns A to S of one row by joining each column letter with
        /// the row number. Argument position decides the column, so the eleventh argument lands in
        /// K.
        /// </summary>
        private void setRow(ExcelWorksheet ws, int row, String a, String b, String c, String d, String e, String f,
            String g, String h, String i, String j, String k, String l, String m, String n, String o, String p,
            String q, String r, String s)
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
            ws.Cells["J" + row].Value = j;
            ws.Cells["K" + row].Value = k;
            ws.Cells["L" + row].Value = l;
            ws.Cells["M" + row].Value = m;
            ws.Cells["N" + row].Value = n;
            ws.Cells["O" + row].Value = o;
            ws.Cells["P" + row].Value = p;
            ws.Cells["Q" + row].Value = q;
            ws.Cells["R" + row].Value = r;
            ws.Cells["S" + row].Value = s;

        }

        /// <summary>
        /// Blocks on AskSync until the TabularDataManager actor replies to a QueryTabularDataCmd
        /// naming "demandes". Only an OK status yields the row list; any other status returns null.
        /// </summary>
        List<Dictionary<string, object>> getAll()
        {
            var sharePointHeadersModel = new SharePointHeadersModel
            {
                Username = UserDetailsController.nefabadminuser,
                Email = "fake@fake.se",
                Title = "fakeTitle"
            };

            var tdr = AkkaHelper.StaticAkkaHelper.AskSync<QueryTabularDataResult>(
                ActorSystemRefs.TabularDataManager,
                new QueryTabularDataCmd(
                 "demandes", null
                    )
            );

            // On a non-OK status the method returns null rather than an empty list. GetExport
            // iterates the result directly, so that case surfaces as an exception, which
            // GetExport's catch block turns into a 500 response.
            if (tdr.Status == QueryTabularDataResult.StatusEnum.OK)
            {
                return tdr.QueryResult;
            }
            return null;

        }
        /// <summary>
        /// Builds the whole workbook in memory before answering. The try block covers the query,
        /// the row loop and serialization, so a failure anywhere yields a logged error and a 500
        /// response rather than a partial file.
        /// </summary>
        public HttpResponseMessage GetExport(long id)
        {
            try
            {

                var package = new ExcelPackage();
                var ws = package.Workbook.Worksheets.Add("Content");
                ws.Cells["A1"].Value = "Titre";
                ws.Cells["B1"].Value = "Type de demande";
                ws.Cells["C1"].Value = "Responsable";
                ws.Cells["D1"].Value = "Site Norvevo";
                ws.Cells["E1"].Value = "Fournisseur";
                ws.Cells["F1"].Value = "Date de la demande";
                ws.Cells["G1"].Value = "Date cible envoi offre";
                ws.Cells["H1"].Value = "Date du besoin";
                ws.Cells["I1"].Value = "Description";

                ws.Cells["J1"].Value = "Date de la réponse";
                ws.Cells["K1"].Value = "Prescripteur";
                ws.Cells["L1"].Value = "Origine";
                ws.Cells["M1"].Value = "Status";
                ws.Cells["N1"].Value = "Budget Annuel";
                ws.Cells["O1"].Value = "Quantités annuelles";
                ws.Cells["P1"].Value = "Commentaire";

                ws.Cells["Q1"].Value = "Gains";
                ws.Cells["R1"].Value = "Emission CO2 eq";
                ws.Cells["S1"].Value = "Raison du refus";



                // Widths are set by 1-based column index. Index 1 (A, the title) gets 80, and
                // indexes 2 to 19 (B to S, the last headed column) get 30.
                ws.Column(1).Width = 80;
                ws.Column(2).Width = 30;
                ws.Column(3).Width = 30;
                ws.Column(4).Width = 30;
                ws.Column(5).Width = 30;
                ws.Column(6).Width = 30;
                ws.Column(7).Width = 30;
                ws.Column(8).Width = 30;
                ws.Column(9).Width = 30;
                ws.Column(10).Width = 30;
                ws.Column(11).Width = 30;
                ws.Column(12).Width = 30;
                ws.Column(13).Width = 30;
                ws.Column(14).Width = 30;
                ws.Column(15).Width = 30;
                ws.Column(16).Width = 30;
                ws.Column(17).Width = 30;
                ws.Column(18).Width = 30;
                ws.Column(19).Width = 30;


                // Data rows start at 2, below the headings. rowCount advances once per record, so
                // the third record returned by getAll is written to row 4.
                int rowCount = 2;
                foreach (Dictionary<string, object> rootEntityDictionary in getAll())
                {
                    // Every field starts as an empty string so that a record lacking a key, or
                    // holding null for it, produces a blank cell. origin, annualQuantities and
                    // comment are not set from the record below, so their columns stay blank.
                    string title = "";
                    string type = "";
                    string responsable = "";
                    string site = "";
                    string end_date_time = "";
                    string creation_date_of_request = "";
                    string supplier = "";
                    string description = "";
                    string dateOfAnswer = "";
                    string deadlineOfAnswer = "";
                    string prescriber = "";
                    string origin = "";
                    string etat = "";
                    string annualQuantities = "";
                    string annualBudget = "";
                    string comment = "";
                    string costTakeOut = "";
                    string emission = "";
                    string reason = "";

                    // Each lookup checks ContainsKey before indexing, because indexing a
                    // Dictionary with a missing key throws KeyNotFoundException. It then checks
                    // for null before calling ToString. The text written is whatever ToString
                    // gives for the stored object.
                    if (rootEntityDictionary.ContainsKey("title") && rootEntityDictionary["title"] != null)
                    {
                        title = rootEntityDictionary["title"].ToString();
                    }

                    if (rootEntityDictionary.ContainsKey("typeOfRequest") && rootEntityDictionary["typeOfRequest"] != null)
                    {
                        type = rootEntityDictionary["typeOfRequest"].ToString();
                    }
                    
                    if (rootEntityDictionary.ContainsKey("dateOfTheRequest") && rootEntityDictionary["dateOfTheRequest"] != null)
                    {
                        creation_date_of_request = rootEntityDictionary["dateOfTheRequest"].ToString();
                    }
                  

                    // dateOfCustomerNeed is stored in end_date_time, which setRow writes to column
                    // H under the H1 heading.
                    if (rootEntityDictionary.ContainsKey("dateOfCustomerNeed") && rootEntityDictionary["dateOfCustomerNeed"] != null)
                    {
                        end_date_time = rootEntityDictionary["dateOfCustomerNeed"].ToString();
                    }

                    if (rootEntityDictionary.ContainsKey("norvevoSite") && rootEntityDictionary["norvevoSite"] != null)
                    {
                        site = rootEntityDictionary["norvevoSite"].ToString();
                    }

                    if (rootEntityDictionary.ContainsKey("supplier") && rootEntityDictionary["supplier"] != null)
                    {
                        supplier = rootEntityDictionary["supplier"].ToString();
                    }

                    if (rootEntityDictionary.ContainsKey("description") && rootEntityDictionary["description"] != null)
                    {
                        description = rootEntityDictionary["description"].ToString();
                    }

                    if (rootEntityDictionary.ContainsKey("deadlineOfAnswer") && rootEntityDictionary["deadlineOfAnswer"] != null)
                    {
                        deadlineOfAnswer = rootEntityDictionary["deadlineOfAnswer"].ToString();
                    }


                    if (rootEntityDictionary.ContainsKey("responsible") && rootEntityDictionary["responsible"] != null)
                    {
                        responsable = rootEntityDictionary["responsible"].ToString();
                    }

                    // The status value goes into etat, which setRow places in column M.
                    if (rootEntityDictionary.ContainsKey("status") && rootEntityDictionary["status"] != null)
                    {
                        etat = rootEntityDictionary["status"].ToString();
                    }

                    if (rootEntityDictionary.ContainsKey("dateOfAnswer") && rootEntityDictionary["dateOfAnswer"] != null)
                    {
                        dateOfAnswer = rootEntityDictionary["dateOfAnswer"].ToString();
                    }

                    if (rootEntityDictionary.ContainsKey("supplierResponseDate") && rootEntityDictionary["supplierResponseDate"] != null)
                    {
                    }
                   

                    if (rootEntityDictionary.ContainsKey("xxxx") && rootEntityDictionary["xxxx"] != null)
                    {
                    }

                    if (rootEntityDictionary.ContainsKey("reason") && rootEntityDictionary["reason"] != null)
                    {
                        reason = rootEntityDictionary["reason"].ToString();
                    }
                    if (rootEntityDictionary.ContainsKey("annualBudget") && rootEntityDictionary["annualBudget"] != null)
                    {
                        annualBudget = rootEntityDictionary["annualBudget"].ToString();
                    }
                    if (rootEntityDictionary.ContainsKey("prescriber") && rootEntityDictionary["prescriber"] != null)
                    {
                        prescriber = rootEntityDictionary["prescriber"].ToString();
                    }
                    if (rootEntityDictionary.ContainsKey("costTakeOut") && rootEntityDictionary["costTakeOut"] != null)
                    {
                        costTakeOut = rootEntityDictionary["costTakeOut"].ToString();
                    }
                    if (rootEntityDictionary.ContainsKey("emission") && rootEntityDictionary["emission"] != null)
                    {
                        emission = rootEntityDictionary["emission"].ToString();
                    }

                  

                    // Argument order here, not the variable names, determines the columns: title
                    // A, type B, responsable C, site D, supplier E, creation date F,
                    // deadlineOfAnswer G, end_date_time H, description I, dateOfAnswer J,
                    // prescriber K, origin L, etat M, annualBudget N, annualQuantities O, comment
                    // P, costTakeOut Q, emission R, reason S. Swapping two arguments moves data
                    // under the wrong headings.
                    setRow(ws, rowCount, title, type, responsable, site, supplier, creation_date_of_request,
                        deadlineOfAnswer, end_date_time, description, dateOfAnswer, prescriber, origin, etat, annualBudget, annualQuantities,
                        comment, costTakeOut, emission, reason);
                    rowCount++;
                }


                // GetAsByteArray serializes the finished workbook. The bytes are wrapped in a
                // MemoryStream so StreamContent can send them as the response body.
                var stream = new MemoryStream(package.GetAsByteArray());

                var result = new HttpResponseMessage
                {
                    Content = new StreamContent(stream)
                };
                // Attachment disposition with the file name export.xlsx prompts a download, and
                // the Open XML spreadsheet media type lets clients open the body as a workbook.
                result.Content.Headers.ContentDisposition =
                    new ContentDispositionHeaderValue("attachment") {FileName = "export.xlsx"};
                result.Content.Headers.ContentType =
                    new MediaTypeHeaderValue("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
                result.StatusCode = HttpStatusCode.OK;

                return result;
            }
            catch (Exception e)
            {
                // Logging before answering keeps the cause on the server, since the 500 response
                // is created without any content describing it.
                Logger.Error("Error in GetExport", e);
                return Request.CreateResponse(HttpStatusCode.InternalServerError);
            }
        }
    }
}
