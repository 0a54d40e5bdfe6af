/*
 * Each class here wraps one call to the feedback service in its own background worker, which
 * builds a new ServiceClient from the inherited Url when the work runs. Constructors only store
 * the key, project id or filter arguments. OnDoWork1 makes one call and either leaves the reply in
 * the inherited Document, stores it in a field, or keeps nothing. Callers read results from
 * Document or AnonymousEnabled after the work completes. Any exception from the call is replaced
 * by one with the same fixed message, so a bad key and a network failure look alike to the caller.
 */
using System;
using System.ComponentModel;
using System.Xml;

using B3;
using B3.CoreKit;
using B3.XmlKit;
using B3.AppKit;

namespace Client.Service.FeedbackExplorer
{
    /// <summary>
    /// Sends a configuration document for a key. The document is kept in its own field rather than
    /// in the inherited Document, and it is passed on exactly as given.
    /// </summary>
    public class ConfigureTargetFileCustomBackgroundWorker : OpenXmlDocumentCustomBackgroundWorker
    {
        string mLiveHelpKey;
        XmlDocument mDocument;

        public ConfigureTargetFileCustomBackgroundWorker(ExecContext exe, IUrl url,
            string liveHelpKey, XmlDocument doc)
            :
            base(exe, url)
        {
            mLiveHelpKey = liveHelpKey;
            mDocument = doc;
        }

        protected override void OnDoWork1(DoWorkEventArgs e)
        {
            try
            {
                ServiceClient sendingProxy = new ServiceClient(Url.ToString());
                // Nothing from this call is stored, so Document is not assigned by this worker.
                sendingProxy.ConfigureTarget(mLiveHelpKey, mDocument);
            }
            catch (Exception)
            {
                throw new Exception("The Feedback key is invalid or has expired.");
            }
        }
    }

    /// <summary>
    /// Asks the service to clear the stored data for one key. No result is kept.
    /// </summary>
    public class ClearDataCustomBackgroundWorker : OpenXmlDocumentCustomBackgroundWorker
    {
        string mLiveHelpKey;

        public ClearDataCustomBackgroundWorker(ExecContext exe, IUrl url,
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
                sendingProxy.ClearData(mLiveHelpKey);
            }
            catch (Exception)
            {
                throw new Exception("The Feedback key is invalid or has expired.");
            }
        }
    }

    /// <summary>
    /// Asks the service whether anonymous comments are allowed for one project id, and exposes the
    /// answer through AnonymousEnabled.
    /// </summary>
    public class GetAnonymousEnabledCustomBackgroundWorker : OpenXmlDocumentCustomBackgroundWorker
    {
        private string mPid;
        /// <summary>
        /// Reads false until OnDoWork1 has completed without error, because the field starts at the
        /// bool default.
        /// </summary>
        public bool AnonymousEnabled
        {
            get { return mAnonymousEnabled; }
        }
        private bool mAnonymousEnabled;

        public GetAnonymousEnabledCustomBackgroundWorker(ExecContext exe, IUrl url,
            string pid)
            :
            base(exe, url)
        {
            mPid = pid;
        }

        protected override void OnDoWork1(DoWorkEventArgs e)
        {
            try
            {
                ServiceClient sendingProxy = new ServiceClient(Url.ToString());
                mAnonymousEnabled = sendingProxy.GetAnonymousEnabled(mPid);
            }
            catch (Exception)
            {
                throw new Exception("The Feedback key is invalid or has expired.");
            }
        }
    }

    /// <summary>
    /// Uploads a synonyms document for a key. Unlike ConfigureTargetFileCustomBackgroundWorker, it
    /// puts the document in the inherited Document and sends that property.
    /// </summary>
    public class SetTargetSynonymFileCustomBackgroundWorker : OpenXmlDocumentCustomBackgroundWorker
    {
        string mLiveHelpKey;

        public SetTargetSynonymFileCustomBackgroundWorker(ExecContext exe, IUrl url, 
            string liveHelpKey, XmlDocument doc) :
            base(exe, url)
        {
            mLiveHelpKey = liveHelpKey;
            Document = doc;
        }

        protected override void OnDoWork1(DoWorkEventArgs e)
        {
            try
            {
                ServiceClient sendingProxy = new ServiceClient(Url.ToString());
                sendingProxy.SetSynonymsFile(mLiveHelpKey, Document);
            }
            catch (Exception)
            {
                throw new Exception("The Feedback key is invalid or has expired.");
            }           
        }
    }

    /// <summary>
    /// Downloads the synonyms document for a project into Document. The cutoff time is passed to
    /// the service unchanged, along with the project id.
    /// </summary>
    public class GetTargetSynonymFileCustomBackgroundWorker : OpenXmlDocumentCustomBackgroundWorker
    {
        private string mPid;
        private DateTime mUpdatedSince;

        public GetTargetSynonymFileCustomBackgroundWorker(ExecContext exe, IUrl url,
            string pid, DateTime updatedSince)
            :
            base(exe, url)
        {
            mPid = pid;
            mUpdatedSince = updatedSince;
        }

        protected override void OnDoWork1(DoWorkEventArgs e)
        {
            try
            {
                ServiceClient sendingProxy = new ServiceClient(Url.ToString());
                Document = sendingProxy.GetSynonymsFile(mPid, mUpdatedSince);
            }
            catch (Exception)
            {
                throw new Exception("The Feedback key is invalid or has expired.");
            }
        }
    }

    /// <summary>
    /// Fetches the target document for a key. The reply replaces whatever Document referenced
    /// before.
    /// </summary>
    public class GetTargetCustomBackgroundWorker : OpenXmlDocumentCustomBackgroundWorker
    {
        string mLiveHelpKey;

        public GetTargetCustomBackgroundWorker(ExecContext exe, IUrl url,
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
                Document = sendingProxy.GetTarget(mLiveHelpKey);
            }
            catch (Exception)
            {
                throw new Exception("The Feedback key is invalid or has expired.");
            }
        }
    }

    /// <summary>
    /// Fetches the pending comments for a key into Document.
    /// </summary>
    public class GetPendingCommentsCustomBackgroundWorker : OpenXmlDocumentCustomBackgroundWorker
    {
        string mLiveHelpKey;

        public GetPendingCommentsCustomBackgroundWorker(ExecContext exe, IUrl url,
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
                Document = sendingProxy.GetPendingComments(mLiveHelpKey);
            }
            catch (Exception)
            {
                throw new Exception("The Feedback key is invalid or has expired.");
            }
        }
    }

    /// <summary>
    /// Fetches the registered users for a key into Document.
    /// </summary>
    public class GetRegisteredUsersCustomBackgroundWorker : OpenXmlDocumentCustomBackgroundWorker
    {
        string mLiveHelpKey;

        public GetRegisteredUsersCustomBackgroundWorker(ExecContext exe, IUrl url,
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
                Document = sendingProxy.GetRegisteredUsers(mLiveHelpKey);
            }
            catch (Exception)
            {
                throw new Exception("The Feedback key is invalid or has expired.");
            }
        }
    }

    /// <summary>
    /// Fetches search queries for a key into Document. The oldest time and result count are passed
    /// through unchanged, and this class makes no range checks on them.
    /// </summary>
    public class GetSearchQueriesCustomBackgroundWorker : OpenXmlDocumentCustomBackgroundWorker
    {
        string mLiveHelpKey;

        DateTime mOldest;
        int mNumResults;

        public GetSearchQueriesCustomBackgroundWorker(ExecContext exe, IUrl url,
            string liveHelpKey, DateTime oldest, int numResults)
            :
            base(exe, url)
        {
            mLiveHelpKey = liveHelpKey;

            mOldest = oldest;
            mNumResults = numResults;
        }

        protected override void OnDoWork1(DoWorkEventArgs e)
        {
            try
            {
                ServiceClient sendingProxy = new ServiceClient(Url.ToString());
                Document = sendingProxy.GetSearchQueries(mLiveHelpKey, mOldest, mNumResults);
            }
            catch (Exception)
            {
                throw new Exception("The Feedback key is invalid or has expired.");
            }
        }
    }
}
