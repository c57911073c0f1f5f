// Stand-in for the Exchange Web Services client (Microsoft.Exchange.WebServices, not served; no Exchange server here):
// the members ExchangeMailManagerActor calls. A mailbox's inbox is the folder of .eml files named by the appSetting
// "ExchangeInboxFolder" (MimeKit reads them); a message deleted to Deleted Items moves to its "deleted" subfolder.
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using MimeKit;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum ExchangeVersion
    {
        Exchange2010
    }

    public enum TraceFlags
    {
        None
    }

    public enum WellKnownFolderName
    {
        Inbox
    }

    public enum DeleteMode
    {
        MoveToDeletedItems
    }

    public enum BasePropertySet
    {
        FirstClassProperties
    }

    public enum MapiPropertyType
    {
        Binary
    }

    public abstract class ExchangeCredentials
    {
    }

    public class WebCredentials : ExchangeCredentials
    {
        public WebCredentials(string username, string password, string domain)
        {
        }
    }

    public class ExchangeService
    {
        public ExchangeService(ExchangeVersion requestedServerVersion)
        {
        }

        public TraceFlags TraceFlags { get; set; }

        public bool TraceEnabled { get; set; }

        public System.Uri Url { get; set; }

        public bool UseDefaultCredentials { get; set; }

        public ExchangeCredentials Credentials { get; set; }

        /// <summary>The oldest messages of the inbox folder first, at most the view's page size.</summary>
        public FindItemsResults<Item> FindItems(FolderId parentFolderId, ItemView view)
        {
            var folder = ConfigurationManager.AppSettings["ExchangeInboxFolder"];
            var files = Directory.Exists(folder) ? new DirectoryInfo(folder).GetFiles("*.eml").OrderBy(x => x.LastWriteTimeUtc).Take(view.PageSize) : Enumerable.Empty<FileInfo>();
            return new FindItemsResults<Item>(files.Select(x => (Item)new EmailMessage(new ItemId(x.FullName))).ToList());
        }
    }

    public class Mailbox
    {
        public Mailbox(string smtpAddress)
        {
        }
    }

    public class FolderId
    {
        public FolderId(WellKnownFolderName folderName, Mailbox mailbox)
        {
        }
    }

    public class ItemView
    {
        public ItemView(int pageSize)
        {
            PageSize = pageSize;
        }

        public int PageSize { get; }
    }

    public class ItemId
    {
        public ItemId(string uniqueId)
        {
            UniqueId = uniqueId;
        }

        public string UniqueId { get; }
    }

    public abstract class PropertyDefinitionBase
    {
    }

    public class ExtendedPropertyDefinition : PropertyDefinitionBase
    {
        public ExtendedPropertyDefinition(int tag, MapiPropertyType mapiType)
        {
        }
    }

    /// <summary>The stand-in always reads a whole message, so the properties asked for change nothing.</summary>
    public class PropertySet
    {
        public PropertySet(BasePropertySet basePropertySet, IEnumerable<PropertyDefinitionBase> additionalProperties)
        {
        }
    }

    public class MessageBody
    {
        public MessageBody(string text)
        {
            Text = text;
        }

        public string Text { get; }

        public static implicit operator string(MessageBody messageBody)
        {
            return messageBody?.Text;
        }
    }

    public class Item
    {
        protected Item(ItemId id)
        {
            Id = id;
        }

        public ItemId Id { get; }

        /// <summary>Moves the message out of the inbox, into its "deleted" subfolder.</summary>
        public void Delete(DeleteMode deleteMode)
        {
            var deleted = Path.Combine(Path.GetDirectoryName(Id.UniqueId), "deleted");
            Directory.CreateDirectory(deleted);
            var target = Path.Combine(deleted, Path.GetFileName(Id.UniqueId));
            File.Delete(target);
            File.Move(Id.UniqueId, target);
        }
    }

    public class EmailMessage : Item
    {
        internal EmailMessage(ItemId id) : base(id)
        {
        }

        public string Subject { get; private set; }

        public MessageBody Body { get; private set; }

        public static EmailMessage Bind(ExchangeService service, ItemId id)
        {
            var message = MimeMessage.Load(id.UniqueId);
            return new EmailMessage(id) { Subject = message.Subject, Body = new MessageBody(message.HtmlBody ?? message.TextBody) };
        }

        public static EmailMessage Bind(ExchangeService service, ItemId id, PropertySet propertySet)
        {
            return Bind(service, id);
        }
    }

    public class FindItemsResults<TItem> : IEnumerable<TItem> where TItem : Item
    {
        private readonly List<TItem> _items;

        internal FindItemsResults(List<TItem> items)
        {
            _items = items;
        }

        public IEnumerator<TItem> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
