// Stand-in for the feedback web service that the client's proxy calls: one help project, whose
// project id (pid) is the key and whose topic ids are the topics' paths, with its data in memory.
// It is not the real service.
using System.Globalization;
using System.Net;
using System.Net.Mail;
using System.ServiceModel;
using System.Xml;

namespace FeedbackServer
{
	[ServiceContract(Namespace = "http://tempuri.org/")]
	public class FeedbackService
	{
		const byte Accepted = 0, NeedsReview = 1, Discard = 3;

		class Comment { public string ID, Tid, UserGuid, UserName, Subject, Text, ParentID; public byte Status; public DateTime Date; }
		class Rating { public string Tid, Comment; public int Value; public DateTime Date; }
		class Search { public string Pid, UserGuid, Language, Query; public byte SearchType; public int ResultCount; public DateTime Date; }

		readonly object mLock = new object();
		readonly string mSecretKey;
		readonly List<Comment> mComments = new List<Comment>();
		readonly List<Rating> mRatings = new List<Rating>();
		readonly List<KeyValuePair<string, byte>> mTopicEvents = new List<KeyValuePair<string, byte>>();
		readonly List<Search> mSearches = new List<Search>();
		readonly Dictionary<string, XmlElement> mTargets = new Dictionary<string, XmlElement>();
		readonly Dictionary<string, KeyValuePair<XmlElement, DateTime>> mSynonyms = new Dictionary<string, KeyValuePair<XmlElement, DateTime>>();
		readonly Dictionary<string, Dictionary<string, string>> mUsers = new Dictionary<string, Dictionary<string, string>>();

		public FeedbackService(IConfiguration configuration)
		{
			mSecretKey = configuration["SecretKey"];
		}

		/// <summary>A new document whose root is named root, with one child per item.</summary>
		static XmlElement List<T>(string root, string item, IEnumerable<T> items, Func<T, IEnumerable<KeyValuePair<string, object>>> attributes)
		{
			XmlDocument doc = new XmlDocument();
			doc.AppendChild(doc.CreateElement(root));
			foreach (T t in items)
			{
				XmlElement e = doc.CreateElement(item);
				foreach (KeyValuePair<string, object> a in attributes(t))
					if (a.Value != null)
						e.SetAttribute(a.Key, Convert.ToString(a.Value is DateTime d ? d.ToString("o") : a.Value, CultureInfo.InvariantCulture));
				doc.DocumentElement.AppendChild(e);
			}
			return doc.DocumentElement;
		}

		static KeyValuePair<string, object> A(string name, object value) => new KeyValuePair<string, object>(name, value);

		static XmlElement Copy(XmlNode node)
		{
			XmlDocument doc = new XmlDocument();
			XmlNode element = node is XmlDocument d ? d.DocumentElement : node;
			doc.AppendChild(doc.ImportNode(element, true));
			return doc.DocumentElement;
		}

		XmlElement Comments(IEnumerable<Comment> comments)
		{
			return List("Comments", "Comment", comments.ToList(), c => new[] { A("CommentID", c.ID), A("TopicID", c.Tid), A("UserGuid", c.UserGuid),
				A("UserName", c.UserName), A("Subject", c.Subject), A("Comment", c.Text), A("ParentCommentID", c.ParentID), A("Status", c.Status), A("Date", c.Date) });
		}

		/// <summary>Accepted comments, and the asker's own: by Guid, or by name when no Guid is given.</summary>
		static bool Visible(Comment c, string userGuid, string userName)
		{
			return c.Status == Accepted || (string.IsNullOrEmpty(userGuid) ? userName != null && c.UserName == userName : c.UserGuid == userGuid);
		}

		[OperationContract]
		public string AddComment(string tid, string userGuid, string username, string subject, string comment, string parentCommentID)
		{
			lock (mLock)
			{
				Comment c = new Comment { ID = Guid.NewGuid().ToString(), Tid = tid, UserGuid = userGuid, UserName = username, Subject = subject,
					Text = comment, ParentID = parentCommentID, Status = NeedsReview, Date = DateTime.UtcNow };
				mComments.Add(c);
				return c.ID;
			}
		}

		[OperationContract]
		public XmlNode GetTopicComments(string tid, string userGuid, string userName)
		{
			lock (mLock) return Comments(mComments.Where(c => c.Tid == tid && Visible(c, userGuid, userName)));
		}

		[OperationContract]
		public XmlNode GetRecentComments(string tid, string userGuid, string userName, DateTime oldestComment)
		{
			lock (mLock) return Comments(mComments.Where(c => c.Date > oldestComment.ToUniversalTime() && Visible(c, userGuid, userName)));
		}

		[OperationContract]
		public XmlNode GetAllTopicComments(string liveHelpKey, string topicPath)
		{
			lock (mLock) return Comments(mComments.Where(c => c.Tid == topicPath));
		}

		[OperationContract]
		public XmlNode GetPendingComments(string liveHelpKey)
		{
			lock (mLock) return Comments(mComments.Where(c => c.Status == NeedsReview));
		}

		/// <summary>Sets status on each listed comment; Discard removes them.</summary>
		[OperationContract]
		public void SetCommentStatus(string liveHelpKey, string[] commentIDs, byte status)
		{
			lock (mLock)
			{
				foreach (Comment c in mComments.Where(c => commentIDs.Contains(c.ID)))
					c.Status = status;
				mComments.RemoveAll(c => c.Status == Discard);
			}
		}

		[OperationContract]
		public void SubmitRating(string tid, int rating, string comment)
		{
			lock (mLock) mRatings.Add(new Rating { Tid = tid, Value = rating, Comment = comment, Date = DateTime.UtcNow });
		}

		/// <summary>AverageRating is left out while the topic has no rating.</summary>
		[OperationContract]
		public XmlNode GetAverageRating(string tid)
		{
			lock (mLock)
			{
				List<Rating> ratings = mRatings.Where(r => r.Tid == tid).ToList();
				XmlDocument doc = new XmlDocument();
				XmlElement root = (XmlElement)doc.AppendChild(doc.CreateElement("Rating"));
				root.SetAttribute("RatingCount", ratings.Count.ToString(CultureInfo.InvariantCulture));
				if (ratings.Count > 0)
					root.SetAttribute("AverageRating", ratings.Average(r => r.Value).ToString(CultureInfo.InvariantCulture));
				return root;
			}
		}

		[OperationContract]
		public XmlNode GetTopicRatings(string tid)
		{
			lock (mLock) return List("Ratings", "Rating", mRatings.Where(r => r.Tid == tid).ToList(), r => new[] { A("Rating", r.Value), A("Comment", r.Comment), A("Date", r.Date) });
		}

		[OperationContract]
		public void LogTopic(string tid, byte eventType)
		{
			lock (mLock) mTopicEvents.Add(new KeyValuePair<string, byte>(tid, eventType));
		}

		/// <summary>Each topic seen, with the count of its logged events.</summary>
		[OperationContract]
		public XmlNode GetTopics(string liveHelpKey)
		{
			lock (mLock) return List("Topics", "Topic", mTopicEvents.GroupBy(e => e.Key).ToList(), g => new[] { A("TopicID", g.Key), A("Count", g.Count()) });
		}

		[OperationContract]
		public void LogSearch(string pid, string userGuid, byte searchType, int resultCount, string language, string query)
		{
			lock (mLock) mSearches.Add(new Search { Pid = pid, UserGuid = userGuid, SearchType = searchType, ResultCount = resultCount, Language = language, Query = query, Date = DateTime.UtcNow });
		}

		[OperationContract]
		public XmlNode GetSearchQueries(string liveHelpKey, DateTime oldest)
		{
			return GetSearchQueriesWithSpecifiedResults(liveHelpKey, oldest, int.MaxValue);
		}

		/// <summary>The key's searches since oldest, newest first, at most numResults.</summary>
		[OperationContract]
		public XmlNode GetSearchQueriesWithSpecifiedResults(string liveHelpKey, DateTime oldest, int numResults)
		{
			lock (mLock)
			{
				List<Search> searches = mSearches.Where(s => s.Pid == liveHelpKey && s.Date >= oldest.ToUniversalTime()).Reverse().Take(numResults).ToList();
				return List("SearchQueries", "Query", searches, s => new[] { A("Query", s.Query), A("ResultCount", s.ResultCount), A("SearchType", s.SearchType),
					A("Language", s.Language), A("UserGuid", s.UserGuid), A("Date", s.Date) });
			}
		}

		[OperationContract]
		public void ConfigureTarget(string liveHelpKey, XmlNode doc)
		{
			lock (mLock) mTargets[liveHelpKey] = Copy(doc);
		}

		/// <summary>The stored settings document, or no node when none is stored.</summary>
		[OperationContract]
		public XmlNode GetTarget(string liveHelpKey)
		{
			lock (mLock) return mTargets.TryGetValue(liveHelpKey, out XmlElement target) ? target : null;
		}

		[OperationContract]
		public bool GetAnonymousEnabled(string pid)
		{
			lock (mLock) return mTargets.TryGetValue(pid, out XmlElement target) && bool.TryParse(target.GetAttribute("AnonymousCommentsEnabled"), out bool enabled) && enabled;
		}

		[OperationContract]
		public void SetSynonymsFile(string liveHelpKey, XmlNode doc)
		{
			lock (mLock) mSynonyms[liveHelpKey] = new KeyValuePair<XmlElement, DateTime>(Copy(doc), DateTime.UtcNow);
		}

		/// <summary>The synonyms, only when they changed after updatedSince.</summary>
		[OperationContract]
		public XmlNode GetSynonymsFile(string pid, DateTime updatedSince)
		{
			lock (mLock) return mSynonyms.TryGetValue(pid, out var synonyms) && synonyms.Value > updatedSince.ToUniversalTime() ? synonyms.Key : null;
		}

		/// <summary>Drops the comments, ratings and logs.</summary>
		[OperationContract]
		public void ClearData(string liveHelpKey)
		{
			lock (mLock)
			{
				mComments.Clear();
				mRatings.Clear();
				mTopicEvents.Clear();
				mSearches.Clear();
			}
		}

		/// <summary>Registers the user and returns its new Guid.</summary>
		[OperationContract]
		public string StartActivateUser(string userName, string email, string firstName, string lastName, string country, string postalCode, string gender, string languages)
		{
			string guid = Guid.NewGuid().ToString();
			lock (mLock) mUsers[guid] = new Dictionary<string, string> { { "Guid", guid }, { "UserName", userName }, { "Email", email }, { "FirstName", firstName },
				{ "LastName", lastName }, { "Country", country }, { "PostalCode", postalCode }, { "Gender", gender }, { "Languages", languages } };
			return guid;
		}

		[OperationContract]
		public string CheckUserStatus(string guid)
		{
			lock (mLock) return guid != null && mUsers.ContainsKey(guid) ? "Registered" : "Unknown";
		}

		[OperationContract]
		public bool CheckValidUser(string pid, string userGuid)
		{
			lock (mLock) return userGuid != null && mUsers.ContainsKey(userGuid);
		}

		[OperationContract]
		public XmlNode GetRegisteredUsers(string liveHelpKey)
		{
			lock (mLock) return List("Users", "User", mUsers.Values.ToList(), u => u.Select(p => A(p.Key, p.Value)));
		}

		[OperationContract]
		public void Ping()
		{
		}

		/// <summary>True only for the SecretKey setting that the stand-in was started with.</summary>
		[OperationContract]
		public bool PerformTest(string secretKey)
		{
			return mSecretKey != null && secretKey == mSecretKey;
		}

		/// <summary>Sends a short mail to emailAddress through the SMTP server named as host[:port].</summary>
		[OperationContract]
		public void SendTestEmail(string feedbackServerKey, string server, string userName, string password, string emailAddress)
		{
			string[] hostPort = server.Split(':');
			using SmtpClient smtp = new SmtpClient(hostPort[0], hostPort.Length > 1 ? int.Parse(hostPort[1]) : 25);
			if (!string.IsNullOrEmpty(userName))
				smtp.Credentials = new NetworkCredential(userName, password);
			smtp.Send(emailAddress, emailAddress, "Feedback server test", "Test email from the feedback server for key " + feedbackServerKey + ".");
		}
	}
}
