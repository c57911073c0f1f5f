/*
 * Adds a blocking Ask for actors. It sends a message, waits on the calling thread for the reply,
 * and casts the reply to the requested type. A timeout is logged, reported through the service
 * desk helper, and returned to the caller as null.
 */
using Akka.Actor;
using Akka.Configuration.Hocon;
using Akka.Routing;
using IXNEVAN.SSP.Common.Configuration;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Module.SelfService.Helpers;

namespace AkkaHelper
{
    public static class StaticAkkaHelper
    {
        /// <summary>
        /// Returns null both on timeout and when the reply is not a T, so callers cannot tell these
        /// two cases apart.
        /// </summary>
        public static T AskSync<T>(this IActorRef actor, object cmd) where T : class
        {
            var task = actor.Ask(
                                 cmd
                                 );

            // Task.Wait takes milliseconds, so 250000 is about 250 seconds, or just over four
            // minutes.
            var timeout = 250000;
            // If the Ask task faults, Wait throws an AggregateException instead of returning
            // false.
            var completed = task.Wait(timeout);

            if (completed)
            {
                T res = task.Result as T;
                return res;
            }
            else
            {
                var s = "StaticAkkaHelper timeout " + actor.Path;
                Logger.Warn(s);

                // The same message is both logged and sent on, so every timeout is reported twice.
                ServiceDeskHelper.InformIXNEVAN(s);
            }
            return null;
        }

    }
}
