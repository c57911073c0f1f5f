/*
 * Reads the "dbhome" app setting once, at construction, into a settable property.
 */
using System.Configuration;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Actors.Util
{
    public class ActorUtil
    {
        public string dbhome { get; set; }
        public ActorUtil()
        {
            dbhome = ConfigurationManager.AppSettings["dbhome"];
        } 
    }
}
