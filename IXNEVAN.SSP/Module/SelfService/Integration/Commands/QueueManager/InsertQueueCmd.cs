/*
 * Asks to place one message string on the queue named by QueueName; both values are stored
 * unchecked.
 */
namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.QueueManager
{
    public class InsertQueueCmd
    {
        public InsertQueueCmd(string queueName,string message)
        {
            QueueName = queueName;
            Message = message;
        }

        public string QueueName { get; set; }
        public string Message { get; set; }
    }
}
