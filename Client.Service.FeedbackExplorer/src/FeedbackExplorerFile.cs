/*
 * Holds the feedback configuration document. Its root-element attributes carry the key, server,
 * web site, feature switches and reviewer lists, read through the attribute lookups and written
 * straight onto Root. Static members track the file and topic in current use and turn the stored
 * server string into service URLs. Registry helpers record where the file for each key and server
 * pair was saved. CreateServiceUrl passes LiveHelpServer through CreateFeedbackExplorerRoot and
 * CreateHost, so an unset server resolves to the hosted address.
 */
using System;
using System.Xml;

using B3;
using B3.CoreKit;
using B3.XmlKit;
using System.Windows.Forms;


namespace Client.Service.FeedbackExplorer
{
	public class FeedbackExplorerFile : FeedbackExplorerBaseFile
    {
        /// <summary>
        /// Static, so a single value is shared by every instance.
        /// </summary>
        private static FeedbackExplorerFile smCurrentFile;
        public static FeedbackExplorerFile CurrentFile
        {
            get { return smCurrentFile; }
            set { smCurrentFile = value; }
        }

        private static string smCurrentTopic;
        public static string CurrentTopic
        {
            get { return smCurrentTopic; }
            set { smCurrentTopic = value; }
        }

        public string LiveHelpKey
        {
            // Reads go through the attribute property path, so a missing attribute falls back to
            // GetDefaultAttributeValue. Writes go straight to Root.
            get { return LookupAttributeString("LiveHelpKey", null); }
            set { XmlNodeWrapper.SetAttribute(Root, "LiveHelpKey", value); }
        }
        public string LiveHelpServer
        {
            get
            {
                string svr = LookupAttributeString("LiveHelpServer", null);
                // Trimming happens on both read and write. For example, an attribute stored as "
                // host " still reads as "host".
                if (svr != null) svr = svr.Trim();
                return svr;
            }
            set
            {
                if (value != null) value = value.Trim();
                XmlNodeWrapper.SetAttribute(Root, "LiveHelpServer", value);
            }
        }
        public string LiveWebSite
        {
            get { return LookupAttributeString("LiveWebSite", null); }
            set { XmlNodeWrapper.SetAttribute(Root, "LiveWebSite", value); }
        }

        public bool AnonymousCommentsEnabled
        {
            // LookupAttributeBool passes false as the fallback, which is used when the attribute
            // is missing.
            get { return LookupAttributeBool("AnonymousCommentsEnabled"); }
            set { XmlNodeWrapper.SetAttribute(Root, "AnonymousCommentsEnabled", value); }
        }
        public bool FilteredCommentsEnabled
        {
            get { return LookupAttributeBool("FilteredCommentsEnabled"); }
            set { XmlNodeWrapper.SetAttribute(Root, "FilteredCommentsEnabled", value); }
        }
        public bool RatingEnabled
        {
            get { return LookupAttributeBool("RatingEnabled"); }
            set { XmlNodeWrapper.SetAttribute(Root, "RatingEnabled", value); }
        }

        public string Reviewers
        {
            get { return LookupAttributeString("Reviewers", null); }
            set { XmlNodeWrapper.SetAttribute(Root, "Reviewers", value); }
        }

        public string Administrators
        {
            get { return LookupAttributeString("Administrators", null); }
            set { XmlNodeWrapper.SetAttribute(Root, "Administrators", value); }
        }

        public static string Extension
        {
            get { return "fbconf"; }
        }

        public static string MyFeedbackExplorerFolder
        {
            get { return "My Feedback Admin"; }
        }

        public static IUrl MyFeedbackExplorerPath
        {
            get
            {
                // The folder sits under the user's documents path.
                return Url.UserDocumentsPath.AddFolder(MyFeedbackExplorerFolder);
            }
        }
		public FeedbackExplorerFile()
		{
            // A new file starts with an empty root element, and SourceUrl stays null until a
            // document is loaded or it is set.
            XmlDocument doc = new XmlDocument();
            doc.InnerXml = "<FeedbackExplorerFile/>";
            Document = doc;
        }

        public void SaveGlobalPath()
        {
            // Stores SourceUrl in the registry under the current key and server, where
            // GetPathForKey reads it.
            SetPathForKey(LiveHelpKey, LiveHelpServer, SourceUrl);
        }

        public override object GetDefaultAttributeValue(string attribute, object defValue)
        {
            // An unset server falls back to "torbetra", which CreateHost maps to the hosted
            // server.
            if (attribute == "LiveHelpServer")
                return "torbetra";

            return base.GetDefaultAttributeValue(attribute, defValue);

        }

        protected override void Cache()
        {
            base.Cache();
        }

        protected override void Uncache()
        {
            base.Uncache();
        }

        public IUrl GetLiveWebSiteUrl(string topic)
        {
            IUrl root = new Url(LiveWebSite);
            IUrl path = root.AddFolder("Content").AddFile(topic);
            return path;
        }

        public static IUrl CreateFeedbackExplorerRoot(string server)
        {
            return CreateFeedbackExplorerRoot(server, "http");
        }

        public static IUrl CreateFeedbackExplorerRootSecure(string server)
        {
            return CreateFeedbackExplorerRoot(server, "https");
        }
		public static IUrl CreateHostSecure(string server)
		{
			return CreateHost(server, "https");
		}

		/// <summary>
		/// Returns the scheme, host and any non-default port for a server string, with no path.
		/// </summary>
		private static IUrl CreateHost(string server, string protocol)
		{
            string host = null;
            string url = server;
            
            if (!url.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase) &&
                !url.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase))
                url = "http://" + url;
            
            Uri u;
            try
            {
                u = new Uri(url);
                host = u.Host;
            }
            catch (UriFormatException)
            {
                // An unparsable server yields an empty Url instead of throwing.
                return new Url();
            }
			
            // An empty host is treated the same as the default server name.
            if (string.IsNullOrEmpty(host) || string.Equals(host, "torbetra", StringComparison.InvariantCultureIgnoreCase))
                host = "feedbackserver.madcapsoftware.com";
            
            string finalUrl = null;
            // Hosts in the hosted domain use the requested protocol, and any port or scheme in the
            // server string is dropped.
            if (host.Contains("madcapsoftware.com"))
            {
                finalUrl = string.Format("{0}://{1}", protocol, host);
            }
            else
            {
                if (!server.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase) &&
                    !server.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase))
                    server = "http://" + server;

                // The server string is parsed again to read its port and scheme, which the
                // host-only branch above ignores.
                Uri u2 = new Uri(server);

                string scheme = null;
                string port = null;
                if (!u2.IsDefaultPort)
                {
                    port = ":" + u2.Port;
                }

                if (!u2.Scheme.Equals(protocol, StringComparison.InvariantCultureIgnoreCase))
                {
                    scheme = "http";
                }
                else
                {
                    scheme = protocol;
                }

                finalUrl = string.Format("{0}://{1}{2}", scheme, host, port);
            }
            return new Url(finalUrl);
        }

        private static IUrl CreateFeedbackExplorerRoot(string server, string protocol)
        {
            IUrl url = CreateHost(server, protocol);
            if (url.Host.Contains("madcapsoftware.com"))
            {
                url = url.AddFolder("LiveHelp");
            }
            url = url.AddFolder("Service.FeedbackExplorer").AddFile("Service.asmx");
            return url;
        }

		public IUrl CreateServiceUrl()
		{
			return CreateFeedbackExplorerRoot(LiveHelpServer);
        }

		public IUrl CreateServiceUrlSecure()
		{
			return CreateFeedbackExplorerRootSecure(LiveHelpServer);
        }

        public static IUrl GetPathForKey(string key, string server)
        {
            PropertyPath path = new PropertyPath();
            path.Add("CurrentUser");
            path.Add("Software");
            path.Add("TorbeTra Software");
            path.Add("FeedbackExplorer");

            using (Registry reg = new Registry(path))
            {
                using (Registry keysReg = new Registry(reg, "Keys"))
                {
                    // The registry value is named key_server under the Keys subkey. For example,
                    // key abc and server host read abc_host. A missing value returns null.
                    string pathStr = keysReg.GetAttributeString(key + "_" + server);
                    if (pathStr == null)
                        return null;
                    return new Url(pathStr);
                }
            }
        }

        public static void SetPathForKey(string key, string server, IUrl url)
        {
            var path = new PropertyPath();
            path.Add("CurrentUser");
            path.Add("Software");
            path.Add("TorbeTra Software");
            path.Add("FeedbackExplorer");
            using (Registry r = new Registry(path))
                using (Registry keysReg = new Registry(r, "Keys"))
                    keysReg.SetAttribute(key + "_" + server, url.ToString());
        }
	}
}
