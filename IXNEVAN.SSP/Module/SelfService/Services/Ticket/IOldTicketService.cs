/*
 * Contract for tickets that are mostly reached through the SharePoint headers model. It deletes
 * tickets, sends ticket events, saves a ticket either built from a JSON request with a tenant key
 * or given as an object, fetches one, lists tickets by group for a test mode, and exports one as a
 * string. The domain Ticket is written with its full namespace because Ticket alone here names the
 * enclosing Services.Ticket namespace.
 */
using Akka.Actor;
using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Model.Models;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.IndexManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.TicketManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Model;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Net.Http;
using System.Net.Http.Headers;
using IXNEVAN.SSP.Common.Helpers;
using IXNEVAN.SSP.Model;
using IXNEVAN.SSP.Module.SelfService.Model.Domain;
using IXNEVAN.SSP.Module.SelfService.Model.Enums;
using IXNEVAN.SSP.Model.Requests;
using IXNEVAN.SSP.Module.SelfService.Model.Index;
using IXNEVAN.SSP.Module.SelfService.Services.MsgInOut;
using IXNEVAN.SSP.Module.SelfService.Services.Task;
using IXNEVAN.SSP.Module.SelfService.Services.Workflow;
using IXNEVAN.SSP.Model.Interfaces;
using IXNEVAN.SSP.Module.SelfService.Helpers;
using MongoDB.Bson;
using Newtonsoft.Json.Linq;

namespace IXNEVAN.SSP.Module.SelfService.Services.Ticket
{
    public interface IOldTicketService
    {
        void DeleteTicket(long ticketId, SharePointHeadersModel getSpRequestInfo);
        /// <summary>
        /// taskId defaults to 0, so callers that send an event with no task can leave it out.
        /// </summary>
        void SendTicketEvent(SharePointHeadersModel sharePointHeadersModel, long ticketId, string ticketEvent, string tenantKey, long taskId = 0);
        /// <summary>
        /// This overload starts from a raw JsonRequest and needs a tenant key, while the other
        /// overload takes a Ticket object the caller already holds.
        /// </summary>
        IXNEVAN.SSP.Module.SelfService.Model.Domain.Ticket SaveTicket(JsonRequest jsonRequest,
            SharePointHeadersModel sharePointHeadersModel,
            string tenantKey);
        IXNEVAN.SSP.Module.SelfService.Model.Domain.Ticket SaveTicket(SharePointHeadersModel sharePointHeadersModel,
            IXNEVAN.SSP.Module.SelfService.Model.Domain.Ticket ticket);
        IXNEVAN.SSP.Module.SelfService.Model.Domain.Ticket GetTicket(SharePointHeadersModel sharePointHeadersModel,
            long id);
        /// <summary>
        /// Each of the list methods takes the request's headers model and an int testMode, and
        /// returns a List of domain tickets.
        /// </summary>
        List<IXNEVAN.SSP.Module.SelfService.Model.Domain.Ticket> GetDrafts(SharePointHeadersModel sharePointHeadersModel, int testMode);
        List<IXNEVAN.SSP.Module.SelfService.Model.Domain.Ticket> GetSubmitted(SharePointHeadersModel sharePointHeadersModel, int testMode);
        List<IXNEVAN.SSP.Module.SelfService.Model.Domain.Ticket> GetReview(SharePointHeadersModel sharePointHeadersModel, int testMode);
        List<IXNEVAN.SSP.Module.SelfService.Model.Domain.Ticket> GetWaiting(SharePointHeadersModel sharePointHeadersModel, int testMode);

        List<IXNEVAN.SSP.Module.SelfService.Model.Domain.Ticket> GetApprovals(
            SharePointHeadersModel getSpRequestInfo, int testMode);
        /// <summary>
        /// Returns the export of one ticket as a string.
        /// </summary>
        string GetTicketExport(SharePointHeadersModel sharePointHeadersModel, long ticketId);
    }
}
