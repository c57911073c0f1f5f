/*
 * Carries a file to insert or update by name, extension and bytes, with an optional url and ticket
 * id; unlike InsertFileCmd it has no guid.
 */
using System;

namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.FileManager
{
    public class UpsertFileCmd
    {
         /// <summary>
         /// Url and TicketId default to null.
         /// </summary>
         public UpsertFileCmd(string name, String extension, Byte[] buffer, String url = null, long? ticketId = null)
        {
            Name = name;
            Extension = extension;
            Buffer = buffer;
            Url = url;
            TicketId = ticketId;

        }
         
        public String Name { get; set; }
        public String Extension { get; set; }
        public Byte[] Buffer { get; set; }
        public String Url { get; set; }
        public long? TicketId { get; set; }
    }
}
