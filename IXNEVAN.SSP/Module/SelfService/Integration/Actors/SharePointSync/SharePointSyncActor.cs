/*
 * Copies the files of the Mail folder in a SharePoint document library to the file manager. It
 * connects with network credentials, lists the folder's files in one query, downloads each file's
 * contents and sends them in an upsert command. The actor subscribes only to RunSyncCmd in its
 * constructor. The download method logs and swallows any failure, so a fault stops the remaining
 * files without raising.
 */
using Akka.Actor;
using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Common.LuceneSearch;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.FileManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.SharePointSync;
using Microsoft.Azure.Search.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Security.Cryptography;
using Microsoft.SharePoint.Client;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.SharePointSync
{
    /// <summary>
    /// Plain data holder whose fields, price included, are all strings.
    /// </summary>
    public class EquipmentItem
    {
        public string title { get; set; }
        public string id { get; set; }
        public string category { get; set; }
        public string description { get; set; }
        public string price { get; set; }
    }

    public partial class SharePointSyncActor : ReceiveActor
    {
        public const string CONST_NAME = "SharePointSyncActor";

        public SharePointSyncActor()
        {
            Receive<RunSyncCmd>(cmd => HandleRunSyncCmd(cmd));
        }

        private void GetFileFromSharePoint()
        {
            try
            {
                string webURL = "https://sharepoint.example/selfservice/";
                string docLibName = "DocumentsToAttach";

                using (var context = createClientContext(webURL))
                {
                    var web = context.Web;
                    // Goes from the library's root folder to its "Mail" subfolder. Nothing is
                    // fetched until ExecuteQuery runs, which loads the file list in a single round
                    // trip.
                    var filecollection = web.Lists.GetByTitle(docLibName).RootFolder.Folders.GetByUrl("Mail").Files;

                    context.Load(filecollection);
                    context.ExecuteQuery();


                    foreach (var file in filecollection)
                    {
                        // OpenBinaryDirect downloads each file separately, and the stream is
                        // copied into memory so the whole content can travel in the command as a
                        // byte array.
                        using (FileInformation fileInfo = Microsoft.SharePoint.Client.File.OpenBinaryDirect(context, file.ServerRelativeUrl))
                        {
                            var fileName = file.Name;
                            var fileExt = Path.GetExtension(fileName);

                            string serverRelativeUrl = file.ServerRelativeUrl;

                            MemoryStream mStream = new MemoryStream();

                            fileInfo.Stream.CopyTo(mStream);
                            // Sends the file name, its extension (with leading dot, empty if
                            // none), the bytes and the server-relative path; the last argument is
                            // null. Tell does not wait, so the file manager handles each upload
                            // asynchronously.
                            var cmd = new UpsertFileCmd(fileName, fileExt, mStream.ToArray(), serverRelativeUrl, null);
                            ActorSystemRefs.FileManager.Tell(cmd, Self);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure partway through the loop is logged and ends the run, while files
                // already sent stay sent.
                Logger.Error(Self.Path.Name + ": Unhandled exception in SharePointSyncActor GetFileFromSharePoint", ex);
            }
        }

        /// <summary>
        /// Each call builds a new context with fixed network credentials, and the caller disposes
        /// it.
        /// </summary>
        private ClientContext createClientContext(string url)
        {
            var cred = new NetworkCredential("<sharepoint-user>", "<sharepoint-password>", "<sharepoint-domain>");

            ClientContext ctx = new ClientContext(url);
            ctx.Credentials = cred;

            return ctx;
        }

        protected override void PreStart()
        {
        }
    }
}
