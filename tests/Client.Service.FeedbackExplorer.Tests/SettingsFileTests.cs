/*
 * Xunit tests for FeedbackExplorerFile, each building a fresh instance and checking it only
 * through assertions. They cover saving and loading a settings file, loading a missing file,
 * reading and writing values by property path in several modes, building service and web-site
 * addresses, and recording a file path under a key and server pair.
 */
namespace Client.Service.FeedbackExplorer.Tests
{
	using System;
	using System.IO;

	using B3.CoreKit;
	using Xunit;

	public class SettingsFileTests
	{
		[Fact]
		public void SettingsSavedToDiskLoadBack()
		{
			// The random folder is never created here, so the test relies on Save writing into a
			// directory that does not yet exist.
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
			// The server was saved with surrounding spaces, so the stored value must come back
			// trimmed.
			Assert.Equal("localhost:3027", loaded.LiveHelpServer);
			Assert.Equal("http://example.test/help", loaded.LiveWebSite);
			Assert.True(loaded.RatingEnabled);
			// AnonymousCommentsEnabled was never set, so it must load as false.
			Assert.False(loaded.AnonymousCommentsEnabled);
			Assert.Equal("ann;bob", loaded.Reviewers);
			Assert.Equal("carl", loaded.Administrators);

			loaded.LoadXml("<FeedbackExplorerFile LiveHelpKey='KEY2'/>");
			Assert.Equal("KEY2", loaded.LiveHelpKey);
			loaded.ReplaceRootContent("<FeedbackExplorerFile LiveHelpKey='KEY3'/>");
			Assert.Equal("KEY3", loaded.LiveHelpKey);
			// ReplaceRootContent must change both the property and the attribute on the underlying
			// XML root.
			Assert.Equal("KEY3", loaded.Document.DocumentElement.GetAttribute("LiveHelpKey"));
			// Reloading from disk brings back KEY1, so neither LoadXml nor ReplaceRootContent
			// wrote to the file.
			loaded.Load(new Url(path));
			Assert.Equal("KEY1", loaded.LiveHelpKey);
		}

		[Fact]
		public void TryLoadOfMissingFileKeepsError()
		{
			FeedbackExplorerFile file = new FeedbackExplorerFile();
			Assert.False(file.TryLoad(new Url(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()))));
			// TryLoad reports failure by returning false, and the cause is read afterwards from
			// ExecContext.LastException.
			Assert.IsType<FileNotFoundException>(ExecContext.LastException);
		}

		[Fact]
		public void PropertyPathModes()
		{
			FeedbackExplorerFile file = new FeedbackExplorerFile();
			Assert.Equal("torbetra", file.TryGetProperty(new PropertyPath("attribute", "LiveHelpServer"), null));
			// A path to a node that does not exist yet returns the supplied default instead of
			// throwing.
			Assert.Equal("none", file.TryGetProperty(new PropertyPath("attribute", "Section", "Name"), "none"));

			file.SetProperty(new PropertyPath("attribute", "Language"), "en");
			file.SetProperty(new PropertyPath("attribute", "Section", "Child", "Name"), "child");
			Assert.Equal("child", file.TryGetProperty(new PropertyPath("attribute", "Section", "Child", "Name"), null));
			// Language was set only on the root, yet the iattribute mode finds it from a nested
			// path.
			Assert.Equal("en", file.TryGetProperty(new PropertyPath("iattribute", "Section", "Child", "Language"), null));

			// pattribute writes to the parent of the node that the path names.
			file.SetProperty(new PropertyPath("pattribute", "Section", "Child", "Flag"), true);
			Assert.Equal("true", file.TryGetProperty(new PropertyPath("attribute", "Section", "Flag"), null));

			// Setting in element mode and reading a one-segment path in pattribute mode must both
			// throw ArgumentException.
			Assert.Throws<ArgumentException>(() => file.SetProperty(new PropertyPath("element", "Name"), "x"));
			Assert.Throws<ArgumentException>(() => file.TryGetProperty(new PropertyPath("pattribute", "Name"), null));
		}

		[Fact]
		public void ServiceAddresses()
		{
			FeedbackExplorerFile file = new FeedbackExplorerFile();
			// With no server set, the address contains a /LiveHelp prefix, which the explicit
			// server below does not get.
			Assert.Contains("/LiveHelp/Service.FeedbackExplorer/Service.asmx", file.CreateServiceUrl().ToString());
			Assert.StartsWith("https://", file.CreateServiceUrlSecure().ToString());

			file.LiveHelpServer = "localhost:3027";
			Assert.Equal("http://localhost:3027/Service.FeedbackExplorer/Service.asmx", file.CreateServiceUrl().ToString());
			Assert.Equal("http://helpserver/Service.FeedbackExplorer/Service.asmx", FeedbackExplorerFile.CreateFeedbackExplorerRoot("helpserver").ToString());
			Assert.Equal("https://helpserver:8443", FeedbackExplorerFile.CreateHostSecure("https://helpserver:8443").ToString());
			// https asked of an http server keeps http.
			Assert.Equal("http://helpserver:8080", FeedbackExplorerFile.CreateHostSecure("http://helpserver:8080").ToString());
			// A host containing a space yields an empty address.
			Assert.Equal("", FeedbackExplorerFile.CreateHostSecure("help server").ToString());

			file.LiveWebSite = "http://example.test/help";
			// Content/ is placed between the web site and the topic path.
			Assert.Equal("http://example.test/help/Content/Topics/Start.htm", file.GetLiveWebSiteUrl("Topics/Start.htm").ToString());
		}

		[Fact]
		public void PathRememberedForKeyOnServer()
		{
			FeedbackExplorerFile file = new FeedbackExplorerFile();
			file.LiveHelpKey = "KEY3";
			file.LiveHelpServer = "helpserver";
			file.SourceUrl = new Url("/data/site.fbconf");
			file.SaveGlobalPath();

			Assert.Equal("/data/site.fbconf", FeedbackExplorerFile.GetPathForKey("KEY3", "helpserver").ToString());
			// The stored path is found only under the same key and server pair it was saved with.
			Assert.Null(FeedbackExplorerFile.GetPathForKey("KEY3", "otherserver"));
		}
	}
}
