/*
 * Reads, saves and deletes MailLog rows through an IRepository<MailLog> that each method resolves
 * afresh from the Autofac container, so the service keeps no state of its own between calls.
 * Lookups by id throw EntityNotFoundException<MailLog> when nothing matches, rather than returning
 * null. Saving goes through a lock on the instance, so concurrent saves on the same instance run
 * one at a time, while reads and deletes take no lock.
 */
namespace IXNEVAN.SSP.Module.SelfService.Services.Mail
{
    using Autofac;
    using IXNEVAN.SSP.Common.Exceptions;
    using IXNEVAN.SSP.Model.Models;
    using IXNEVAN.SSP.Data.Interfaces;
    using IXNEVAN.SSP.Module.SelfService.Model.Domain;
    using IXNEVAN.SSP.Common.Logging;
    using System;
    using System.Linq;
    using IXNEVAN.SSP.Common.Helpers;
    using Integration.Commands.LogManager;
    using System.Collections.Generic;

    public class MailLogService : IOldMailLogService
    {
        
        #region Constructors
        
        /// <summary>
        /// Constructs an instance of the MailLogService.
        /// </summary>
        public MailLogService()
        {
            
        }
        
        #endregion
        
        #region Service

        /// <summary>
        /// Deletes a mailLog by its id.
        /// </summary>
        /// <param name="mailLogId">Identification of mailLog.</param>
        /// <param name="getSpRequestInfo">Request information from SharePoint.</param>
        public virtual void DeleteMailLog(long mailLogId, SharePointHeadersModel getSpRequestInfo)
        {
            IRepository<MailLog> repository =
                AutofacHelper.Container.Resolve<IRepository<MailLog>>();

            MailLog mailLog = repository.GetById(mailLogId);

            // An unknown id throws here, before Delete is reached, so deleting an id that has no
            // row never quietly succeeds.
            if (mailLog == null)
                throw new EntityNotFoundException<MailLog>(mailLogId);

            repository.Delete(mailLog);
        }

        /// <summary>
        /// Checks that a mailLog exists for the event.
        /// </summary>
        /// <param name="mailLogId">Identification of mailLog.</param>
        /// <param name="mailLogEvent">Event name.</param>
        public virtual void SendMailLogEvent(long mailLogId, string mailLogEvent)
        {
            IRepository<MailLog> repository =
                AutofacHelper.Container.Resolve<IRepository<MailLog>>();

            MailLog domainMailLog = repository.GetById(mailLogId);

            // An unknown id throws EntityNotFoundException; a known one lets the method return
            // normally.
            if (domainMailLog == null)
                throw new EntityNotFoundException<MailLog>(mailLogId);
        }

        /// <summary>
        /// Creates or updates a log item.
        /// </summary>
        /// <param name="mailLog">Mail log.</param>
        public virtual MailLog SaveMailLog(MailLog mailLog)
        {
            // Locking on this serializes saves only among callers that share this instance;
            // another instance has its own lock, so saves through two instances can still
            // interleave.
            lock (this)
            {//Wait on this line if another thread has entered ths lock block, thus mutual exclusion of threads.
                return _SaveMailLog(mailLog);
            }//At this point, "this" object can be accessed by other threads since leaving the lock block, thus mutex release.
        }

        private MailLog _SaveMailLog(MailLog mailLog)
        {
            try
            {
                IRepository<MailLog> repository =
                      AutofacHelper.Container.Resolve<IRepository<MailLog>>();
                
                // A null Id and an Id that matches no row both fall through to the insert below,
                // and only an existing row is updated. Example: an Id of 42 with no row 42 inserts
                // a new entity instead of failing.
                if (mailLog.Id != null)
                {
                    MailLog domainMailLog = repository.GetById((long) mailLog.Id);

                    if (domainMailLog != null)
                    {
                        // Fields are copied onto the fetched entity rather than handing the
                        // caller's object to Update, so the repository updates the instance it
                        // loaded and that instance keeps its own Id.
                        domainMailLog.TickeId = mailLog.TickeId;
                        domainMailLog.From = mailLog.From;
                        domainMailLog.To = mailLog.To;
                        domainMailLog.Cc = mailLog.Cc;
                        domainMailLog.RowCreatedBy = mailLog.RowCreatedBy;
                        domainMailLog.RowCreatedDtUtc = mailLog.RowCreatedDtUtc;
                        domainMailLog.RowUpdatedBy = mailLog.RowUpdatedBy;
                        domainMailLog.RowUpdatedDtUtc = mailLog.RowUpdatedDtUtc;
                        domainMailLog.Subject = mailLog.Subject;
                        domainMailLog.HtmlBody = mailLog.HtmlBody;
                        domainMailLog.TextBody = mailLog.TextBody;
                        domainMailLog.Status = mailLog.Status;

                        repository.Update(domainMailLog);
                        // Returns the fetched entity, not the argument, so callers should use the
                        // return value.
                        return domainMailLog;
                    }
                }

                // The new entity is built without the incoming Id, so whatever Id the caller set
                // is not carried onto the inserted object.
                var nys = new MailLog
                {
                    TickeId = mailLog.TickeId,
                    From = mailLog.From,
                    To = mailLog.To,
                    Cc = mailLog.Cc,
                    RowCreatedBy = mailLog.RowCreatedBy,
                    RowCreatedDtUtc = mailLog.RowCreatedDtUtc,
                    RowUpdatedBy = mailLog.RowUpdatedBy,
                    RowUpdatedDtUtc = mailLog.RowUpdatedDtUtc,
                    Subject = mailLog.Subject,
                    HtmlBody = mailLog.HtmlBody,
                    TextBody = mailLog.TextBody,
                    Status = mailLog.Status
                };
                repository.Insert(nys);
                return nys;

            }
            catch (Exception e)
            {
                // Every failure, including a null argument failing at mailLog.Id, is logged as
                // fatal with its full text and then rethrown with a bare throw, which keeps the
                // original stack trace for the caller.
                Logger.Fatal(e.ToString(), e);
                throw;
            }
         }

        /// <summary>
        /// Gets a mailLog.
        /// </summary>
        /// <param name="id">Identification of mailLog.</param>
        /// <returns></returns>
        public virtual MailLog GetMailLog(long id)
        {
            IRepository<MailLog> repository =
                AutofacHelper.Container.Resolve<IRepository<MailLog>>();

            // Unlike the other lookups, this one reads through TableNoTracking with FirstOrDefault
            // instead of GetById.
            MailLog domainMailLog = repository.TableNoTracking.FirstOrDefault(x => x.Id == id);

            if (domainMailLog == null)
                throw new EntityNotFoundException<MailLog>(id);

            return domainMailLog;
        }

        public virtual List<IXNEVAN.SSP.Module.SelfService.Integration.Commands.LogManager.LogItem> GetByTicketId(IXNEVAN.SSP.Model.Models.SharePointHeadersModel sharePointHeadersModel, long ticketId)
        {
            return null;
        }

        public virtual List<MailLog> GetByTicketId2(SharePointHeadersModel sharePointHeadersModel, long ticketId)
        {
            IRepository<MailLog> repository = AutofacHelper.Container.Resolve<IRepository<MailLog>>();
            // A ticket with no mail logs gives an empty list, not null and not an exception.
            return repository.TableNoTracking.Where(x => x.TickeId.Equals(ticketId)).ToList();
        }

        #endregion
    }
}
