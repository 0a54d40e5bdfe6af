/*
 * Sends one new topic comment to the feedback service on a background worker, using the name from
 * the stored profile when it has one. The constructor only stores arguments. OnDoWork1 does all
 * the network work, and any failure there, including an "error:" reply, reaches the caller as one
 * fixed message.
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
	public class AddTopicCommentCustomBackgroundWorker : OpenXmlDocumentCustomBackgroundWorker
	{
		string mTopicId;
        string mSubject;
		string mComment;
        string mUserName;
        string mParentCommentID;

        public AddTopicCommentCustomBackgroundWorker(ExecContext exe, IUrl url, 
            string topicId, string subject, string comment, string userName, string parentCommentID) :
			base(exe, url)
		{
			mTopicId = topicId;
            mSubject = subject;
			mComment = comment;
            mUserName = userName;
            mParentCommentID = parentCommentID;
		}

        protected override void OnDoWork1(DoWorkEventArgs e)
        {
            try
            {
                ServiceClient sendingProxy = new ServiceClient(Url.ToString());
                UserProfile userProfile = new UserProfile();
                userProfile.LoadFromRegistry();

                // The name given to the constructor is used only when the stored profile has no
                // Guid. A profile with a Guid sends its own user name instead.
                string userName = mUserName;
                if (userProfile.Guid != null)
                {
                    userName = userProfile.UserName;
                }

                // TryAddComment answers "error:" rather than throwing.
                if (sendingProxy.TryAddComment(mTopicId, userProfile.Guid, userName, mSubject, mComment, mParentCommentID).StartsWith("error:"))
                    throw new Exception();
            }
            catch (Exception)
            {
                throw new Exception("The Feedback key is invalid or has expired.");
            }
        }
	}
}
