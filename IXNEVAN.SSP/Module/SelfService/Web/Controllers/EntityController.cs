/*
 * Stores, loads and reindexes JSON-backed entities by sending commands to actors reached through
 * ActorSystemRefs: an entity manager, a search manager and a file manager. Loads and inserts use a
 * blocking ask through AkkaHelper and branch on the status in the reply, while updates and search
 * indexing are fire-and-forget Tell messages. SaveEntity picks update or insert by first loading
 * the entity by type and id, and inserts first enrich attachment and image entries with file
 * metadata through addImages and handleFile. Loaded entities pass through cleanEntity, which adds
 * a fixed tag array to titled JSON that has no tags.
 */
#region using


using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Model.Models;
using IXNEVAN.SSP.Model.Requests;

using IXNEVAN.SSP.Module.SelfService.Integration.Commands;
using EntityManager = IXNEVAN.SSP.Module.SelfService.Integration.Commands.EntityManager;
using FileManager = IXNEVAN.SSP.Module.SelfService.Integration.Commands.FileManager;
using SearchManager = IXNEVAN.SSP.Module.SelfService.Integration.Commands.SearchManager;
using IXNEVAN.SSP.Module.SelfService.Model.Domain;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Script.Serialization;
using Akka.Actor;


#endregion

namespace IXNEVAN.SSP.Module.SelfService.Web.Controllers
{
    /// <summary>
    /// Every action talks to the actors through static references, so the controller keeps no state
    /// of its own between requests.
    /// </summary>
    public class EntityController : ApiController
    {
        public EntityController() { }

        /// <summary>
        /// Blocks until the entity manager replies to a LoadEntityCmd for the given type name and
        /// id, and returns the entity only for status OK; any other status gives null, so callers
        /// see not-found and other outcomes alike.
        /// </summary>
        private IXNEVAN.SSP.Module.SelfService.Model.Domain.Entity GetEntityById(string entityName, SharePointHeadersModel sharePointHeadersModel,
          object id)
        {
            EntityManager.LoadEntityResult loadResult = AkkaHelper.StaticAkkaHelper.AskSync<EntityManager.LoadEntityResult>(ActorSystemRefs.EntityManager, new EntityManager.LoadEntityCmd(entityName, id));

            if (loadResult.Status == EntityManager.LoadEntityResult.StatusEnum.OK)
                return loadResult.Entity;
            else
                return null;
        }

        /// <summary>
        /// Sends UpdateEntityCmd with Tell and no sender, so no reply comes back and the caller
        /// carries on before the entity manager has applied the update.
        /// </summary>
        private void UpdateEntity(string entityName, string id, IXNEVAN.SSP.Module.SelfService.Model.Domain.Entity
            entity, string[] userArray = null)
        {
            ActorSystemRefs.EntityManager.Tell(new EntityManager.UpdateEntityCmd(entityName, id, entity), ActorRefs.NoSender);
        }


        /// <summary>
        /// Upserts with a blocking ask; on status OK the id from the reply is written into
        /// entity.Id, so the entity passed on for indexing carries the stored id.
        /// </summary>
        private void InsertEntity(string entityName, IXNEVAN.SSP.Module.SelfService.Model.Domain.Entity
            entity)
        {
            EntityManager.InsertEntityResult insertResult = AkkaHelper.StaticAkkaHelper.AskSync<EntityManager.InsertEntityResult>(ActorSystemRefs.EntityManager, new EntityManager.UpsertEntityCmd(entityName, entity));

            if (insertResult.Status == EntityManager.InsertEntityResult.StatusEnum.OK)
            {
                entity.Id = insertResult.Id;
            }


            // The index command is sent after the ask returns, whatever its status, and is not
            // awaited.
            ActorSystemRefs.SearchManager.Tell(new SearchManager.IndexEntityCmd(entityName, entity));
        }


        /// <summary>
        /// Document is a JSON string read with JavaScriptSerializer into DocumentInfoRequest, while
        /// Entity is parsed with Json.NET; a parse failure or a missing field on either lands in
        /// the catch and yields a 500.
        /// </summary>
        [HttpPost]
        public HttpResponseMessage SaveEntity([FromBody]JsonRequest jsonRequest)
        {
            try
            {
                Logger.Warn("SaveEntity STARTED");

                JavaScriptSerializer serializer = new JavaScriptSerializer();
                DocumentInfoRequest document = serializer.Deserialize<DocumentInfoRequest>(jsonRequest.Document);


                string Username = document.Username; //  Name of the user


                // The parsed object is written back with Formatting.None, so the stored Json is
                // always compact whatever layout the client sent.
                dynamic myJ = Newtonsoft.Json.Linq.JObject.Parse(jsonRequest.Entity);


                object userGuid = document.Id;

                // The modifier defaults to the request's Username and is replaced by Agent when
                // Agent is non-empty, e.g. Username "u1" with Agent "a1" sets RowUpdatedBy to
                // "a1".
                var createdBy = jsonRequest.Username;

                if (!String.IsNullOrEmpty(jsonRequest.Agent))
                {
                    createdBy = jsonRequest.Agent;
                }

                // The update path is taken only when the document id is non-null and an entity of
                // that type and id loads with OK; a null id or any failed load leads to an insert.
                if (userGuid != null && GetEntityById(document.Type, null, userGuid) != null)
                {
                    IXNEVAN.SSP.Module.SelfService.Model.Domain.Entity entity = GetEntityById(document.Type, null,
                        userGuid);


                    // If this second load returns null, nothing is sent and control falls through
                    // to the OK response after the try block.
                    if (entity != null)
                    {



                        // Only Json, the update stamp and user, Title, WorkflowGuid and
                        // DocumentType are overwritten; DocumentName and RowCreatedDtUtc keep
                        // their stored values, and attachments are not enriched on this path.
                        entity.Json = myJ.ToString(Newtonsoft.Json.Formatting.None);


                        entity.RowUpdatedDtUtc = DateTime.Now;

                        entity.RowUpdatedBy = createdBy;

                        entity.Title = document.Title;


                        entity.WorkflowGuid = document.WorkflowGuid;

                        entity.DocumentType = document.Type;


                        // Fire-and-forget, so the OK response that follows does not confirm that
                        // the update was applied.
                        UpdateEntity(document.Type, userGuid.ToString(), entity);
                    }
                }
                else
                {
                    // The client-supplied id is kept, possibly null; InsertEntity replaces it with
                    // the id returned on an OK upsert.
                    Entity entity = new Entity() { Id = userGuid };



                    entity.Json = myJ.ToString(Newtonsoft.Json.Formatting.None);

                    entity.RowCreatedDtUtc = DateTime.Now;
                    entity.RowUpdatedDtUtc = DateTime.Now;
                    entity.RowUpdatedBy = createdBy;

                    entity.Title = document.Title;


                    entity.WorkflowGuid = document.WorkflowGuid;

                    entity.DocumentType = document.Type;
                    entity.DocumentName = document.Name;


                    // Must run before InsertEntity so that both the stored and the indexed JSON
                    // carry the file metadata.
                    entity = addImages(entity);


                    InsertEntity(entity.DocumentType, entity);


                    return Request.CreateResponse(HttpStatusCode.OK, "OK");
                }
            }
            catch (Exception e)
            {
                // Logs the failure twice, once as a marker and once with the full exception text,
                // then answers 500 with no body.
                Logger.Warn("SaveEntity exception");
                Logger.Fatal(e.ToString(), e);
                return Request.CreateResponse(HttpStatusCode.InternalServerError);
            }

            return Request.CreateResponse(HttpStatusCode.OK, "OK");
        }

        /// <summary>
        /// Loads three fixed ids of type "ad" one after another with blocking asks, skips those
        /// whose status is not OK, and runs the rest through cleanEntity; the response array can be
        /// empty.
        /// </summary>
        [HttpPost]
        public HttpResponseMessage GetSearchResult([FromBody]EntitySearchRequest jsonRequest)
        {
            List<Entity> entities = new List<Entity>();

            String[] employees = {
                                     "7d136d18-049a-4537-a8b8-068ccee847f6",
                                     "a5cd940e-33ca-4811-887c-b4695a7fbd9f",
                                     "d3ab8564-671b-44da-b015-2227623823d5"
                                 };
            foreach (String employee in employees)
            {
                EntityManager.LoadEntityResult loadResult = AkkaHelper.StaticAkkaHelper.AskSync<EntityManager.LoadEntityResult>(ActorSystemRefs.EntityManager, new EntityManager.LoadEntityCmd("ad", employee));

                if (loadResult.Status == EntityManager.LoadEntityResult.StatusEnum.OK)
                {

                    entities.Add(cleanEntity(loadResult.Entity));
                }
            }

            return Request.CreateResponse(HttpStatusCode.OK, entities.ToArray());
        }

        /// <summary>
        /// The template holds an array "a" of six objects whose texts are placeholders Coolt1 to
        /// Coolt6. The title checks run in order and each replaces all six, so the first matching
        /// check wins: a title containing both "Projektledare" and "NAV" gets the Projektledare
        /// set, because the NAV replaces then find no placeholders.
        /// </summary>
        private Entity cleanEntity(Entity entity)
        {
            String tags = "{\"a\":[{ \"id\":\"{DE42EA40-CCB3-4EDE-A70D-86086499A709}\",\"text\":\"Coolt1\"},{ \"id\":\"{DE42EA40-CCB3-4EDE-A70D-86086499A709}\",\"text\":\"Coolt2\"},{ \"id\":\"{DE42EA40-CCB3-4EDE-A70D-86086499A709}\",\"text\":\"Coolt3\"},{ \"id\":\"{DE42EA40-CCB3-4EDE-A70D-86086499A709}\",\"text\":\"Coolt4\"},{ \"id\":\"{DE42EA40-CCB3-4EDE-A70D-86086499A709}\",\"text\":\"Coolt5\"},{ \"id\":\"{DE42EA40-CCB3-4EDE-A70D-86086499A709}\",\"text\":\"Coolt6\"}]}";


            dynamic myJ = Newtonsoft.Json.Linq.JObject.Parse(entity.Json);


            // An entity whose JSON has no title is returned unchanged, without tags or
            // reserialization.
            if (myJ.title == null)
            {
                return entity;

            }
            if (myJ.title.ToString().Contains("Laptu"))
            {

                tags = tags.Replace("Coolt1", ".Net");
                tags = tags.Replace("Coolt2", "Jeeves");
                tags = tags.Replace("Coolt3", "NAV");
                tags = tags.Replace("Coolt4", "Transport");
                tags = tags.Replace("Coolt5", "Complete");
                tags = tags.Replace("Coolt6", "Deveoped by IXNEVAN");
            }
              if (myJ.title.ToString().Contains("Projektledare"))
            {

                tags = tags.Replace("Coolt1", "Projektledare");
                tags = tags.Replace("Coolt2", "Resurs");
                tags = tags.Replace("Coolt3", "Senior");
                tags = tags.Replace("Coolt4", "NAV");
                tags = tags.Replace("Coolt5", "Jeeves");
                tags = tags.Replace("Coolt6", "IXNEVAN");

            }
              if (myJ.title.ToString().Contains("NAV"))
            {

                tags = tags.Replace("Coolt1", "NAV");
                tags = tags.Replace("Coolt2", "ERP");
                tags = tags.Replace("Coolt3", "SME");
                tags = tags.Replace("Coolt4", "Microsoft");
                tags = tags.Replace("Coolt5", "Cloud");
                tags = tags.Replace("Coolt6", "Stockholm");

            }

            
            // When no title check matched, the placeholders themselves remain as the tag texts.
            dynamic newJ = Newtonsoft.Json.Linq.JObject.Parse(tags);

            // Existing tags are never overwritten; the fixed array is added only when the property
            // is missing, though the Json is still rewritten compactly.
            if (myJ.tags == null)
            {
                myJ.tags = newJ.a;
            }

            entity.Json = myJ.ToString(Newtonsoft.Json.Formatting.None);


            return entity;

        }
        /// <summary>
        /// Loads an entity of type "ad". OK gives the cleaned entity, NotFound a new stub, and any
        /// other status a null body; the response is 200 in every case.
        /// </summary>
        [HttpGet]
        public HttpResponseMessage GetAdById(string id)
        {
            EntityManager.LoadEntityResult loadResult = AkkaHelper.StaticAkkaHelper.AskSync<EntityManager.LoadEntityResult>(ActorSystemRefs.EntityManager, new EntityManager.LoadEntityCmd("ad", id));


            Entity entity = null;

            if (loadResult.Status == EntityManager.LoadEntityResult.StatusEnum.OK)
            {
                entity = cleanEntity(loadResult.Entity);

            }
            
            if (loadResult.Status == EntityManager.LoadEntityResult.StatusEnum.NotFound)
                {
                    // The stub is typed "talent_review", so a client can fill and save it with
                    // that type.
                    entity = new Entity();
                    entity.Id = id;
                entity.DocumentType = "talent_review";
                    dynamic myJ = Newtonsoft.Json.Linq.JObject.Parse("{}");




                    // Both casings get the same value, e.g. id "x" gives Json {"Id":"x","id":"x"}.
                    myJ.Id = id;
                    myJ.id = id;
            
                    entity.Json = myJ.ToString(Newtonsoft.Json.Formatting.None);
                
                }


            return Request.CreateResponse(HttpStatusCode.OK, entity);
        }


        /// <summary>
        /// Works like GetAdById, but the type and id come from the request body; the NotFound stub
        /// is still typed "talent_review".
        /// </summary>
        [HttpPost]
        public HttpResponseMessage GetEntity([FromBody]EntityIdRequest jsonRequest)
        {

            string userGuid = jsonRequest.Id;
            EntityManager.LoadEntityResult loadResult = AkkaHelper.StaticAkkaHelper.AskSync<EntityManager.LoadEntityResult>(ActorSystemRefs.EntityManager, new EntityManager.LoadEntityCmd(jsonRequest.Type, userGuid));


            Entity entity = null;

            if (loadResult.Status == EntityManager.LoadEntityResult.StatusEnum.OK)
            {
                entity = cleanEntity(loadResult.Entity);
                
            }
            
            if (loadResult.Status == EntityManager.LoadEntityResult.StatusEnum.NotFound)
                {
                    entity = new Entity();
                    entity.Id = userGuid;
                entity.DocumentType = "talent_review";
                    dynamic myJ = Newtonsoft.Json.Linq.JObject.Parse("{}");




                    myJ.Id = userGuid;
                    myJ.id = userGuid;
            
                    entity.Json = myJ.ToString(Newtonsoft.Json.Formatting.None);
                
                }


            return Request.CreateResponse(HttpStatusCode.OK, entity);
        }


        /// <summary>
        /// Walks twelve fixed ids of type "ad" in sequence. Each one that loads with OK is enriched
        /// with file metadata, given tags, upserted under its own DocumentType, which sends an
        /// index command for that type, and then indexed again under "ad". Ids that fail to load
        /// are skipped, and the reply is always "ok".
        /// </summary>
        [HttpGet]
        public HttpResponseMessage Reindex()
        {
            String[] employees = {
                                                               "0b88dd9a-4510-4590-b13e-15d38f874ffc",
                                                               "17e37523-2089-44ad-bb1f-0f935f045a37",
                                                                "22806799-c22f-4d85-b356-488a0cf6e43d",
                                                                "4baa6afc-abb9-4267-b4ce-6d6ea3917479",
                                                                "587ff729-e2ee-4aab-ae3a-5eb3270cf3d8",
                                                                "7d136d18-049a-4537-a8b8-068ccee847f6",
                                                                 "9389c0d3-0941-4281-ad21-990099be6e7f",
                                                                "a5cd940e-33ca-4811-887c-b4695a7fbd9f",
                                                                "ca0f28ca-d3e7-48d8-9ded-7319834eb5c4",
                                                                "ccafac2d-e066-4f4a-801c-841f04fb7f66",
                                                                 "d3ab8564-671b-44da-b015-2227623823d5",
                                                                 "ed75ac5b-67b5-49b8-b2fb-52d403967dd0"
                                    };
                               
                                 

            foreach (String employee  in employees)
            {
                EntityManager.LoadEntityResult loadResult = AkkaHelper.StaticAkkaHelper.AskSync<EntityManager.LoadEntityResult>(ActorSystemRefs.EntityManager, new EntityManager.LoadEntityCmd("ad", employee));

                if (loadResult.Status == EntityManager.LoadEntityResult.StatusEnum.OK)
                {
                    // addImages runs before cleanEntity; each parses and rewrites Json, so the
                    // upsert receives both changes.
                    loadResult.Entity = addImages(loadResult.Entity);
                    loadResult.Entity = cleanEntity(loadResult.Entity);
                    InsertEntity(loadResult.Entity.DocumentType, loadResult.Entity);
                    ActorSystemRefs.SearchManager.Tell(new SearchManager.IndexEntityCmd("ad", loadResult.Entity));
                }
            }
            return Request.CreateResponse(HttpStatusCode.OK, "ok");
        }

        /// <summary>
        /// Each attachment or image element is a child of the parsed tree, so edits made in
        /// handleFile are part of the JSON written back. A missing "attachments" or "images"
        /// property reads as null and is skipped.
        /// </summary>
        private Entity addImages(Entity entity)
        {
            dynamic myJ = Newtonsoft.Json.Linq.JObject.Parse(entity.Json);


            if (myJ.attachments != null)
            {
                foreach (var file in myJ.attachments)
                {

                    handleFile(file);
                    

                }


            }

            if (myJ.images != null)
            {
                foreach (var file in myJ.images)
                {

                    handleFile(file);
                    

                }


            }

            entity.Json = myJ.ToString(Newtonsoft.Json.Formatting.None);

            return entity;

        }

        /// <summary>
        /// Entries without an id are left alone. Otherwise the file manager is asked for that id,
        /// and only an OK status with a non-empty result changes the entry, using the first file
        /// found.
        /// </summary>
        private void handleFile(dynamic a)
        {
            if (a.id != null)
            {
                FileManager.QueryFileCmd queryFile = new FileManager.QueryFileCmd(0,
                                                                            false, a.id.ToString());
                FileManager.QueryFileResult queryResult =
                    AkkaHelper.StaticAkkaHelper.AskSync<FileManager.QueryFileResult>(ActorSystemRefs.FileManager,
                                                                                     queryFile);
                if (queryResult.Status == FileManager.QueryFileResult.StatusEnum.OK)
                {
                    List<FileManager.QueryFileResult.QueryFile> files = queryResult.QueryResult;
                    if (files != null)
                    {
                        FileManager.QueryFileResult.QueryFile file = files.FirstOrDefault();
                        if (file != null)
                        {
                            // The file manager's own URL goes into url2, while url is rebuilt from
                            // the entry's id by generateUrl.
                            a.extension = file.Extenstion;
                            a.name = file.Name;

                            a.url2 = file.Url;
                            a.url = generateUrl(a.id);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appends the id's string form to a fixed base address, e.g. id "abc" gives the base
        /// ending in "id=abc"; a null id gives an empty string.
        /// </summary>
        private String generateUrl(object id)
        {
            if (id != null)
            {
                String url = "http://portal.example/api/Files/Get?id=" +
                            id.ToString();
                return url;
            }
            return "";
        }


    }
}
