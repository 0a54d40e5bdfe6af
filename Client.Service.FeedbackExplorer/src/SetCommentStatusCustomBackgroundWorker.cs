/*
 * Changes the status of several comments in one service call on a background worker. The ID list
 * is held by reference and copied to an array only when the work runs, so edits made to the list
 * before then are included. Any failure becomes an exception with the fixed feedback-key message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.Services;

using B3;
using B3.CoreKit;
using B3.XmlKit;
using B3.AppKit;

namespace Client.Service.FeedbackExplorer
{
    public class SetCommentStatusCustomBackgroundWorker : OpenXmlDocumentCustomBackgroundWorker
    {
        string mLiveHelpKey;
        List<string> mCommentIDs;
        Comment.CommentStatus mStatus;

        public SetCommentStatusCustomBackgroundWorker(ExecContext exe, IUrl url,
            string liveHelpKey, List<string> commentIDs, Comment.CommentStatus status)
            :
            base(exe, url)
        {
            mLiveHelpKey = liveHelpKey;
            mCommentIDs = commentIDs;
            mStatus = status;
        }

        protected override void OnDoWork1(DoWorkEventArgs e)
        {
            try
            {
                ServiceClient sendingProxy = new ServiceClient(Url.ToString());
                sendingProxy.SetCommentStatus(mLiveHelpKey, mCommentIDs.ToArray() , mStatus);
            }
            catch (Exception)
            {
                throw new Exception("The Feedback key is invalid or has expired.");
            }
        }
    }
}
