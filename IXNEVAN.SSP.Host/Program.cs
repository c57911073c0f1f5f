using System.Threading;
using IXNEVAN.SSP.Common;
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Web;
using Owin;

namespace IXNEVAN.SSP.Host
{
    public static class Program
    {
        public static void Main()
        {
            var appBuilder = new AppBuilder();

            new Startup().Configuration(appBuilder);

            using (new HttpListenerServer(appBuilder.Build(), Settings.Url))
            {
                Logger.Info("Listening on " + Settings.Url);

                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
