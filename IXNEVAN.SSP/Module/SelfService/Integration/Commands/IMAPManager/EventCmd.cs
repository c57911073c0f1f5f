/*
 * Immutable message pairing an event name with a string payload; both can be set only through the
 * constructor.
 */
namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.IMAPManager
{
    public class EventCmd
    {
        public string EventName { get; private set; }
        public string Payload { get; private set; }
        public EventCmd(string eventName, string payload)
        {
            EventName = eventName;
            Payload = payload;
        }
    }
}
