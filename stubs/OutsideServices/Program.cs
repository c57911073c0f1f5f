// Starts the stand-ins for the outside servers, for a run of the program on this machine:
//   mono OutsideServices.exe [designer url, default http://127.0.0.1:8081/] [pages folder, default pages]
//                            [SMTP port, default 2525] [mail folder, default mail]
using System;
using System.Threading;

namespace OutsideServices
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var url = args.Length > 0 ? args[0] : "http://127.0.0.1:8081/";
            var port = args.Length > 2 ? int.Parse(args[2]) : 2525;
            using (new WorkflowDesignerServer(url, args.Length > 1 ? args[1] : "pages"))
            using (new MailPickupServer(port, args.Length > 3 ? args[3] : "mail"))
            {
                Console.WriteLine("Workflow designer stand-in on " + url + ", SMTP stand-in on port " + port);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
