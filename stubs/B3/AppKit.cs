// Stand-in for the maker's framework B3 (namespace B3.AppKit): only the members that the project
// calls, each doing its work over plain .NET. It is not the maker's code.
namespace B3.AppKit
{
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Xml;

	using B3.CoreKit;
	using B3.XmlKit;

	public class DialogItem
	{
		public object Value;
		public string Name;
	}

	public class DialogItemList : List<DialogItem>
	{
		public void Add(object value, string name)
		{
			Add(new DialogItem { Value = value, Name = name });
		}
	}

	/// <summary>
	/// A BackgroundWorker for a context; a throw in the work reaches RunWorkerCompleted as Error.
	/// </summary>
	public class CustomBackgroundWorker : BackgroundWorker
	{
		private bool mContinueRunOnOwnerDispose;

		public CustomBackgroundWorker(ExecContext exe)
		{
		}

		/// <summary>Whether the work goes on when the owner that started it is disposed.</summary>
		public bool ContinueRunOnOwnerDispose
		{
			get { return mContinueRunOnOwnerDispose; }
			set { mContinueRunOnOwnerDispose = value; }
		}
	}

	/// <summary>
	/// A worker whose work, unless a subclass replaces it, opens the XML document at Url.
	/// </summary>
	public class OpenXmlDocumentCustomBackgroundWorker : CustomBackgroundWorker
	{
		private IUrl mUrl;
		private XmlDocument mDocument;

		public OpenXmlDocumentCustomBackgroundWorker(ExecContext exe, IUrl url) : base(exe)
		{
			mUrl = url;
		}

		public IUrl Url
		{
			get { return mUrl; }
		}

		public XmlDocument Document
		{
			get { return mDocument; }
			set { mDocument = value; }
		}

		protected override void OnDoWork(DoWorkEventArgs e)
		{
			OnDoWork1(e);
		}

		protected virtual void OnDoWork1(DoWorkEventArgs e)
		{
			XmlDocument doc = new XmlDocument();
			XmlDocumentWrapper.Load(doc, mUrl);
			Document = doc;
		}
	}
}
