namespace Client.Service.FeedbackExplorer.Tests
{
	using System.IO;

	using B3.CoreKit;
	using Xunit;

	public class SettingsFileTests
	{
		[Fact]
		public void SettingsSavedToDiskLoadBack()
		{
			string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "site." + FeedbackExplorerFile.Extension);
			FeedbackExplorerFile file = new FeedbackExplorerFile();
			file.LiveHelpKey = "KEY1";
			file.LiveHelpServer = " localhost:3027 ";
			file.LiveWebSite = "http://example.test/help";
			file.RatingEnabled = true;
			file.Reviewers = "ann;bob";
			file.Administrators = "carl";
			file.SourceUrl = new Url(path);
			file.Save();

			FeedbackExplorerFile loaded = new FeedbackExplorerFile();
			loaded.Load(new Url(path));
			Assert.Equal("KEY1", loaded.LiveHelpKey);
			Assert.Equal("localhost:3027", loaded.LiveHelpServer);
			Assert.Equal("http://example.test/help", loaded.LiveWebSite);
			Assert.True(loaded.RatingEnabled);
			Assert.False(loaded.AnonymousCommentsEnabled);
			Assert.Equal("ann;bob", loaded.Reviewers);
			Assert.Equal("carl", loaded.Administrators);
		}
	}
}
