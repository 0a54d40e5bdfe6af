/*
 * Runs feedback calls for topic comments, ratings, search logging and topic logging on background
 * workers, each creating a ServiceClient when its work runs. Most classes derive from
 * OpenXmlDocumentCustomBackgroundWorker, which supplies Url and holds replies in Document.
 * SubmitRatingCustomBackgroundWorker derives from CustomBackgroundWorker instead and stores its
 * own address. The comment readers load the UserProfile from the registry during the work, so the
 * service receives the stored Guid and user name. Each failure is rethrown as an exception
 * carrying one fixed message.
 */
using System;
using System.ComponentModel;
using System.Web.Services;

using B3;
using B3.CoreKit;
using B3.XmlKit;
using B3.AppKit;

namespace Client.Service.FeedbackExplorer
{
    public class GetTopicCommentsCustomBackgroundWorker : OpenXmlDocumentCustomBackgroundWorker
    {
        private string mTopicId;

        public GetTopicCommentsCustomBackgroundWorker(ExecContext exe, IUrl url,
            string topicId)
            :
            base(exe, url)
        {
            mTopicId = topicId;
        }

        protected override void OnDoWork1(DoWorkEventArgs e)
        {
            try
            {
                ServiceClient sendingProxy = new ServiceClient(Url.ToString());
                // A new profile is loaded from the registry on every run, so a change to the
                // stored user between runs is picked up.
                UserProfile userProfile = new UserProfile();
                userProfile.LoadFromRegistry();
                Document = sendingProxy.GetTopicComments(mTopicId, userProfile.Guid, userProfile.UserName);
            }
            catch (Exception)
            {
                throw new Exception("The Feedback key is invalid or has expired.");
            }
        }
    }

    /// <summary>
    /// Fetches a topic's rating summary. The reply is kept in Document, and two attributes of its
    /// root element are copied into Rating and RatingCount.
    /// </summary>
    public class GetRatingCustomBackgroundWorker : OpenXmlDocumentCustomBackgroundWorker
    {
        private string mTopicID;
        private double mRating;
        private int mRatingCount;

        /// <summary>
        /// Rating and RatingCount stay at their defaults of 0 until the work finishes without
        /// error.
        /// </summary>
        public double Rating
        {
            get { return mRating; }
        }
        public int RatingCount
        {
            get { return mRatingCount; }
        }

        public GetRatingCustomBackgroundWorker(ExecContext exe, IUrl url,
            string topicID)
            :
            base(exe, url)
        {
            mTopicID = topicID;
        }

        protected override void OnDoWork(DoWorkEventArgs e)
        {
            try
            {
                ServiceClient sendingProxy = new ServiceClient(Url.ToString());
                Document = sendingProxy.GetAverageRating(mTopicID);
                // -1 is passed as the fallback for each attribute. For example, a root carrying
                // RatingCount="3" but no AverageRating is read with -1 as the fallback for Rating.
                mRating = XmlNodeWrapper.GetAttributeDouble(Document.DocumentElement, "AverageRating", -1);
                mRatingCount = XmlNodeWrapper.GetAttributeInt(Document.DocumentElement, "RatingCount", -1);
            }
            catch (Exception)
            {
                throw new Exception("The Feedback key is invalid or has expired.");
            }
        }
    }

    /// <summary>
    /// Records one search with its project id, user Guid, type code, result count, language and
    /// query. Nothing is read back.
    /// </summary>
    public class LogSearchCustomBackgroundWorker : OpenXmlDocumentCustomBackgroundWorker
    {
        private string mPid;
        private string mUserGuid;
        private byte mSearchType;
        private int mResultCount;
        private string mLanguage;
        private string mQuery;

        public LogSearchCustomBackgroundWorker(ExecContext exe, IUrl url,
            string pid, string userGuid, byte searchType, int resultCount, string language, string query)
            :
            base(exe, url)
        {
            mPid = pid;
            mUserGuid = userGuid;
            mSearchType = searchType;
            mResultCount = resultCount;
            mLanguage = language;
            mQuery = query;
        }

        protected override void OnDoWork1(DoWorkEventArgs e)
        {
            try
            {
                ServiceClient sendingProxy = new ServiceClient(Url.ToString());
                sendingProxy.LogSearch(mPid, mUserGuid, mSearchType, mResultCount, mLanguage, mQuery);
            }
            catch (Exception)
            {
                throw new Exception("The Feedback key is invalid or has expired.");
            }
        }
    }

    /// <summary>
    /// Records one event code against a topic. The worker keeps no result.
    /// </summary>
    public class LogTopicCustomBackgroundWorker : OpenXmlDocumentCustomBackgroundWorker
    {
        private string mTopicId;
        private byte mEventType;

        public LogTopicCustomBackgroundWorker(ExecContext exe, IUrl url,
            string topicId, byte eventType)
            :
            base(exe, url)
        {
            mTopicId = topicId;
            mEventType = eventType;

            // Set so the base class keeps the worker running after its owner is disposed.
            // SubmitRatingCustomBackgroundWorker sets the same flag.
            ContinueRunOnOwnerDispose = true;
        }

        protected override void OnDoWork(DoWorkEventArgs e)
        {
            try
            {
                ServiceClient sendingProxy = new ServiceClient(Url.ToString());
                sendingProxy.LogTopic(mTopicId, mEventType);
            }
            catch (Exception)
            {
                throw new Exception("The Feedback key is invalid or has expired.");
            }
        }
    }

    /// <summary>
    /// Fetches recent comments for a project, sending the stored user's Guid and name.
    /// </summary>
    public class GetRecentCommentsCustomBackgroundWorker : OpenXmlDocumentCustomBackgroundWorker
    {
        private string mProjectId;

        public GetRecentCommentsCustomBackgroundWorker(ExecContext exe, IUrl url,
            string projectID)
            :
            base(exe, url)
        {
            mProjectId = projectID;
        }

        protected override void OnDoWork1(DoWorkEventArgs e)
        {
            try
            {
                ServiceClient sendingProxy = new ServiceClient(Url.ToString());
                UserProfile userProfile = new UserProfile();
                userProfile.LoadFromRegistry();

                // The cutoff is local time 20 hours before the work starts. For example, work that
                // runs at 14:00 asks for comments since 18:00 the previous day.
                Document = sendingProxy.GetRecentComments(mProjectId, userProfile.Guid, userProfile.UserName, DateTime.Now.AddHours(-20));
            }
            catch (Exception)
            {
                throw new Exception("The Feedback key is invalid or has expired.");
            }
        }
    }

    /// <summary>
    /// Fetches all ratings for one topic into Document.
    /// </summary>
    public class GetTopicRatingsCustomBackgroundWorker : OpenXmlDocumentCustomBackgroundWorker
    {
        private string mTopic;

        public GetTopicRatingsCustomBackgroundWorker(ExecContext exe, IUrl url,
            string topic)
            :
            base(exe, url)
        {
            mTopic = topic;
        }

        protected override void OnDoWork1(DoWorkEventArgs e)
        {
            try
            {
                ServiceClient sendingProxy = new ServiceClient(Url.ToString());
                Document = sendingProxy.GetTopicRatings(mTopic);
            }
            catch (Exception)
            {
                throw new Exception("The Feedback key is invalid or has expired.");
            }
        }
    }

    /// <summary>
    /// Fetches every comment on a topic path under a key. Unlike
    /// GetTopicCommentsCustomBackgroundWorker, it sends no user profile.
    /// </summary>
    public class GetAllTopicCommentsCustomBackgroundWorker : OpenXmlDocumentCustomBackgroundWorker
    {
        private string mLiveHelpKey;
        private string mTopicPath;

        public GetAllTopicCommentsCustomBackgroundWorker(ExecContext exe, IUrl url,
            string liveHelpKey, string topicPath)
            :
            base(exe, url)
        {
            mLiveHelpKey = liveHelpKey;
            mTopicPath = topicPath;
        }

        protected override void OnDoWork1(DoWorkEventArgs e)
        {
            try
            {
                ServiceClient sendingProxy = new ServiceClient(Url.ToString());
                Document = sendingProxy.GetAllTopicComments(mLiveHelpKey, mTopicPath);
            }
            catch (Exception)
            {
                throw new Exception("The Feedback key is invalid or has expired.");
            }
        }
    }

    /// <summary>
    /// Fetches the topic list for a key into Document.
    /// </summary>
    public class GetTopicsCustomBackgroundWorker : OpenXmlDocumentCustomBackgroundWorker
    {
        string mLiveHelpKey;

        public GetTopicsCustomBackgroundWorker(ExecContext exe, IUrl url,
            string liveHelpKey)
            :
            base(exe, url)
        {
            mLiveHelpKey = liveHelpKey;
        }

        protected override void OnDoWork1(DoWorkEventArgs e)
        {
            try
            {
                ServiceClient sendingProxy = new ServiceClient(Url.ToString());
                Document = sendingProxy.GetTopics(mLiveHelpKey);
            }
            catch (Exception)
            {
                throw new Exception("The Feedback key is invalid or has expired.");
            }
        }
    }

	/// <summary>
	/// Sends a rating and a comment for one topic. Its base constructor takes no URL, so the
	/// service address is kept in mUrl and used when the work runs.
	/// </summary>
	public class SubmitRatingCustomBackgroundWorker : CustomBackgroundWorker
    {
        private IUrl mUrl;
		private int mRating;
		private string mTopicID;
		private string mComment;

		public SubmitRatingCustomBackgroundWorker(ExecContext exe, IUrl url, string topicID, int rating,
			string comment) : base(exe)
		{
			mUrl = url;
			mTopicID = topicID;
			mRating = rating;
			mComment = comment;

			// Lets the submission continue after the owner is disposed.
			ContinueRunOnOwnerDispose = true;
		}

		protected override void OnDoWork(DoWorkEventArgs e)
		{
			try
			{
                ServiceClient sendingProxy = new ServiceClient(mUrl.ToString());
				sendingProxy.SubmitRating(mTopicID, mRating, mComment);
			}
			catch (Exception)
			{
                throw new Exception("The Feedback key is invalid or has expired.");
			}
		}
	}
}
