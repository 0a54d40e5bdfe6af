/*
 * Tests the client's other service calls against the shared server: user registration with the
 * registry profile, ratings, topic and search logs, target settings with data clearing, synonym
 * files, and the ping, secret and test-mail checks. Most steps run a worker through the fixture's
 * Ok, which asserts that it completed without error, and then read its Document or result
 * properties. A few steps call ServiceClient directly, whose Try methods give text that starts
 * with "ok:" or "error:". Most tests use a topic path or key of their own, so data that other
 * tests leave on the server does not change their counts.
 */
namespace Client.Service.FeedbackExplorer.Tests
{
	using System;
	using System.IO;
	using System.Net;
	using System.Net.Sockets;
	using System.Threading.Tasks;
	using System.Xml;

	using Xunit;

	/// <summary>
	/// Shares one server with CommentTests; xUnit runs the tests of one collection one after
	/// another, never in parallel.
	/// </summary>
	[Collection("server")]
	public class ServiceTests
	{
		/// <summary>
		/// The error text expected from a worker when the service has nothing stored for the key.
		/// </summary>
		private const string KeyMessage = "The Feedback key is invalid or has expired.";
		private FeedbackServerFixture mServer;

		public ServiceTests(FeedbackServerFixture server)
		{
			mServer = server;
		}

		[Fact]
		public void ProfileRegistersAndIsChecked()
		{
			UserProfile profile = new UserProfile { UserName = "dana", Email = "dana@example.test", FirstName = "Dana", LastName = "Roe", Country = "NL", PostalCode = "1011", Gender = "F" };
			ServiceClient client = new ServiceClient(mServer.Url.ToString());
			string reply = client.TryStartActivateUser(profile);
			Assert.StartsWith("ok:", reply);
			// The reply is "ok:" followed by the new Guid; Substring(3) drops the prefix.
			profile.Guid = reply.Substring(3);
			profile.WriteToRegistry();

			UserProfile loaded = new UserProfile();
			// Reads back the profile just written; the registry key is shared with CommentTests,
			// so the latest write wins.
			loaded.LoadFromRegistry();
			Assert.Equal(profile.Guid, loaded.Guid);
			Assert.Equal("dana@example.test", loaded.Email);
			Assert.Equal("ok:Registered", client.TryCheckUserStatus(loaded.Guid));
			Assert.True(client.CheckValidUser("KEY1", loaded.Guid));
			XmlDocument users = FeedbackServerFixture.Ok(new GetRegisteredUsersCustomBackgroundWorker(mServer.Context, mServer.Url, "KEY1")).Document;
			// The user list holds every registered user, so the XPath picks this one by its Guid.
			Assert.Equal("dana", users.SelectSingleNode("/Users/User[@Guid='" + loaded.Guid + "']/@UserName").Value);
		}

		[Fact]
		public void RatingsAverageAndList()
		{
			GetRatingCustomBackgroundWorker rating = FeedbackServerFixture.Ok(new GetRatingCustomBackgroundWorker(mServer.Context, mServer.Url, "Topics/Rated.htm"));
			// With no rating yet the worker reports -1.
			Assert.Equal(-1, rating.Rating);

			FeedbackServerFixture.Ok(new SubmitRatingCustomBackgroundWorker(mServer.Context, mServer.Url, "Topics/Rated.htm", 4, "good"));
			FeedbackServerFixture.Ok(new SubmitRatingCustomBackgroundWorker(mServer.Context, mServer.Url, "Topics/Rated.htm", 1, "poor"));
			rating = FeedbackServerFixture.Ok(new GetRatingCustomBackgroundWorker(mServer.Context, mServer.Url, "Topics/Rated.htm"));
			// Two ratings, 4 and 1, give (4 + 1) / 2 = 2.5.
			Assert.Equal(2.5, rating.Rating);
			Assert.Equal(2, rating.RatingCount);
			XmlDocument ratings = FeedbackServerFixture.Ok(new GetTopicRatingsCustomBackgroundWorker(mServer.Context, mServer.Url, "Topics/Rated.htm")).Document;
			Assert.Equal(2, ratings.SelectNodes("/Ratings/Rating").Count);
		}

		[Fact]
		public void TopicAndSearchLogs()
		{
			// A minute before now, so both searches logged below are newer than start.
			DateTime start = DateTime.Now.AddMinutes(-1);
			FeedbackServerFixture.Ok(new LogTopicCustomBackgroundWorker(mServer.Context, mServer.Url, "Topics/Logged.htm", 1));
			FeedbackServerFixture.Ok(new LogTopicCustomBackgroundWorker(mServer.Context, mServer.Url, "Topics/Logged.htm", 2));
			XmlDocument topics = FeedbackServerFixture.Ok(new GetTopicsCustomBackgroundWorker(mServer.Context, mServer.Url, "KEY1")).Document;
			Assert.Equal("2", topics.SelectSingleNode("/Topics/Topic[@TopicID='Topics/Logged.htm']/@Count").Value);

			// KEY9 is used only by this test, so the queries found are exactly the two logged
			// here.
			FeedbackServerFixture.Ok(new LogSearchCustomBackgroundWorker(mServer.Context, mServer.Url, "KEY9", null, 0, 3, "en", "install"));
			FeedbackServerFixture.Ok(new LogSearchCustomBackgroundWorker(mServer.Context, mServer.Url, "KEY9", null, 0, 0, "en", "licence"));
			// With a limit of 1 and the newest first, only "licence", the later search, is
			// returned.
			XmlDocument newest = FeedbackServerFixture.Ok(new GetSearchQueriesCustomBackgroundWorker(mServer.Context, mServer.Url, "KEY9", start, 1)).Document;
			Assert.Equal("licence", newest.SelectSingleNode("/SearchQueries/Query/@Query").Value);
			Assert.Equal(1, newest.SelectNodes("/SearchQueries/Query").Count);
			// With no limit, both searches since start come back.
			XmlDocument all = new ServiceClient(mServer.Url.ToString()).GetSearchQueries("KEY9", start);
			Assert.Equal(2, all.SelectNodes("/SearchQueries/Query").Count);
		}

		[Fact]
		public void TargetSettingsAndClearData()
		{
			// KEY10 has no settings stored yet, so the worker fails with the key message.
			Assert.Equal(KeyMessage, FeedbackServerFixture.Run(new GetTargetCustomBackgroundWorker(mServer.Context, mServer.Url, "KEY10")).Message);

			FeedbackExplorerFile settings = new FeedbackExplorerFile();
			settings.AnonymousCommentsEnabled = true;
			// Stores a settings document whose AnonymousCommentsEnabled is true; it comes back
			// below as the attribute text "true".
			FeedbackServerFixture.Ok(new ConfigureTargetFileCustomBackgroundWorker(mServer.Context, mServer.Url, "KEY10", settings.Document));
			XmlDocument target = FeedbackServerFixture.Ok(new GetTargetCustomBackgroundWorker(mServer.Context, mServer.Url, "KEY10")).Document;
			Assert.Equal("true", target.DocumentElement.GetAttribute("AnonymousCommentsEnabled"));
			Assert.True(FeedbackServerFixture.Ok(new GetAnonymousEnabledCustomBackgroundWorker(mServer.Context, mServer.Url, "KEY10")).AnonymousEnabled);

			FeedbackServerFixture.Ok(new SubmitRatingCustomBackgroundWorker(mServer.Context, mServer.Url, "Topics/Cleared.htm", 5, null));
			FeedbackServerFixture.Ok(new ClearDataCustomBackgroundWorker(mServer.Context, mServer.Url, "KEY10"));
			// After ClearData the topic's rating count reads 0.
			Assert.Equal(0, FeedbackServerFixture.Ok(new GetRatingCustomBackgroundWorker(mServer.Context, mServer.Url, "Topics/Cleared.htm")).RatingCount);
		}

		[Fact]
		public void SynonymsOnlyWhenChanged()
		{
			XmlDocument synonyms = new XmlDocument();
			synonyms.LoadXml("<Synonyms><Group>help;aid</Group></Synonyms>");
			FeedbackServerFixture.Ok(new SetTargetSynonymFileCustomBackgroundWorker(mServer.Context, mServer.Url, "KEY11", synonyms));

			// Stored after a day ago, so the synonyms come back.
			XmlDocument fetched = FeedbackServerFixture.Ok(new GetTargetSynonymFileCustomBackgroundWorker(mServer.Context, mServer.Url, "KEY11", DateTime.Now.AddDays(-1))).Document;
			Assert.Equal("help;aid", fetched.DocumentElement.InnerText);
			// Not changed since now, so the worker's Document stays null.
			Assert.Null(FeedbackServerFixture.Ok(new GetTargetSynonymFileCustomBackgroundWorker(mServer.Context, mServer.Url, "KEY11", DateTime.Now)).Document);
		}

		[Fact]
		public async Task ServerChecks()
		{
			ServiceClient client = new ServiceClient(mServer.Url.ToString());
			client.Ping();
			// The fixture started the server with this secret, so it passes and any other text
			// fails.
			Assert.True(client.PerformTest(FeedbackServerFixture.SecretKey));
			Assert.False(client.PerformTest("wrong"));

			// A small SMTP server that takes one mail.
			TcpListener smtp = new TcpListener(IPAddress.Loopback, 0);
			smtp.Start();
			// Plays the server side of an SMTP session: it greets with 220 and answers each
			// command with 250. On DATA it replies 354 and collects the body up to the lone "."
			// line; on QUIT it says 221. It returns all the text it received.
			Task<string> received = Task.Run(() =>
			{
				using (TcpClient connection = smtp.AcceptTcpClient())
				{
					StreamReader reader = new StreamReader(connection.GetStream());
					// SMTP lines end in CRLF; AutoFlush sends each reply at once, so the client
					// does not wait on a buffered answer.
					StreamWriter writer = new StreamWriter(connection.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
					string mail = "", line;
					writer.WriteLine("220 test");
					while ((line = reader.ReadLine()) != null && line != "QUIT")
					{
						mail += line + "\n";
						if (line == "DATA")
						{
							writer.WriteLine("354 go on");
							while ((line = reader.ReadLine()) != ".")
								mail += line + "\n";
						}
						writer.WriteLine("250 ok");
					}
					writer.WriteLine("221 bye");
					return mail;
				}
			});
			// The server relays the mail to the listener's port; the call returns after the SMTP
			// session ends.
			client.SendTestEmail("KEY1", "127.0.0.1:" + ((IPEndPoint)smtp.LocalEndpoint).Port, "admin", "secret", "admin@example.test");
			string sent = await received;
			smtp.Stop();
			// The recipient shows in the RCPT command and the key in the mail body.
			Assert.Contains("RCPT TO:<admin@example.test>", sent);
			Assert.Contains("KEY1", sent);

			// When the call cannot reach a service, TryCheckUserStatus gives text starting with
			// "error:" instead of throwing.
			Assert.StartsWith("error:", new ServiceClient("http://127.0.0.1:1/Service.FeedbackExplorer/Service.asmx").TryCheckUserStatus("g"));
		}
	}
}
