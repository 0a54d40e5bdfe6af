/*
 * Tests the comment workers against the shared server started by the fixture. A posted comment
 * stays pending until it is accepted, and a post to an unreachable address fails with the key
 * message. The author reads its own unreviewed comments by topic, by recent date and by path, and
 * comment statuses map to display names. Each test first writes a user profile to the registry and
 * filters results by a topic path of its own, because other tests share the server's data.
 */
namespace Client.Service.FeedbackExplorer.Tests
{
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml;

	using Xunit;

	[Collection("server")]
	public class CommentTests
	{
		private FeedbackServerFixture mServer;

		public CommentTests(FeedbackServerFixture server)
		{
			mServer = server;
		}

		[Fact]
		public void PostedCommentIsPendingUntilAccepted()
		{
			new UserProfile { Guid = "guid-reader", UserName = "reader" }.WriteToRegistry();

			Post("Topics/Pending.htm", "Needs a review");

			// The pending list holds comments from all tests, so the XPath picks this test's
			// topic.
			XmlDocument pending = FeedbackServerFixture.Ok(new GetPendingCommentsCustomBackgroundWorker(mServer.Context, mServer.Url, "KEY1")).Document;
			XmlElement comment = (XmlElement)pending.SelectSingleNode("/Comments/Comment[@TopicID='Topics/Pending.htm']");
			Assert.Equal("reader", comment.GetAttribute("UserName"));

			FeedbackServerFixture.Ok(new SetCommentStatusCustomBackgroundWorker(mServer.Context, mServer.Url, "KEY1",
				new List<string> { comment.GetAttribute("CommentID") }, Comment.CommentStatus.Accepted));

			pending = FeedbackServerFixture.Ok(new GetPendingCommentsCustomBackgroundWorker(mServer.Context, mServer.Url, "KEY1")).Document;
			// After acceptance the comment no longer counts as pending, so the same query finds
			// nothing.
			Assert.Null(pending.SelectSingleNode("/Comments/Comment[@TopicID='Topics/Pending.htm']"));

			// A post that the service never gets fails with the worker's message.
			Assert.Equal("The Feedback key is invalid or has expired.", FeedbackServerFixture.Run(new AddTopicCommentCustomBackgroundWorker(mServer.Context,
				FeedbackExplorerFile.CreateFeedbackExplorerRoot("127.0.0.1:1"), "Topics/Pending.htm", "Subject", "Lost", "reader", null)).Message);
		}

		[Fact]
		public void CommentsReadByTopicRecentAndPath()
		{
			new UserProfile { Guid = "guid-writer", UserName = "writer" }.WriteToRegistry();
			Post("Topics/Read.htm", "First");
			Post("Topics/Read.htm", "Second");

			// The asker sees its own comments while they wait for review.
			XmlDocument topic = FeedbackServerFixture.Ok(new GetTopicCommentsCustomBackgroundWorker(mServer.Context, mServer.Url, "Topics/Read.htm")).Document;
			// Both comments are still awaiting review, so they can only appear here as the asker's
			// own.
			Assert.Equal(2, topic.SelectNodes("/Comments/Comment[@UserName='writer']").Count);
			XmlDocument recent = FeedbackServerFixture.Ok(new GetRecentCommentsCustomBackgroundWorker(mServer.Context, mServer.Url, "KEY1")).Document;
			Assert.Equal(2, recent.SelectNodes("/Comments/Comment[@TopicID='Topics/Read.htm']").Count);
			XmlDocument all = FeedbackServerFixture.Ok(new GetAllTopicCommentsCustomBackgroundWorker(mServer.Context, mServer.Url, "KEY1", "Topics/Read.htm")).Document;
			// A sequence comparison, so the test expects the comments in the order they were
			// posted.
			Assert.Equal(new[] { "First", "Second" }, all.SelectNodes("/Comments/Comment/@Comment").Cast<XmlNode>().Select(n => n.Value));
		}

		[Fact]
		public void StatusNamesAndChoices()
		{
			Assert.Equal("Pending Review", Comment.GetStatusName(Comment.CommentStatus.NeedsReview));
			// Discard has no display name, and the dialog choices below leave it out, giving three
			// items.
			Assert.Null(Comment.GetStatusName(Comment.CommentStatus.Discard));
			Assert.Equal(new[] { "Accepted", "Pending Review", "Hidden" }, Comment.GetStatusDialogItems().Select(i => i.Name));
		}

		private void Post(string topic, string text)
		{
			// The user name passed here is "ignored"; PostedCommentIsPendingUntilAccepted expects
			// the name from the registry profile to reach the service instead.
			FeedbackServerFixture.Ok(new AddTopicCommentCustomBackgroundWorker(mServer.Context, mServer.Url, topic, "Subject", text, "ignored", null));
		}
	}
}
