/*
 * Handles an InsertQueueCmd by parsing the connection string held in str and opening the Azure
 * Storage queue named in the command. It creates that queue if it is absent, adds the command's
 * message, and replies OK to the sender. If any step throws, it logs the exception and replies
 * Error. Every step runs again for each message.
 */
using Akka.Actor;
using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Module.SelfService.Helpers;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.QueueManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.TaskManager;
using IXNEVAN.SSP.Module.SelfService.Integration.Commands.TicketManager;
using IXNEVAN.SSP.Module.SelfService.Model;
using IXNEVAN.SSP.Module.SelfService.Model.Domain;
using IXNEVAN.SSP.Module.SelfService.Model.Enums;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Queue;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.QueueManager
{
    public class QueueManagerActor : ReceiveActor
    {
        public const string CONST_NAME = "QueueManagerActor";
        /// <summary>
        /// Parsed again on every insert rather than once at start-up.
        /// </summary>
        string str = "DefaultEndpointsProtocol=https;AccountName=<storage-account-name>;AccountKey=<storage-account-key>;EndpointSuffix=core.windows.net";
        string actorKey = "queueManager";

        public QueueManagerActor()
        {
            Receive<InsertQueueCmd>(cmd => HandleInsertCmd(cmd));
        }

        private void HandleInsertCmd(InsertQueueCmd cmd)
        {
            try
            {
                // Retrieve storage account from connection string.
                CloudStorageAccount storageAccount = CloudStorageAccount.Parse(str);

                // Create the queue client.
                CloudQueueClient queueClient = storageAccount.CreateCloudQueueClient();

                // Retrieve a reference to a queue.
                CloudQueue queue = queueClient.GetQueueReference(cmd.QueueName);

                // This lets the first insert into a new queue name succeed, at the cost of one
                // extra storage request per message.
                queue.CreateIfNotExists();

                CloudQueueMessage message = new CloudQueueMessage(cmd.Message);

                queue.AddMessage(message);

                // The reply goes to the asking actor, which can then tell success from failure
                // without waiting on a timeout.
                Sender.Tell(new InsertCmdResult(InsertCmdResult.StatusEnum.OK), Self);
            }
            catch (Exception e)
            {
                Logger.Error(Self.Path.Name + ": Unhandled exception in QueueManager HandleInsertCmd", e);
                // Parse, naming and network failures all collapse into the same Error status, and
                // the exception details stay only in the log.
                Sender.Tell(new InsertCmdResult(InsertCmdResult.StatusEnum.Error), Self);
            }
        }

        protected override void PreStart()
        {

        }

    }
}
