/*
 * Exposes HTTP endpoints for a job exchange. GetJobs returns a list of IndesignJob objects with
 * their IndesignDetails, JobDone accepts an IndesignPost and answers "ok", and GetTest2 returns
 * the dbhome application setting. The private helpers load, update and upsert entities through the
 * EntityManager actor. Loading and upserting wait for a reply via AskSync, while updating uses a
 * one-way Tell.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Model.Models;
using OfficeOpenXml;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.TabularDataManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.EntityManager;
using IXNEVAN.SSP.Module.SelfService.Model.Domain;
using System.Web;


namespace IXNEVAN.SSP.Module.SelfService.Web.Controllers
{
    public class IndesignPost
    {
        public string id { get; set; }
        //Base64-encoded PDF data
        public byte[] data { get; set; }
    }

    public class IndesignJob
    {
        public string templateFileName { get; set; }
        public string guid { get; set; }
        public DateTime jobDateTime { get; set; }
        public IndesignDetails properties { get; set; }
        public bool thisStupidJsonWasNamedByRick { get; set; }
    }

    public class IndesignDetails
    {
        public string name { get; set; }
        public string phone { get; set; }
        public string email { get; set; }
        public string streetAddress { get; set; }
        public string zipCode { get; set; }
        public string city { get; set; }
    }

    public class IndesignController : System.Web.Http.ApiController
    {
      
        /// <summary>
        /// Returns the loaded entity only when the actor reports OK. Every other status gives null,
        /// so callers must check for null.
        /// </summary>
        private IXNEVAN.SSP.Module.SelfService.Model.Domain.Entity GetEntityById(string entityName, SharePointHeadersModel sharePointHeadersModel, object id)
        {
            var ler = AkkaHelper.StaticAkkaHelper.AskSync<LoadEntityResult>(
                ActorSystemRefs.EntityManager,
                new LoadEntityCmd(
                    entityName,
                    id)
            );
            
            if (ler.Status == LoadEntityResult.StatusEnum.OK)
                return ler.Entity;                        

            return null;
        }


        /// <summary>
        /// Sends UpdateEntityCmd with Tell and NoSender, so the method returns at once without
        /// waiting for or receiving any result, and a failed update is never reported to the
        /// caller.
        /// </summary>
        private void UpdateEntity(string entityName, string id, Model.Domain.Entity entity, string[] userArray = null)
        {
            
                ActorSystemRefs.EntityManager.Tell(new UpdateEntityCmd(
                    entityName,
                    id,
                    entity
                    ), Akka.Actor.ActorRefs.NoSender);

               
                   
            
        }

        /// <summary>
        /// Waits for the EntityManager's reply to an UpsertEntityCmd. On OK, the id it returns is
        /// written back into the passed entity, so the caller sees the new Id on the same object.
        /// On any other status, entity.Id keeps its previous value.
        /// </summary>
        private void InsertEntity(string entityName, Model.Domain.Entity entity)
        {
            var result = AkkaHelper.StaticAkkaHelper.AskSync<InsertEntityResult>(
                ActorSystemRefs.EntityManager,
                new UpsertEntityCmd(
                    entityName,
                    entity)
            );

            if (result.Status == InsertEntityResult.StatusEnum.OK)
            {
                entity.Id = result.Id;
            }

          }

        [System.Web.Http.HttpGet]
        public HttpResponseMessage GetTest2()
        {
            // ConfigurationManager.AppSettings returns null for a missing key, in which case the
            // response body is null.
            string home = System.Configuration.ConfigurationManager.AppSettings["dbhome"];
            return Request.CreateResponse(HttpStatusCode.OK, home);

        }
        

        [System.Web.Http.HttpPost]
        public HttpResponseMessage JobDone([System.Web.Http.FromBody] IndesignPost post)
        {
            // The posted body is accepted, and the reply is "ok" with status 200 whatever id or
            // data it carries.
            return Request.CreateResponse(HttpStatusCode.OK, "ok");
        }
        [System.Web.Http.HttpGet]
        public HttpResponseMessage GetJobs()
        {
            // The list holds a single job with fixed detail values. guid is generated anew on
            // every call and jobDateTime is the server's local time at the request, so each call
            // returns a job with a different identity.
            var list = new List<IndesignJob>();
            IndesignJob j = new IndesignJob();
            IndesignDetails d = new IndesignDetails();
            j.thisStupidJsonWasNamedByRick = true;
            d.name = "Anna Example";
            d.phone = "0700-00 00 00";
            d.email = "anna.example@mail.example"; 
            d.streetAddress = "Example Street 1";
            d.zipCode = "000 00";
            d.city = "Exampletown";
            j.properties = d;
            j.templateFileName = "Intranet Express-04.indd";
            j.jobDateTime = System.DateTime.Now;       
            j.guid = Guid.NewGuid().ToString();      
            list.Add(j);
            return Request.CreateResponse(HttpStatusCode.OK, list);


        }
       
       
    }
}
