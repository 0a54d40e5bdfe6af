/*
 * Runs a command-line round trip against the feedback service, with a fixed key and the server
 * from the first argument. It posts a comment, lists the pending comments, accepts those on the
 * topic, then prints the topic's comments as XML. Each worker must finish without error before the
 * next starts; the first error is printed and Main returns 1.
 */
namespace Client.Service.FeedbackExplorer.Example
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Threading;
	using System.Xml;

	using B3.CoreKit;

	/// <summary>
	/// Posts a comment on a topic, accepts it, and prints the topic's comments.
	/// Arguments: [server (localhost:3027)] [topic] [comment].
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			FeedbackExplorerFile file = new FeedbackExplorerFile();
			file.LiveHelpKey = "EXAMPLE";
			file.LiveHelpServer = args.Length > 0 ? args[0] : "localhost:3027";
			string topic = args.Length > 1 ? args[1] : "Topics/Welcome.htm";
			string comment = args.Length > 2 ? args[2] : "Clear and short.";
			ExecContext exe = new ExecContext();
			IUrl url = file.CreateServiceUrl();

			if (!Run(new AddTopicCommentCustomBackgroundWorker(exe, url, topic, "Example", comment, Environment.UserName, null)))
				return 1;

			GetPendingCommentsCustomBackgroundWorker pending = new GetPendingCommentsCustomBackgroundWorker(exe, url, file.LiveHelpKey);
			if (!Run(pending))
				return 1;
			List<string> ids = new List<string>();
			// Keeps the ids of every pending comment on this topic, so comments that earlier runs
			// left pending on the same topic are accepted too.
			foreach (XmlElement element in pending.Document.SelectNodes("/Comments/Comment"))
				if (element.GetAttribute("TopicID") == topic)
					ids.Add(element.GetAttribute("CommentID"));
			if (!Run(new SetCommentStatusCustomBackgroundWorker(exe, url, file.LiveHelpKey, ids, Comment.CommentStatus.Accepted)))
				return 1;

			GetTopicCommentsCustomBackgroundWorker comments = new GetTopicCommentsCustomBackgroundWorker(exe, url, topic);
			if (!Run(comments))
				return 1;
			Console.WriteLine(comments.Document.OuterXml);
			return 0;
		}

		/// <summary>Runs the worker to its end; prints its error, if any.</summary>
		private static bool Run(BackgroundWorker worker)
		{
			Exception error = null;
			using (ManualResetEvent done = new ManualResetEvent(false))
			{
				// The handler is attached before the work starts so completion cannot be missed.
				// In a console program with no synchronization context, BackgroundWorker raises it
				// on a pool thread, so the wait below does not block it.
				worker.RunWorkerCompleted += (sender, e) => { error = e.Error; done.Set(); };
				worker.RunWorkerAsync();
				done.WaitOne();
			}
			if (error != null)
				Console.WriteLine(error.Message);
			return error == null;
		}
	}
}
