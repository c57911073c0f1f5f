// Stand-in for the Exchange Web Services client (Microsoft.Exchange.WebServices, not served; no Exchange server here):
// the members ExchangeMailManagerActor calls. A mailbox's inbox is the folder of .eml files named by the appSetting
// "ExchangeInboxFolder" (MimeKit reads them); a message deleted to Deleted Items moves to its "deleted" subfolder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using MimeKit;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum ExchangeVersion
    {
        Exchange2007_SP1,
        Exchange2010,
        Exchange2010_SP1,
        Exchange2010_SP2,
        Exchange2013
    }

    [Flags]
    public enum TraceFlags : long
    {
        None = 0
    }

    public enum WellKnownFolderName
    {
        Inbox,
        DeletedItems
    }

    public enum DeleteMode
    {
        HardDelete,
        SoftDelete,
        MoveToDeletedItems
    }

    public enum BasePropertySet
    {
        IdOnly,
        FirstClassProperties
    }

    public enum MapiPropertyType
    {
        Binary,
        String
    }

    public abstract class ExchangeCredentials
    {
    }

    public class WebCredentials : ExchangeCredentials
    {
        public WebCredentials(string username, string password, string domain)
        {
            Credentials = new NetworkCredential(username, password, domain);
        }

        public NetworkCredential Credentials { get; }
    }

    public class ExchangeService
    {
        public ExchangeService(ExchangeVersion requestedServerVersion)
        {
            RequestedServerVersion = requestedServerVersion;
        }

        public ExchangeVersion RequestedServerVersion { get; }

        public TraceFlags TraceFlags { get; set; }

        public bool TraceEnabled { get; set; }

        public Uri Url { get; set; }

        public bool UseDefaultCredentials { get; set; }

        public ExchangeCredentials Credentials { get; set; }

        /// <summary>The oldest messages of the folder first, at most the view's page size.</summary>
        public FindItemsResults<Item> FindItems(FolderId parentFolderId, ItemView view)
        {
            var folder = ConfigurationManager.AppSettings["ExchangeInboxFolder"];
            var files = Directory.Exists(folder) ? new DirectoryInfo(folder).GetFiles("*.eml").OrderBy(x => x.LastWriteTimeUtc).Take(view.PageSize) : Enumerable.Empty<FileInfo>();
            return new FindItemsResults<Item>(files.Select(x => (Item)new EmailMessage(this, new ItemId(x.FullName))).ToList());
        }
    }

    public class Mailbox
    {
        public Mailbox(string smtpAddress)
        {
            Address = smtpAddress;
        }

        public string Address { get; }
    }

    public class FolderId
    {
        public FolderId(WellKnownFolderName folderName, Mailbox mailbox)
        {
            FolderName = folderName;
            Mailbox = mailbox;
        }

        public WellKnownFolderName FolderName { get; }

        public Mailbox Mailbox { get; }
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
            Tag = tag;
            MapiType = mapiType;
        }

        public int Tag { get; }

        public MapiPropertyType MapiType { get; }
    }

    public class PropertySet
    {
        public PropertySet(BasePropertySet basePropertySet, IEnumerable<PropertyDefinitionBase> additionalProperties)
        {
            BasePropertySet = basePropertySet;
            AdditionalProperties = additionalProperties.ToList();
        }

        public BasePropertySet BasePropertySet { get; }

        public List<PropertyDefinitionBase> AdditionalProperties { get; }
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
        protected Item(ExchangeService service, ItemId id)
        {
            Service = service;
            Id = id;
        }

        public ExchangeService Service { get; }

        public ItemId Id { get; }

        /// <summary>Removes the message from its folder (to the "deleted" subfolder unless hard deleted).</summary>
        public void Delete(DeleteMode deleteMode)
        {
            if (deleteMode == DeleteMode.HardDelete)
            {
                File.Delete(Id.UniqueId);
                return;
            }
            var deleted = Path.Combine(Path.GetDirectoryName(Id.UniqueId), "deleted");
            Directory.CreateDirectory(deleted);
            var target = Path.Combine(deleted, Path.GetFileName(Id.UniqueId));
            File.Delete(target);
            File.Move(Id.UniqueId, target);
        }
    }

    public class EmailMessage : Item
    {
        internal EmailMessage(ExchangeService service, ItemId id) : base(service, id)
        {
        }

        public string Subject { get; private set; }

        public MessageBody Body { get; private set; }

        public static EmailMessage Bind(ExchangeService service, ItemId id)
        {
            var message = MimeMessage.Load(id.UniqueId);
            return new EmailMessage(service, id) { Subject = message.Subject, Body = new MessageBody(message.HtmlBody ?? message.TextBody) };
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
