using System;
using System.Configuration;
using System.Linq;
using System.Text;
using Akka.Actor;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.FileStore;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.BlobStore
{
    /// <summary>
    /// The file store in Azure blob storage (appSetting blobstorage): the blob collection/id/term.json of container "ssp"
    /// holds what FileStoreActor keeps in dbhome/collection/id/term.json.
    /// </summary>
    public class BlobStoreActor : ReceiveActor
    {
        public const string CONST_NAME = "BlobStoreActor";

        private readonly CloudBlobContainer container;

        public BlobStoreActor()
        {
            // The blobstorage setting is parsed at construction, so a missing or invalid value
            // fails the actor's creation. The "ssp" container is created if absent.
            container = CloudStorageAccount.Parse(ConfigurationManager.AppSettings["blobstorage"]).CreateCloudBlobClient().GetContainerReference("ssp");
            container.CreateIfNotExists();
            Receive<LoadFileCmd>(cmd => OnLoadFileCmd(cmd));
            Receive<SaveFileCmd>(cmd => OnSaveFileCmd(cmd));
            Receive<DeleteFileCmd>(cmd => OnDeleteFileCmd(cmd));
            Receive<ArchiveCollectionCmd>(cmd => OnArchiveCollectionCmd(cmd));
        }

        /// <summary>
        /// The parameter order is id, collection, term, but the blob name is
        /// collection/id/term.json, e.g. "tickets/12/form.json".
        /// </summary>
        private CloudBlockBlob getBlob(string id, string collection, string term)
        {
            return container.GetBlockBlobReference(collection + "/" + id + "/" + term + ".json");
        }

        private void OnLoadFileCmd(LoadFileCmd cmd)
        {
            try
            {
                var blob = getBlob(cmd.Id, cmd.Collection, cmd.Term);
                if (blob.Exists())
                {
                    // Json loads text as UTF-8 and Binary loads bytes. Any other file type gets OK
                    // with both json and data null.
                    string json = cmd.FileTypeEnum == LoadFileCmd.FileType.Json ? blob.DownloadText(Encoding.UTF8) : null;
                    byte[] data = null;
                    if (cmd.FileTypeEnum == LoadFileCmd.FileType.Binary)
                    {
                        // The attributes are fetched first so Properties.Length holds the blob
                        // size before the buffer is sized.
                        blob.FetchAttributes();
                        data = new byte[blob.Properties.Length];
                        blob.DownloadToByteArray(data, 0);
                    }
                    Sender.Tell(new LoadFileResult(cmd.Id, cmd.Term, json, data, LoadFileResult.StatusEnum.OK), Self);
                }
                else
                {
                    // A missing blob is answered with NotFound, without the id or term.
                    Sender.Tell(new LoadFileResult(LoadFileResult.StatusEnum.NotFound), Self);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in BlobStoreActor LoadFileCmd", ex);
                Sender.Tell(new LoadFileResult(LoadFileResult.StatusEnum.Error), Self);
            }
        }

        private void OnSaveFileCmd(SaveFileCmd cmd)
        {
            try
            {
                var blob = getBlob(cmd.Id, cmd.Collection, cmd.Term);
                // Data takes precedence over Json when both are set.
                if (cmd.Data != null)
                {
                    blob.UploadFromByteArray(cmd.Data, 0, cmd.Data.Length);
                }
                else
                {
                    blob.UploadText(cmd.Json, Encoding.UTF8);
                }
            }
            catch (Exception ex)
            {
                // Saving sends no reply, so failures are only visible in the log.
                Logger.Error(Self.Path.Name + ": Unhandled exception in BlobStoreActor SaveFileCmd", ex);
            }
        }

        private void OnArchiveCollectionCmd(ArchiveCollectionCmd cmd)
        {
            try
            {
                // The listing is materialized before the loop copies and deletes. The trailing "/"
                // keeps ticket 12 from matching ticket 123.
                foreach (CloudBlockBlob blob in container.ListBlobs(cmd.Collection + "/" + cmd.TicketId + "/", true).ToList())
                {
                    // The archive keeps the full name under "archive/", e.g.
                    // "tickets/12/form.json" becomes "archive/tickets/12/form.json".
                    var archived = container.GetBlockBlobReference("archive/" + blob.Name);
                    archived.StartCopy(blob);
                    // The copy runs on the storage service. CopyState is refreshed every 50 ms
                    // while the copy is pending, and the source is deleted only after a successful
                    // copy, so a failed copy leaves the original in place.
                    while (archived.CopyState.Status == CopyStatus.Pending)
                    {
                        System.Threading.Thread.Sleep(50);
                        archived.FetchAttributes();
                    }
                    if (archived.CopyState.Status == CopyStatus.Success)
                    {
                        blob.Delete();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in BlobStoreActor ArchiveCollectionCmd", ex);
            }
        }

        private void OnDeleteFileCmd(DeleteFileCmd cmd)
        {
            try
            {
                // This deletes every blob under collection/ticketId/, not a single file.
                foreach (CloudBlockBlob blob in container.ListBlobs(cmd.Collection + "/" + cmd.TicketId + "/", true).ToList())
                {
                    blob.Delete();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in BlobStoreActor DeleteFileCmd", ex);
            }
        }
    }
}
