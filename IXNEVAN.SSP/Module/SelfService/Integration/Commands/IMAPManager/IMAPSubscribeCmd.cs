/*
 * Immutable message tying an event name to from, subject and body rules, all fixed by the
 * constructor.
 */
namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.IMAPManager
{
    public class IMAPSubscribeCmd
    {
        public string EventName { get; private set; }
        public string SubjectRule { get; private set; }
        public string BodyRule { get; private set; }
        public string FromRule { get; private set; }

        /// <summary>
        /// Parameters run from, subject, body, unlike the property order; all are strings, so a
        /// swap still compiles.
        /// </summary>
        public IMAPSubscribeCmd(string eventName, string fromRule, string subjectRule, string bodyRule)
        {
            EventName = eventName;
            SubjectRule = subjectRule;
            FromRule = fromRule;
            BodyRule = bodyRule;
        }
    }
}
