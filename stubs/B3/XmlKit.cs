// Stand-in for the maker's framework B3 (namespace B3.XmlKit): only the members that the project
// calls, each doing its work over System.Xml. It is not the maker's code.
namespace B3.XmlKit
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Xml;

	using B3.CoreKit;

	public static class XmlNodeWrapper
	{
		public static string GetAttributeString(XmlNode node, string name, string def)
		{
			XmlAttribute att = node.Attributes[name];
			return att == null ? def : att.Value;
		}

		public static int GetAttributeInt(XmlNode node, string name, int def)
		{
			string value = GetAttributeString(node, name, null);
			return value == null ? def : int.Parse(value, CultureInfo.InvariantCulture);
		}

		public static double GetAttributeDouble(XmlNode node, string name, double def)
		{
			string value = GetAttributeString(node, name, null);
			return value == null ? def : double.Parse(value, CultureInfo.InvariantCulture);
		}

		/// <summary>The attribute of the node or of its nearest ancestor that has it.</summary>
		public static string GetInheritedAttributeString(XmlNode node, string name, string def)
		{
			for (XmlNode n = node; n is XmlElement; n = n.ParentNode)
			{
				string value = GetAttributeString(n, name, null);
				if (value != null)
					return value;
			}
			return def;
		}

		/// <summary>A null value removes the attribute; a bool is written "true" or "false".</summary>
		public static void SetAttribute(XmlNode node, string name, object value)
		{
			XmlElement element = (XmlElement)node;
			if (value == null)
				element.RemoveAttribute(name);
			else
				element.SetAttribute(name, value is bool ? ((bool)value ? "true" : "false") : Value.GetStringValue(value, null));
		}

		/// <summary>The child elements named by the path, created where missing.</summary>
		public static XmlNode CreateSimplePath(XmlNode node, PropertyPath path)
		{
			for (int i = 0; i < path.Count; i++)
			{
				XmlNode child = node[path.TryGetAt(i)];
				if (child == null)
					child = node.AppendChild(node.OwnerDocument.CreateElement(path.TryGetAt(i)));
				node = child;
			}
			return node;
		}

		/// <summary>The child elements named by the path, or null where one is missing.</summary>
		public static XmlNode LookupSimplePath(XmlNode node, PropertyPath path)
		{
			for (int i = 0; i < path.Count && node != null; i++)
				node = node[path.TryGetAt(i)];
			return node;
		}

		/// <summary>Puts the nodes parsed from xml in the place of node and returns them.</summary>
		public static XmlNode[] ReplaceWith(XmlNode node, string xml)
		{
			XmlDocumentFragment fragment = node.OwnerDocument.CreateDocumentFragment();
			fragment.InnerXml = xml;
			List<XmlNode> nodes = new List<XmlNode>();
			foreach (XmlNode n in fragment.ChildNodes)
				nodes.Add(n);

			XmlNode parent = node.ParentNode;
			XmlNode next = node.NextSibling;
			parent.RemoveChild(node);
			foreach (XmlNode n in nodes)
				parent.InsertBefore(n, next);
			return nodes.ToArray();
		}

		/// <summary>Gives node the attributes of fromNode in place of its own.</summary>
		public static void ReplaceAttributes(XmlNode node, XmlNode fromNode)
		{
			node.Attributes.RemoveAll();
			foreach (XmlAttribute att in fromNode.Attributes)
				node.Attributes.Append((XmlAttribute)node.OwnerDocument.ImportNode(att, true));
		}
	}

	public static class XmlDocumentWrapper
	{
		/// <summary>Loads the file or URL that url names.</summary>
		public static void Load(XmlDocument doc, IUrl url)
		{
			doc.Load(url.ToString());
		}

		public static MemoryStream SaveToMemory(XmlDocument doc)
		{
			MemoryStream stream = new MemoryStream();
			doc.Save(stream);
			stream.Position = 0;
			return stream;
		}
	}
}
