namespace Client.Service.FeedbackExplorer.Tests
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Linq;
	using System.Net;
	using System.Net.Sockets;
	using System.Reflection;
	using System.Threading;

	using B3.CoreKit;
	using Xunit;

	/// <summary>
	/// Starts the built service stand-in on a free loopback port, and a settings file that points at it.
	/// </summary>
	public class FeedbackServerFixture : IDisposable
	{
		public const string SecretKey = "test-secret";
		private Process mServer;

		public FeedbackExplorerFile File = new FeedbackExplorerFile();
		public ExecContext Context = new ExecContext();

		public FeedbackServerFixture()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			string server = "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();

			string dll = typeof(FeedbackServerFixture).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "FeedbackServer").Value;
			mServer = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" --urls http://" + server + " --SecretKey=" + SecretKey + " --Logging:LogLevel:Default=Warning") { UseShellExecute = false });
			File.LiveHelpKey = "KEY1";
			File.LiveHelpServer = server;

			ServiceClient client = new ServiceClient(Url.ToString());
			for (int i = 0; ; i++)
			{
				try { client.Ping(); break; }
				catch (WebException) when (i < 300) { Thread.Sleep(100); }
			}
		}

		/// <summary>The service address, as a caller builds it from the settings file.</summary>
		public IUrl Url
		{
			get { return File.CreateServiceUrl(); }
		}

		/// <summary>Runs the worker to its end and gives the error that it completed with.</summary>
		public static Exception Run(BackgroundWorker worker)
		{
			Exception error = null;
			using (ManualResetEvent done = new ManualResetEvent(false))
			{
				worker.RunWorkerCompleted += (sender, e) => { error = e.Error; done.Set(); };
				worker.RunWorkerAsync();
				Assert.True(done.WaitOne(30000));
			}
			return error;
		}

		/// <summary>Runs the worker, which must complete with no error, and gives it back.</summary>
		public static T Ok<T>(T worker) where T : BackgroundWorker
		{
			Assert.Null(Run(worker));
			return worker;
		}

		public void Dispose()
		{
			mServer.Kill();
			mServer.WaitForExit();
		}
	}

	[CollectionDefinition("server")]
	public class ServerCollection : ICollectionFixture<FeedbackServerFixture>
	{
	}
}
