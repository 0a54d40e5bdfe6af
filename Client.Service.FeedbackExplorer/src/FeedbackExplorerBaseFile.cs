/*
 * Holds an XML document loaded from a URL and exposes attributes under its root through
 * PropertyPath lookups. Every load ends in LoadDocument, which records the source URL, drops any
 * explicit root, and calls Clear then Cache so subclasses can rebuild derived state. Saving calls
 * Uncache before serializing. A property path starts with an attribute kind, continues with
 * optional child element names, and ends with the attribute name, all resolved against Root.
 */
using System;
using System.IO;
using System.Xml;

using B3;
using B3.CoreKit;
using B3.XmlKit;

namespace Client.Service.FeedbackExplorer
{
	public class FeedbackExplorerBaseFile : Controller, IPropertyHolder
	{
        private XmlDocument mDocument;
        private XmlNode mRoot;
        private IUrl mSourceUrl;

		public IUrl BaseUrl
		{
			get
			{
				if (SourceUrl == null) return null;
				return SourceUrl.ToFolder();
			}
		}

        public XmlDocument Document
        {
            get { return mDocument; }
            internal set { mDocument = value; }
        }

        /// <summary>
        /// An explicit root set here takes precedence until a document is loaded; otherwise the
        /// document element is used, and the result is null with no document.
        /// </summary>
        public XmlNode Root
        {
            set { mRoot = value; }
            get
            {
                if (mRoot != null) return mRoot;
                if (mDocument == null) return null;
                return mDocument.DocumentElement;
            }
        }

        public IUrl SourceUrl
        {
            get { return mSourceUrl; }
            set { mSourceUrl = value; }
        }

        protected virtual void Cache()
        {
        }

		public void Load(IUrl url)
		{
            XmlDocument doc = new XmlDocument();
            XmlDocumentWrapper.Load(doc, url);
			LoadDocument(doc);
		}

		public void LoadDocument(XmlDocument doc)
		{
			// A null document is ignored, leaving the current document, root and source URL
			// unchanged.
			if (doc == null) return;
			
			// The source URL comes from the document's own BaseURI, not from any URL a caller
			// passed to Load.
			mSourceUrl = new Url(doc.BaseURI);
            mDocument = doc;
            // Clearing the explicit root makes Root fall back to the new document element.
            mRoot = null;
            Clear();
            Cache();
		}

		public void LoadXml(string xml)
		{
            XmlDocument doc = new XmlDocument();
            // The default is a shallow copy of the current root element: its attributes but none
            // of its children. Root must therefore be non-null before this is called.
            doc.InnerXml = Root.CloneNode(false).OuterXml;
			// Load default.

			if (xml != null)
			{
                // A non-null string replaces that default document entirely.
                doc.InnerXml = xml;
			}

			LoadDocument(doc);
		}

        public void ReplaceRootContent(string xml)
        {
            Clear();
            // The first node returned by ReplaceWith becomes the explicit root, which takes
            // precedence over the document element until the next load.
            mRoot = XmlNodeWrapper.ReplaceWith(Root, xml)[0];
            Cache();
        }

        public void ReplaceRootContent(IUrl url)
        {
            Clear();

            XmlDocument doc = new XmlDocument();
            XmlDocumentWrapper.Load(doc, url);

            // We replace the content but retain the existing node identity.
            Root.InnerXml = doc.DocumentElement.InnerXml;
            XmlNodeWrapper.ReplaceAttributes(Root, doc.DocumentElement);

            Cache();
        }

        public void Save()
        {
            // Writes back to the URL the document was loaded from. SaveToMemory runs Uncache
            // before serializing.
            using (MemoryStream ms = SaveToMemory(mSourceUrl))
            {
                FileSystem.Shared.WriteToDisk(ms, mSourceUrl);
            }
        }

        public virtual MemoryStream SaveToMemory(IUrl url)
        {
            Uncache();
            return XmlDocumentWrapper.SaveToMemory(mDocument);
        }

        public bool TryLoad(IUrl url)
        {
            // LastException is cleared first, so after a false result it holds only this attempt's
            // exception.
            ExecContext.LastException = null;
            try
            {
                Load(url);
                return true;
            }
            catch (Exception ex)
            {
                ExecContext.LastException = ex;
            }
            return false;
        }

        protected virtual void Clear()
        {
		}

		protected virtual void Uncache()
		{
		}

		protected IUrl ResolveUrl(string src)
		{
			// Relative sources resolve against the folder of SourceUrl. BaseUrl is null when no
			// source URL is set.
			return new Url(BaseUrl, src);
		}

        public virtual object GetDefaultAttributeValue(string attribute, object defValue)
        {
            return defValue;
        }

        public virtual object GetDefaultValue(PropertyPath path, object defValue)
        {
            // Only the three read kinds reach the per-attribute default, with the last path
            // element naming the attribute.
            string pfs = path.TryGetAt(0);
            if (pfs == "attribute" || pfs == "nattribute" || pfs == "iattribute")
            {
                // root/attribute/<name>
                // Att mode.
                string attName = path.Last;
                return GetDefaultAttributeValue(attName, defValue);
            }

            return defValue;
        }

        public virtual bool LookupAttributeBool(string prop)
        {
            return Value.GetBooleanValue(LookupAttributeString(prop, null), false);
        }

        public virtual string LookupAttributeString(string prop, string def)
        {
            PropertyPath path = new PropertyPath("attribute", prop);
            return Value.GetStringValue(TryGetProperty(path, null), def);
        }

        public virtual void SetProperty(PropertyPath path, object value)
        {
            XmlNode node = Root;

            string pfs = path.TryGetAt(0);
            if (pfs == "attribute" || pfs == "iattribute" ||
                pfs == "nattribute" || pfs == "pattribute")
            {
                // root/attribute/<name>
                // Att mode.
                string attName = path.Last;
                // Drops the kind and the attribute name. For example, attribute/Settings/Item/Name
                // gives the child path Settings/Item.
                PropertyPath childPath = path.Subpath(1, path.Count - 2);
                XmlNode n = XmlNodeWrapper.CreateSimplePath(node, childPath);

                // pattribute writes to the parent of the resolved node. For example, with child
                // path Settings it sets the attribute on Root itself.
                if (pfs == "pattribute")
                {
                    XmlNodeWrapper.SetAttribute(n.ParentNode, attName, value);
                    return;
                }

                XmlNodeWrapper.SetAttribute(n, attName, value);
                return;
            }

            // Any other kind throws, including the three read-only kinds not listed here.
            throw new ArgumentException("SetProperty:Unsupported property path type " + path);
        }

        public virtual object TryGetProperty(PropertyPath path, object defValue)
        {
            XmlNode node = Root;

            string pfs = path.TryGetAt(0);
            if (pfs == "attribute" || pfs == "nattribute" || pfs == "iattribute")
            {
                // root/attribute/<name>
                // Att mode.
                string attName = path.Last;
                PropertyPath childPath = path.Subpath(1, path.Count - 2);
                XmlNode n = XmlNodeWrapper.LookupSimplePath(node, childPath);

                // A missing child element returns defValue directly, without consulting
                // GetDefaultValue.
                if (n == null)
                    return defValue;
                if (pfs == "iattribute")
                {
                    // The cast requires defValue to be a string or null.
                    return XmlNodeWrapper.GetInheritedAttributeString(n, attName, (string)defValue);   
                }
                object value = XmlNodeWrapper.GetAttributeString(n, attName, null);
                // Only an absent attribute on an existing element falls back to GetDefaultValue,
                // which subclasses can override for each attribute name.
                if (value == null)
                    return GetDefaultValue(path, defValue);
                return value;
            }

            throw new ArgumentException("TryGetProperty: Unsupported property path type " + path);
        }
	}
}
