namespace Client.Service.FeedbackExplorer.Tests
{
	using System.Collections.Generic;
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
			UserProfile profile = new UserProfile();
			profile.Guid = "guid-reader";
			profile.UserName = "reader";
			profile.WriteToRegistry();

			Assert.Null(FeedbackServerFixture.Run(new AddTopicCommentCustomBackgroundWorker(mServer.Context, mServer.Url,
				"Topics/Pending.htm", "Pending", "Needs a review", "ignored", null)));

			GetPendingCommentsCustomBackgroundWorker pending = new GetPendingCommentsCustomBackgroundWorker(mServer.Context, mServer.Url, "KEY1");
			Assert.Null(FeedbackServerFixture.Run(pending));
			XmlElement comment = (XmlElement)pending.Document.SelectSingleNode("//Comment[@TopicID='Topics/Pending.htm']");
			Assert.Equal("reader", comment.GetAttribute("UserName"));

			Assert.Null(FeedbackServerFixture.Run(new SetCommentStatusCustomBackgroundWorker(mServer.Context, mServer.Url, "KEY1",
				new List<string> { comment.GetAttribute("CommentID") }, Comment.CommentStatus.Accepted)));

			pending = new GetPendingCommentsCustomBackgroundWorker(mServer.Context, mServer.Url, "KEY1");
			Assert.Null(FeedbackServerFixture.Run(pending));
			Assert.Null(pending.Document.SelectSingleNode("//Comment[@TopicID='Topics/Pending.htm']"));
		}
	}
}
