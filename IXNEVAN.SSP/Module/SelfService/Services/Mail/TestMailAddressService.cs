/*
 * Answers name lookups by returning the given name as its only result. The constructor parses a
 * fixed text block into a list local to the constructor.
 */
using IXNEVAN.SSP.Common.Logging;
using IXNEVAN.SSP.Module.SelfService.Integration.Model;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace IXNEVAN.SSP.Module.SelfService.Services.Mail
{
    public class TestMailAddressService : IMailAddressService
    {
        private const string CONST_MAIL_DATA1 =
            "\r\nAnna Berg\r\nErik Lund\r\nVäxel\r\nUnionen Brisaviks Belysning\r\nOlof Sten\r\nUnionen Retail\r\nMetall\r\nKarl Holm\r\nNils Ek\r\nLars Dahl\r\nMaria Ström\r\nSara Vik\r\nEmma Sjö\r\nIngrid Falk\r\nPer Ås\r\nKarin Bäck\r\nITsupport\r\nLars Dahl\r\nNils Ek\r\nKarl Holm\r\nUnionen Retail\r\nOlof Sten\r\nUnionen Brisaviks Belysning\r\nVäxel\r\nPer Ås\r\nIngrid Falk\r\nEmma Sjö\r\nSara Vik\r\nLena Ros\r\nKarin Bäck\r\n";

        public TestMailAddressService()
        {
            var mailReceivers = new List<MailReceiver>();
            // Removing every '\n' and splitting on '\r' turns each CRLF-separated line into a row,
            // with empty rows at both ends because the text starts and ends with CRLF.
            string[] rows = CONST_MAIL_DATA1.Replace("\n", "").Split('\r');
            foreach (string row in rows)
            {
                string[] cols = row.Split('\t');
                // Only a row with six or more tab-separated columns produces a MailReceiver.
                if (cols.Length > 5)
                {
                    var mailReceiver = new MailReceiver();
                    mailReceivers.Add(mailReceiver);
                }
            }
        }

        public List<string> FindByName(string name)
        {
            var names = new List<string>();
            // Null or empty input gives an empty list; any other name comes back as a one-element
            // list holding exactly that name.
            if (string.IsNullOrEmpty(name)) return names;
            names.Add(name);
            return names;
        }
    }
}
