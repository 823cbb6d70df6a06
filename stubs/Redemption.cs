// Stand-in for the Redemption COM library and the Outlook stores it drives, which cannot be had or
// run here. Only the members that PST_Restorer calls. Sign-in is not rebuilt: both logons succeed.
// A store is a plain XML file whose root element is the store's IPM root folder: a <folder name="...">
// holds <folder> and <item class="..."> elements, and an item holds <attachment type="..."> elements,
// an embedded one holding one <item>. Any other attribute or child of an item is carried along when
// it is copied. Every collection is 1-based, as Redemption's are.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Redemption
{
    public enum rdoAttachmentType
    {
        olByValue,
        olEmbeddeditem
    }

    public class RDOSession
    {
        public RDOStores Stores { get; } = new RDOStores();

        public void Logon()
        {
        }

        public void LogonExchangeMailbox(string userName, string serverName)
        {
        }

        public void Logoff()
        {
        }
    }

    public interface IRDOPstStore
    {
        string Name { get; }
        RDOFolder IPMRootFolder { get; }
        void Save();
        void Remove();
    }

    public class RDOStores
    {
        List<IRDOPstStore> stores = new List<IRDOPstStore>();

        public int Count => stores.Count;

        public IRDOPstStore this[int index] => stores[index - 1];

        // Opens the store file at that path, or starts an empty store when there is none.
        public IRDOPstStore AddPSTStore(string path)
        {
            IRDOPstStore store = new RDOPstStore(this, path);
            stores.Add(store);
            return store;
        }

        internal void Remove(IRDOPstStore store)
        {
            stores.Remove(store);
        }
    }

    class RDOPstStore : IRDOPstStore
    {
        RDOStores owner;
        string path;

        public RDOPstStore(RDOStores owner, string path)
        {
            this.owner = owner;
            this.path = path;
            XElement root = File.Exists(path) ? XElement.Load(path) : new XElement("folder", new XAttribute("name", "Top of Personal Folders"));
            IPMRootFolder = new RDOFolder(root);
        }

        public string Name => Path.GetFileName(path);

        public RDOFolder IPMRootFolder { get; }

        public void Save()
        {
            IPMRootFolder.Element.Save(path);
        }

        // Takes the store out of the session; its file stays as it is.
        public void Remove()
        {
            owner.Remove(this);
        }
    }

    public class RDOFolder
    {
        internal XElement Element;

        internal RDOFolder(XElement element)
        {
            Element = element;
        }

        public string Name => (string)Element.Attribute("name");

        public RDOFolders Folders => new RDOFolders(Element);

        public RDOCollection<RDOMail> Items => new RDOCollection<RDOMail>(Element, "item", e => new RDOMail(e));
    }

    public class RDOCollection<T> : IEnumerable<T>
    {
        protected XElement Parent;
        string elementName;
        Func<XElement, T> wrap;

        internal RDOCollection(XElement parent, string elementName, Func<XElement, T> wrap)
        {
            Parent = parent;
            this.elementName = elementName;
            this.wrap = wrap;
        }

        public int Count => Parent.Elements(elementName).Count();

        public T this[int index] => wrap(Parent.Elements(elementName).ElementAt(index - 1));

        public IEnumerator<T> GetEnumerator()
        {
            return Parent.Elements(elementName).Select(wrap).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class RDOFolders : RDOCollection<RDOFolder>
    {
        internal RDOFolders(XElement parent) : base(parent, "folder", e => new RDOFolder(e))
        {
        }

        // Throws when a folder of that name is already there, as a real store does.
        public RDOFolder Add(string name)
        {
            if (this.Any(folder => folder.Name == name))
                throw new InvalidOperationException("A folder named " + name + " already exists.");
            XElement element = new XElement("folder", new XAttribute("name", name));
            Parent.Add(element);
            return new RDOFolder(element);
        }
    }

    public class RDOMail
    {
        XElement Element;

        internal RDOMail(XElement element)
        {
            Element = element;
        }

        // Changes the item in memory only; it is written when its own store is saved.
        public string MessageClass
        {
            get { return (string)Element.Attribute("class"); }
            set { Element.SetAttributeValue("class", value); }
        }

        public RDOCollection<RDOAttachment> Attachments => new RDOCollection<RDOAttachment>(Element, "attachment", e => new RDOAttachment(e));

        public void CopyTo(RDOFolder folder)
        {
            folder.Element.Add(new XElement(Element));
        }
    }

    public class RDOAttachment
    {
        XElement Element;

        internal RDOAttachment(XElement element)
        {
            Element = element;
        }

        public rdoAttachmentType Type => Enum.Parse<rdoAttachmentType>((string)Element.Attribute("type"));

        public RDOMail EmbeddedMsg => new RDOMail(Element.Element("item"));
    }
}
