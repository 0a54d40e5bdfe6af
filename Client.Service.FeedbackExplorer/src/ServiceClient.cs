/*
 * Wraps a generated web-service proxy held in one field, pointed at the URL given to the
 * constructor and changeable later through UrlSource. Most methods forward their arguments
 * unchanged. The Try methods catch any exception and return a string prefixed "ok:" or "error:"
 * instead of throwing, while the other methods let service exceptions reach the caller. Methods
 * that get XML back copy the returned node into a new XmlDocument by reparsing its OuterXml, so
 * callers get a standalone document.
 */
namespace Client.Service.FeedbackExplorer
{
	using System;
	using System.Xml;

	using B3.AppKit;
	using B3.CoreKit;
	using B3.XmlKit;

	public class ServiceClient : B3.CoreKit.Controller
	{
		/// <summary>
		/// Created in the constructor; every member calls through this one proxy.
		/// </summary>
		private Client.Service.FeedbackExplorer.Service.FeedbackExplorer.FeedbackExplorer mService;

		/// <summary>
		/// Reads and writes the proxy's URL directly, so a change applies to the next call made
		/// through any method.
		/// </summary>
		public string UrlSource
		{
			get { return mService.Url; }
			set { mService.Url = value; }
		}

		public ServiceClient(string fullServerPath)
		{
			mService = new Client.Service.FeedbackExplorer.Service.FeedbackExplorer.FeedbackExplorer();
			mService.Url = fullServerPath;
		}

		public string TryStartActivateUser(UserProfile profile)
		{
			try	{
				// The current language list is saved as one string with ';' as separator and sent
				// with the profile fields; the profile's Guid is not sent.
				string languages = StringManager.Languages.Save(";");
				// A service reply R becomes "ok:R" and a failure with message M becomes "error:M",
				// so callers tell the two apart by the prefix.
				return "ok:" + mService.StartActivateUser(profile.UserName, profile.Email, profile.FirstName, profile.LastName, profile.Country, profile.PostalCode, profile.Gender, languages);
			}
			catch (Exception ex) {
				// Any exception is turned into text here, including the NullReferenceException
				// from a null profile.
				return "error:" + ex.Message;
			}
		}

		public string TryCheckUserStatus(string guid)
		{
			try	{
				return "ok:" + mService.CheckUserStatus(guid);
			}
			catch (Exception ex) {
				return "error:" + ex.Message;
			}
		}

		public void LogTopic(string tid, byte eventType)
		{
			// Unlike the Try methods, failures here are not caught and reach the caller.
			mService.LogTopic(tid, eventType);
		}

		public void LogSearch(string pid, string userGuid, byte searchType, int resultCount, string language, string query)
		{
			mService.LogSearch(pid, userGuid, searchType, resultCount, language, query);
		}

		public string TryAddComment(string tid, string userGuid, string username, string subject, string comment, string parentCommentID)
		{
			try {
				return "ok:" + mService.AddComment(tid, userGuid, username, subject, comment, parentCommentID);
			}
			catch (Exception ex) {
				return "error:" + ex.Message;
			}
		}

		public void SetCommentStatus(string liveHelpKey, string[] commentIDs, Comment.CommentStatus status)
		{
			// The enum goes over the wire as its number, so Hidden is sent as 2.
			mService.SetCommentStatus(liveHelpKey, commentIDs, (byte)status);
		}

		public XmlDocument GetRegisteredUsers(string liveHelpKey)
		{
			XmlDocument doc = new XmlDocument();
			// Reparsing OuterXml gives a document detached from the proxy's node; a null reply
			// makes this line throw NullReferenceException.
			doc.InnerXml = mService.GetRegisteredUsers(liveHelpKey).OuterXml;
			return doc;
		}

		public bool CheckValidUser(string pid, string userGuid)
		{
			return mService.CheckValidUser(pid, userGuid);
		}

		public XmlDocument GetTopics(string liveHelpKey)
		{
			XmlDocument doc = new XmlDocument();
			doc.InnerXml = mService.GetTopics(liveHelpKey).OuterXml;
			return doc;
		}

		public XmlDocument GetSearchQueries(string liveHelpKey, DateTime oldest)
		{
			XmlDocument doc = new XmlDocument();
			doc.InnerXml = mService.GetSearchQueries(liveHelpKey, oldest).OuterXml;
			return doc;
		}
		
		/// <summary>
		/// This overload calls a different service operation that also takes the number of results
		/// wanted.
		/// </summary>
		public XmlDocument GetSearchQueries(string liveHelpKey, DateTime oldest, int numResults)
		{
			XmlDocument doc = new XmlDocument();
			doc.InnerXml = mService.GetSearchQueriesWithSpecifiedResults(liveHelpKey, oldest, numResults).OuterXml;
			return doc;
		}

		public XmlDocument GetAverageRating(string tid)
		{
			XmlDocument doc = new XmlDocument();
			doc.InnerXml = mService.GetAverageRating(tid).OuterXml;
			return doc;
		}

		public void SubmitRating(string tid, int rating, string comment)
		{
			mService.SubmitRating(tid, rating, comment);
		}

		public XmlDocument GetTopicRatings(string tid)
		{
			XmlDocument doc = new XmlDocument();
			doc.InnerXml = mService.GetTopicRatings(tid).OuterXml;
			return doc;
		}

		public XmlDocument GetAllTopicComments(string liveHelpKey, string topicPath)
		{
			XmlDocument doc = new XmlDocument();
			doc.InnerXml = mService.GetAllTopicComments(liveHelpKey, topicPath).OuterXml;
			return doc;
		}

		public XmlDocument GetTopicComments(string tid, string userGuid, string userName)
		{
			XmlDocument doc = new XmlDocument();
			doc.InnerXml = mService.GetTopicComments(tid, userGuid, userName).OuterXml;
			return doc;
		}

		public XmlDocument GetPendingComments(string liveHelpKey)
		{
			XmlDocument doc = new XmlDocument();
			doc.InnerXml = mService.GetPendingComments(liveHelpKey).OuterXml;
			return doc;
		}

		public XmlDocument GetRecentComments(string pid, string userGuid,string userName, DateTime oldestComment)
		{
			XmlDocument doc = new XmlDocument();
			doc.InnerXml = mService.GetRecentComments(pid, userGuid, userName, oldestComment).OuterXml;
			return doc;
		}

		public XmlDocument GetTarget(string liveHelpKey)
		{
			XmlDocument doc = new XmlDocument();
			doc.InnerXml = mService.GetTarget(liveHelpKey).OuterXml;
			return doc;
		}

		public bool GetAnonymousEnabled(string pid)
		{
			return mService.GetAnonymousEnabled(pid);
		}

		public void ConfigureTarget(string liveHelpKey, XmlDocument doc)
		{
			mService.ConfigureTarget(liveHelpKey, doc);
		}

		public XmlDocument GetSynonymsFile(string pid, DateTime updatedSince)		
		{
			// Stays null when the service returns no node, so this getter returns null where the
			// other XML getters would throw.
			XmlDocument doc = null;
						
			XmlNode nodeSynonyms = mService.GetSynonymsFile(pid, updatedSince);
			if (nodeSynonyms != null) {
				doc = new XmlDocument();
				doc.InnerXml = nodeSynonyms.OuterXml;
			}
			return doc;
		}

		public void SetSynonymsFile(string liveHelpKey, XmlDocument doc)
		{
			mService.SetSynonymsFile(liveHelpKey, doc);
		}

		public void ClearData(string liveHelpKey)
		{
			mService.ClearData(liveHelpKey);
		}

		public bool PerformTest(string secretKey)
		{
			return mService.PerformTest(secretKey);
		}

		public void SendTestEmail(string feedbackServerKey, string server, string userName, string password, string emailAddress)
		{
			// The mail server credentials are passed straight to the service, with nothing checked
			// here.
			mService.SendTestEmail(feedbackServerKey, server, userName, password, emailAddress);
		}

		public void Ping()
		{
			// Returns nothing, so only an exception signals that the service could not be reached.
			mService.Ping();
		}
	}
}
