/*
 * Drives the network path against a Python game server started for each test: connect, receive,
 * return to login, lose the server, terminate, and quit inside a separate player process. Each
 * test takes a mark from TestEnv.Log before it acts, so Since and NetStates see only the lines
 * logged after that point.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class NetTests
{
	public NetTests()
	{
		TestEnv.Boot();
	}

	static List<string> Since(int mark) => TestEnv.Log.Skip(mark).ToList();

	static List<string> NetStates(int mark) => Since(mark).Where(l => l.StartsWith("LuaMain UpdateNetState")).ToList();

	// what the server prints, from the first client on
	static Process StartServer(int port, List<string> printed = null)
	{
		Process server = TestProcess.Start("python3", "stubs/server/game_server.py", port.ToString(), "hello");
		// Output lines arrive on another thread, so every add takes a lock, and the test reads the
		// list under the same lock.
		server.OutputDataReceived += (s, e) => { if (e.Data != null && printed != null) lock (printed) printed.Add(e.Data); };
		TestProcess.WaitPort(port);
		return server;
	}

	[Fact]
	public void ConnectReceiveBackToLoginAndLoseTheServer()
	{
		int port = TestProcess.FreePort();
		Process server = StartServer(port);
		try
		{
			TestBundles.Settings("serverHost=127.0.0.1", "serverPort=" + port);
			int mark = TestEnv.Log.Count;
			Global.service.Initialize();
			Assert.True(Host.RunUntil(() => Since(mark).Contains("LuaMain ProcessCmd\t1\thello")));
			Assert.Equal(2, Global.netState);
			List<string> log = Since(mark);
			// State 2 reaches Lua before OnLoginGateway, which comes before command 1 with text
			// hello. States equal to their Distinct form means no state was reported twice.
			Assert.True(log.IndexOf("LuaMain UpdateNetState\t2") < log.IndexOf("LuaMain OnLoginGateway"));
			Assert.True(log.IndexOf("LuaMain OnLoginGateway") < log.IndexOf("LuaMain ProcessCmd\t1\thello"));
			List<string> states = NetStates(mark);
			Assert.Equal(states.Distinct(), states);

			// Lua read the whole message: one more read is a Lua error
			Directory.CreateDirectory(CHelper.resPath + "nettest");
			File.WriteAllText(CHelper.resPath + "nettest/NetProbe.lua", "function NetProbeReadPast() return pcall(lastCmd.ReadInt32, lastCmd) end");
			LuaManager.instance.AddSearchResPath("nettest");
			LuaManager.instance.DoFile("NetProbe");
			object[] past = LuaManager.instance.CallFunction("NetProbeReadPast", new object[0]);
			// pcall hands back false and the reader's error text instead of letting the error
			// reach C#.
			Assert.Equal((false, "BufferReader: read past the end of the message"), ((bool)past[0], (string)past[1]));

			mark = TestEnv.Log.Count;
			// BackToLogin sets netState to 0 at once and closes the service, and no state update
			// reaches Lua in the frames that follow.
			Global.BackToLogin();
			Assert.Equal(0, Global.netState);
			Host.RunFrames(10);
			Assert.Empty(NetStates(mark));
			Assert.Contains("Service closed", Since(mark));

			Global.service.Initialize();
			Assert.True(Host.RunUntil(() => Global.netState == 2));
			mark = TestEnv.Log.Count;
			server.Kill();
			// Killing the server moves netState to 3, and Lua hears this exactly once, even after
			// five more frames.
			Assert.True(Host.RunUntil(() => Global.netState == 3));
			Host.RunFrames(5);
			Assert.Equal(new[] { "LuaMain UpdateNetState\t3" }, NetStates(mark));
		}
		finally
		{
			// Runs even when an assert fails: it drops the connection, reloads settings from the
			// default data path to undo the test host and port, then stops the server.
			Global.BackToLogin();
			GameSetup.instance.Load();
			server.Kill();
			server.Dispose();
		}
	}

	[Fact]
	public void TerminateRunsOnce()
	{
		Service service = Global.service;
		int mark = TestEnv.Log.Count;
		Global.Terminate();
		// The second call must do nothing, so the log holds one Terminate line, one logout and one
		// quit. The stopped worker thread leaves the appended job unrun for 200 ms.
		Global.Terminate();
		bool ran = false;
		MultiThreadAsyncOperation.instance.Append("net-test", obj => ran = true, null);
		Thread.Sleep(200);
		Assert.False(ran);
		Assert.True(Application.quitRequested);
		List<string> log = Since(mark);
		Assert.Single(log, l => l.Contains("Global::Terminate"));
		Assert.Single(log, l => l == "LuaMain SendLogout");
		Assert.Single(log, l => l == "Application.Quit");
		Assert.Null(Global.service);

		// back to running for the other tests
		typeof(Global).GetField("ms_terminate", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		// Restoring both private statics and restarting the two workers lets later tests use the
		// service. The job queued while the workers were stopped must then run within two seconds.
		typeof(Global).GetField("ms_service", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, service);
		Application.quitRequested = false;
		MultiThreadAsyncOperation.instance.Start();
		HttperLimitSpeed.instance.Start();
		Assert.True(SpinWait.SpinUntil(() => ran, 2000));
	}

	[Fact]
	public void QuitInThePlayerLogsOutClosesThenTellsLua()
	{
		int port = TestProcess.FreePort();
		List<string> printed = new List<string>();
		Process server = StartServer(port, printed);
		try
		{
			string data = TestEnv.DataDir("updateCode=false", "updateRes=false", "serverHost=127.0.0.1", "serverPort=" + port);
			List<string> log = TestEnv.RunPlayer(data, TestEnv.TempDir(), 400).Split('\n').Select(l => l.TrimEnd('\r')).ToList();
			int message = log.IndexOf("[Log] LuaMain ProcessCmd\t1\thello");
			Assert.True(message > log.IndexOf("[Log] LuaMain OnLoginGateway"), string.Join("\n", log));
			Assert.Single(log, l => l.Contains("Global::Terminate"));
			string[] quit = { "[Log] LuaMain SendLogout", "[Log] Service closed", "[Log] Application.Quit", "[Log] LuaMain OnApplicationQuit" };
			int at = log.FindIndex(l => l.Contains("Global::Terminate"));
			Assert.True(at > message);
			foreach (string line in quit)
			{
				// Each quit line is searched from the previous match, so all four must appear in
				// this order after Terminate.
				int next = log.IndexOf(line, at);
				Assert.True(next > at, line);
				at = next;
			}
			// the server got the logout before the connection closed
			Assert.True(SpinWait.SpinUntil(() => { lock (printed) return printed.Contains("client closed"); }, 5000));
			// Server lines before the first one starting with "message" are skipped, so only these
			// two may follow.
			lock (printed) Assert.Equal(new[] { "message 2 logout", "client closed" }, printed.SkipWhile(l => !l.StartsWith("message")));
		}
		finally
		{
			server.Kill();
			server.Dispose();
		}
	}
}
