/*
 * Stores file metadata and content through the ticket file store actor and keeps the
 * "attachedFiles" index up to date. Files get numeric ids from a counter that is loaded or seeded
 * in PreStart and saved to the key-value manager on every store. Inserts either take a
 * caller-given Guid as the id or take the next counter value. Upserts look the file up by Url so
 * they can reuse an existing id. Queries find an id by direct id or by Url, then load the metadata
 * and, if asked, the bytes. The handlers answer with result objects that carry a status, and any
 * exception is logged and answered with Error.
 */
using Akka.Actor;
using IXNEVAN.SSP.Common.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.FileManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.FileStore;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.IndexManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.KeyValueManager;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.FileManager
{
    public class FileManagerActor : ReceiveActor
    {
        public const string CONST_NAME = "FileManagerActor";

        private const string CONST_key = "fileManager";
        /// <summary>
        /// The last numeric id handed out; the next generated id is LastId + 1. The constructor
        /// replaces the initial value with the FirstId app setting, and PreStart may replace it
        /// again with the stored value.
        /// </summary>
        private long LastId = 600;

        public FileManagerActor()
        {
            // long.Parse throws if the setting is missing or not a number, and the actor is then
            // not created.
            LastId = long.Parse(ConfigurationManager.AppSettings["FirstId"]);

            Receive<InsertFileCmd>(cmd => HandleInsertFileCmd(cmd));
            Receive<UpsertFileCmd>(cmd => HandleUpsertFileCmd(cmd));

            Receive<QueryFileCmd>(cmd => HandleQueryFileCmd(cmd));

            Receive<DeleteFileItemCmd>(cmd => HandleDeleteFileItemCmd(cmd));
        }

        /// <summary>
        /// Metadata record that is serialized as JSON into the file store. Id holds either a
        /// counter value written as text or a caller-given Guid.
        /// </summary>
        class FileItem
        {
            public FileItem()
            {
                
            }

            public FileItem(string name, string extension, string url = null, long? ticketId = null)
            {
                TicketId = ticketId;
                Url = url;
                Name = name;
                Extension = extension;
            }

            public string Name { get; set; }

            public string Url { get; set; }

            public long? TicketId { get; set; }

            public string Extension { get; set; }

            public string Id { get; set; }

            public static FileItem FromJson(string json)
            {
                var res = JsonConvert.DeserializeObject<FileItem>(json);
                return res;
            }

            public string ToJson()
            {
                var res = JsonConvert.SerializeObject(this);
                return res;
            }
        }

        /// <summary>
        /// Only Url and TicketId go into the index entry; these are the fields runQuery filters on.
        /// </summary>
        private dynamic getProperties(FileItem fileItem)
        {
            dynamic result = new System.Dynamic.ExpandoObject();

            result.Url = fileItem.Url;
            result.TicketId = fileItem.TicketId;

            return result;
        }

        /// <summary>
        /// Writes two entries under the same id: the metadata JSON as "file" and the bytes as
        /// "data". It then upserts the index entry and saves LastId. All of these are
        /// fire-and-forget Tells, so the reply to the caller may be sent before they are done. A
        /// null Id becomes "" in the store keys.
        /// </summary>
        private void StoreFile(FileItem item, Byte[] data)
        {
            var json = JsonConvert.SerializeObject(item);

            ActorSystemRefs.TicketFileStore.Tell(new SaveFileCmd(item.Id ?? "", "file", "file", json));
            ActorSystemRefs.TicketFileStore.Tell(new SaveFileCmd(item.Id ?? "", "file", "data", data));

            ActorSystemRefs.IndexManager.Tell(new UpsertIndexCmd("attachedFiles", new IndexItem(item.Id, getProperties(item))));

            ActorSystemRefs.KeyValueManager.Tell(new UpsertKeyValueCmd(CONST_key, new { LastId = LastId }));
        }

        /// <summary>
        /// Uses AskSync, which blocks this actor until the file store answers. It returns null if
        /// the metadata load is not OK, or if the data load is requested and not OK. Data is null
        /// when includeData is false; status starts at OK so that skipping the data load does not
        /// fail the check.
        /// </summary>
        private Tuple<FileItem, byte[]> LoadFile(long id, bool includeData = false)
        {
            LoadFileResult.StatusEnum status = LoadFileResult.StatusEnum.OK;
            Byte[] data = null;

            var result = AkkaHelper.StaticAkkaHelper.AskSync<LoadFileResult>(ActorSystemRefs.TicketFileStore, new LoadFileCmd(id, "file", "file", LoadFileCmd.FileType.Json));

            if(includeData)
            {
                var dataResult = AkkaHelper.StaticAkkaHelper.AskSync<LoadFileResult>(ActorSystemRefs.TicketFileStore, new LoadFileCmd(id, "file", "data", LoadFileCmd.FileType.Binary));

                data = dataResult.Data;
                status = dataResult.Status;
            }


            if (result.Status == LoadFileResult.StatusEnum.OK && status == LoadFileResult.StatusEnum.OK)
            {
                FileItem fileItem = JsonConvert.DeserializeObject<FileItem>(result.Json);
                return new Tuple<FileItem, byte[]>(fileItem, data);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Same as the long overload but keyed by a string id, which the query handler uses for
        /// Guid-style ids.
        /// </summary>
        private Tuple<FileItem, byte[]> LoadFile(string id, bool includeData = false)
        {
            LoadFileResult.StatusEnum status = LoadFileResult.StatusEnum.OK;
            Byte[] data = null;

            var result = AkkaHelper.StaticAkkaHelper.AskSync<LoadFileResult>(ActorSystemRefs.TicketFileStore, new LoadFileCmd(id, "file", "file", LoadFileCmd.FileType.Json));

            if (includeData)
            {
                var dataResult = AkkaHelper.StaticAkkaHelper.AskSync<LoadFileResult>(ActorSystemRefs.TicketFileStore, new LoadFileCmd(id, "file", "data", LoadFileCmd.FileType.Binary));

                data = dataResult.Data;
                status = dataResult.Status;
            }


            if (result.Status == LoadFileResult.StatusEnum.OK && status == LoadFileResult.StatusEnum.OK)
            {
                FileItem fileItem = JsonConvert.DeserializeObject<FileItem>(result.Json);
                return new Tuple<FileItem, byte[]>(fileItem, data);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Takes the id from the command's Guid if one is given; otherwise it increments the
        /// counter. Example: with LastId 600 and no Guid, the file gets id "601", and 601 is what
        /// StoreFile saves.
        /// </summary>
        private void HandleInsertFileCmd(InsertFileCmd cmd)
        {
            try
            {
                var fileItem = new FileItem(cmd.Name, cmd.Extension, cmd.Url, cmd.TicketId);
                if (!string.IsNullOrEmpty(cmd.Guid))
                {
                    fileItem.Id = cmd.Guid;
                }
                else 
                {
                    LastId++;
                    fileItem.Id = LastId + "";
                }

                StoreFile(fileItem, cmd.Buffer);

                var result = new InsertFileResult(fileItem.Id, InsertFileResult.StatusEnum.OK);
                Sender.Tell(result, Self);
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in " + CONST_NAME + " InsertLogCmd", ex);

                Sender.Tell(new InsertFileResult("", InsertFileResult.StatusEnum.Error), Self);
            }
        }

        /// <summary>
        /// Looks up an existing file only when a Url is given, and reuses the first index match.
        /// For a match, the stored metadata is loaded and rewritten with the new buffer, so the
        /// Name, Extension and TicketId in the command are not applied. Without a match, a new
        /// counter id is used, as in insert.
        /// </summary>
        private void HandleUpsertFileCmd(UpsertFileCmd cmd)
        {
            try
            {
                UpsertFileResult result = null;

                long? Id = null;
                if(!string.IsNullOrEmpty(cmd.Url))
                {
                    // Only upsert if it has url
                    var row = runQuery(null, cmd.Url, null, null);
                    if(row.Count > 0) 
                    {
                        // Convert.ToInt64 needs the index to return a value that converts to long.
                        // A non-numeric id makes it throw, and the request is answered with Error.
                        Id = Convert.ToInt64(row.ElementAt(0));
                    }
                }

                if(Id == null)
                {
                    LastId++;
                    var fileItem = new FileItem(cmd.Name, cmd.Extension, cmd.Url, cmd.TicketId);
                    fileItem.Id = LastId+"";

                    StoreFile(fileItem, cmd.Buffer);

                    result = new UpsertFileResult(fileItem.Id, UpsertFileResult.StatusEnum.OK);
                    Sender.Tell(result, Self);
                }
                else
                {
                    var fileItem = LoadFile((long)Id);
                    StoreFile(fileItem.Item1, cmd.Buffer);

                    result = new UpsertFileResult(Id+"", UpsertFileResult.StatusEnum.OK);
                    Sender.Tell(result, Self);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in " + CONST_NAME + " InsertLogCmd", ex);

                Sender.Tell(new UpsertFileResult("", UpsertFileResult.StatusEnum.Error), Self);
            }
        }

        /// <summary>
        /// Tries the sources in order: id2, then Url, then TicketId. A non-empty id2 is returned as
        /// a one-element list with no lookup at all. A Url becomes an equality query on the index,
        /// whose list is returned when its status is OK. In every other case the result is null.
        /// </summary>
        private List<object> runQuery(long? Id, string Url, long? TicketId, string id2)
        {
            if (!string.IsNullOrEmpty(id2))
            {
                var result = new List<object>();
                result.Add(id2);
                return result;
            }
            else if (!string.IsNullOrEmpty(Url))
            {
                var qry = new global::IXNEVAN.SSP.Module.SelfService.Model.Index.Query<object>();
                qry.IsEqual("Url", Url);

                var result = AkkaHelper.StaticAkkaHelper.AskSync<QueryIndexResult>(ActorSystemRefs.IndexManager, new QueryIndexCmd("attachedFiles", qry.query));
                if (result.Status == QueryIndexResult.StatusEnum.OK)
                {
                    var list = result.QueryResult;
                    return list;
                }
            }
            else if (TicketId != null)
            {
                var qry = new global::IXNEVAN.SSP.Module.SelfService.Model.Index.Query<object>();
                qry.IsEqual("TicketId", (long)TicketId);

                var result = AkkaHelper.StaticAkkaHelper.AskSync<QueryIndexResult>(ActorSystemRefs.IndexManager, new QueryIndexCmd("attachedFiles", qry.query));
                
            }

            return null;
        }

        /// <summary>
        /// The first result is tested both as long? and as string; only one test can succeed for a
        /// given object, so the list holds at most one file. The runtime type decides which
        /// LoadFile overload runs.
        /// </summary>
        private void HandleQueryFileCmd(QueryFileCmd cmd)
        {
            try
            {
                long? Id = null;
                var j = runQuery(null, cmd.Url, null, cmd.Id2);
                if (j != null && j.Count > 0)
                {
                    var lst = new List<QueryFileResult.QueryFile>();

                    Id = j.ElementAt(0) as long?;
                    if (Id != null)
                    {
                        var item = LoadFile((long)Id, cmd.IncludeData);
                        lst.Add(new QueryFileResult.QueryFile(item.Item1.Id, item.Item1.Name, item.Item1.Extension, item.Item1.Url, item.Item2));
                    }
                    var id2 = j.ElementAt(0) as string;
                    if (id2 != null)
                    {
                        var item = LoadFile(id2, cmd.IncludeData);
                        lst.Add(new QueryFileResult.QueryFile(item.Item1.Id, item.Item1.Name, item.Item1.Extension, item.Item1.Url, item.Item2));
                    }

                    var result = new QueryFileResult(lst, QueryFileResult.StatusEnum.OK);
                    Sender.Tell(result, Self);
                }
                else
                {
                    // When nothing matches, the reply is an OK status with a null list, not an
                    // error.
                    Sender.Tell(new QueryFileResult(null, QueryFileResult.StatusEnum.OK), Self);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in " + CONST_NAME + " QueryLogCmd", ex);
                
                Sender.Tell(new QueryFileResult(null, QueryFileResult.StatusEnum.Error), Self);
            }
        }

        private void HandleDeleteFileItemCmd(DeleteFileItemCmd cmd)
        {
            try
            {
            }
            catch (Exception ex)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in " + CONST_NAME + " DeleteAllLogsCmd", ex);
            }
        }

        /// <summary>
        /// Runs before any message is handled, and blocks on the key-value manager. A stored LastId
        /// overrides the configured FirstId. If no value is stored, the current value is saved as
        /// the starting counter.
        /// </summary>
        protected override void PreStart()
        {
            var query = AkkaHelper.StaticAkkaHelper.AskSync<QueryKeyValueResult>(ActorSystemRefs.KeyValueManager, new QueryKeyValueCmd(CONST_key));
            if (query != null && query.Status == QueryKeyValueResult.StatusEnum.OK)
            {
                LastId = query.QueryResult.Properties.LastId;

            }
            else
            {
                ActorSystemRefs.KeyValueManager.Tell(new UpsertKeyValueCmd(CONST_key, new { LastId = LastId }));
            }

        }
    }
}
