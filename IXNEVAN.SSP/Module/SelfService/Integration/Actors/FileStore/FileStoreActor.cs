/*
 * Stores and retrieves per-id files on disk for actor messages, under folders built from a
 * configured root, a collection name and an id. Each handler builds its paths through the same
 * helpers, which resolve the path and reject any that does not resolve under the root before the
 * file system is touched. Loads always reply to the sender with a result status; saves, deletes
 * and archives send no reply and only log exceptions.
 */
using System;
using Akka.Actor;
using Akka.Event;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Common.Configuration;
using System.IO;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.FileStore;


namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.FileStore
{
    public class FileStoreActor : ReceiveActor
    {
        public const string CONST_NAME = "FileStoreActor";

        /// <summary>
        /// Root path read from app settings; paths are built by plain concatenation, so any
        /// separator between it and the collection must already be at the end of this value.
        /// </summary>
        public String dbhome = null;

        public FileStoreActor()
        {
            // Read once per actor instance; if the key is missing this stays null and the
            // containment check falls back to the current directory.
            dbhome = System.Configuration.ConfigurationManager.AppSettings["dbhome"];
            Receive<LoadFileCmd>(cmd => OnLoadFileCmd(cmd));
            Receive<SaveFileCmd>(cmd => OnSaveFileCmd(cmd));
            Receive<DeleteFileCmd>(cmd => OnDeleteFileCmd(cmd));
            Receive<ArchiveCollectionCmd>(cmd => OnArchiveCollectionCmd(cmd));
        }

        private string insideHome(string path)
        {
            // An empty or null root means the current directory, given a trailing separator so the
            // prefix test matches only paths inside it.
            string home = Path.GetFullPath(string.IsNullOrEmpty(dbhome) ? "." + Path.DirectorySeparatorChar : dbhome);
            string full = Path.GetFullPath(path);
            // Prefix test is case-insensitive; for root "C:\db\" and collection "a", id "1",
            // "C:\db\a/1" resolves to "C:\db\a\1" and passes, while "..\x" as an id resolves
            // outside and throws, which every handler catches and logs.
            if (!full.StartsWith(home, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException("Path is outside of dbhome: " + path);
            }
            return path;
        }

        private string getFolder(string id, string collection)
        {
            return insideHome(dbhome + collection + "/" + id);
        }

        private string getArchiveFolder(string id, string collection)
        {
            return insideHome(dbhome + "archive/" + collection + "/" + id);
        }

        private string getArchiveCollectionFolder(string collection)
        {
            return insideHome(dbhome + "archive/" + collection);
        }

        /// <summary>
        /// Builds "&lt;root&gt;&lt;collection&gt;/&lt;id&gt;/&lt;term&gt;.json" for both text and
        /// binary content, checking the full path again.
        /// </summary>
        private string getFileName(string id, string collection, string term)
        {
            return insideHome(getFolder(id,collection) + "/" + term + ".json");
        }

        private string getId(long? id1, string id2)
        {
            return "";
        }

        private void OnLoadFileCmd(LoadFileCmd cmd)
        {
            try
            {
                string folder = getFolder(cmd.Id, cmd.Collection);
                string filename = getFileName(cmd.Id, cmd.Collection, cmd.Term);
                if (Directory.Exists(folder) && File.Exists(filename))
                {
                    // Only one of the two reads runs, chosen by the requested file type; the other
                    // payload stays null in the result.
                    string json = cmd.FileTypeEnum == LoadFileCmd.FileType.Json ? System.IO.File.ReadAllText(filename) : null;
                    byte[] data = cmd.FileTypeEnum == LoadFileCmd.FileType.Binary ? System.IO.File.ReadAllBytes(filename) : null;

                    LoadFileResult result = new LoadFileResult(cmd.Id, cmd.Term, json, data, LoadFileResult.StatusEnum.OK);

                    Sender.Tell(result, Self);
                }
                else
                {
                    // A missing folder or file gives NotFound with no id or term in the result.
                    LoadFileResult result = new LoadFileResult(LoadFileResult.StatusEnum.NotFound);

                    Sender.Tell(result, Self);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in FileStoreActor LoadFileCmd", ex);

                // On any exception the sender still gets a reply, with Error status, so it is not
                // left waiting.
                LoadFileResult result = new LoadFileResult(LoadFileResult.StatusEnum.Error);
                Sender.Tell(result, Self);
            }
        }

        private void OnSaveFileCmd(SaveFileCmd cmd)
        {
            try
            {
                string folder = getFolder(cmd.Id, cmd.Collection);
                string filename = getFileName(cmd.Id, cmd.Collection, cmd.Term);

                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                // Binary data wins when present; Json is written only when Data is null.
                if (cmd.Data != null)
                {
                    System.IO.File.WriteAllBytes(filename, cmd.Data);
                }
                else
                {
                    System.IO.File.WriteAllText(filename, cmd.Json);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in FileStoreActor SaveFileCmd", ex);
            }
        }

        private void OnArchiveCollectionCmd(ArchiveCollectionCmd cmd)
        {
            try
            {
                string folder = getFolder(cmd.TicketId + "",cmd.Collection);
                string archiveCollectionFolder = getArchiveCollectionFolder(cmd.Collection);
                string archiveFolder = getArchiveFolder(cmd.TicketId + "", cmd.Collection);

                if (Directory.Exists(folder))
                {
                    // Created first so the move has an existing parent; a move onto an archive
                    // folder that already exists throws and is only logged.
                    if (!Directory.Exists(archiveCollectionFolder))
                    {
                        Directory.CreateDirectory(archiveCollectionFolder);
                    }
                    Directory.Move(folder, archiveFolder);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in FileStoreActor ArchiveCollectionCmd", ex);
            }
        }

        private void OnDeleteFileCmd(DeleteFileCmd cmd)
        {
            try
            {
                string folder = getFolder(cmd.TicketId + "", cmd.Collection);

                if (Directory.Exists(folder))
                {
                    // Only files directly in the id folder are deleted; subfolders and the folder
                    // itself are left.
                    foreach (string f in Directory.EnumerateFiles(folder))
                    {
                        System.IO.File.Delete(f);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in FileStoreActor DeleteFileCmd", ex);
            }
        }

        protected override void PreStart()
        {

        }
    }
}
