using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

[CollectionDefinition("Engine", DisableParallelization = true)]
public class EngineCollection { }

/// <summary>
/// Test environment: repo paths, a data folder with its own settings, the in-process client boot,
/// the log, and the start through a fresh Player process.
/// </summary>
public static class TestEnv
{
	static bool ms_booted = false;
	static readonly List<string> ms_log = new List<string>();

	public static string Root { get; } = FindRoot();
	public static string Src { get { return Path.Combine(Root, "src"); } }

	static string FindRoot()
	{
		string dir = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(dir, "src", "Game.csproj")))
		{
			dir = Path.GetDirectoryName(dir);
		}
		return dir;
	}

	public static string TempDir()
	{
		string dir = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	/// <summary>
	/// A data folder like src/: a copy of Resources with setup.txt lines replaced by the given
	/// key=value lines, StreamingAssets and Lua linked to src's.
	/// </summary>
	public static string DataDir(params string[] setupLines)
	{
		string dir = TempDir();
		string res = Path.Combine(dir, "Resources");
		Directory.CreateDirectory(res);
		foreach (string file in Directory.GetFiles(Path.Combine(Src, "Resources")))
		{
			File.Copy(file, Path.Combine(res, Path.GetFileName(file)));
		}
		Directory.CreateSymbolicLink(Path.Combine(dir, "StreamingAssets"), Path.Combine(Src, "StreamingAssets"));
		Directory.CreateSymbolicLink(Path.Combine(dir, "Lua"), Path.Combine(Src, "Lua"));
		string setup = Path.Combine(res, "setup.txt");
		List<string> lines = File.ReadAllLines(setup).ToList();
		foreach (string line in setupLines)
		{
			string key = line.Split('=')[0] + "=";
			lines.RemoveAll(l => l.StartsWith(key));
			lines.Add(line);
		}
		File.WriteAllLines(setup, lines);
		return dir;
	}

	/// <summary>
	/// Starts the client in this process once, with both update flags off and no game server, and
	/// runs frames until Lua's Main has run.
	/// </summary>
	public static void Boot()
	{
		if (ms_booted)
		{
			return;
		}
		ms_booted = true;
		Application.logMessageReceived += (msg, stack, type) => { lock (ms_log) ms_log.Add(msg); };
		Host.Reset();
		Program.SetPaths(DataDir("updateCode=false", "updateRes=false", "serverHost="), TempDir());
		Program.BuildStartScene();
		Assert.True(Host.RunUntil(() => LuaReady()), "client did not start");
	}

	public static bool LuaReady()
	{
		FieldInfo init = typeof(LuaManager).GetField("m_init", BindingFlags.NonPublic | BindingFlags.Instance);
		return (bool)init.GetValue(LuaManager.instance);
	}

	/// <summary>
	/// The log lines since the given count (Log.Count before the action).
	/// </summary>
	public static List<string> Log
	{
		get { lock (ms_log) return ms_log.ToList(); }
	}

	/// <summary>
	/// A CDN resource list of the given files read as at a resource update. With nothing of type 0
	/// to fetch that update finishes at once, so the running game state is kept out of its way.
	/// </summary>
	public static void ReadCdnList(params long[] hashes)
	{
		MemoryStream list = new MemoryStream();
		BinaryWriter bw = new BinaryWriter(list);
		bw.Write(hashes.Length);
		for (int i = 0; i < hashes.Length; i++)
		{
			bw.Write(i + 1);
			bw.Write(hashes[i]);
		}
		Dictionary<int, IState> states = (Dictionary<int, IState>)typeof(StateMachine)
			.GetField("m_map", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(StateMachine.instance);
		IState game = states[Setup.stateGame];
		states.Remove(Setup.stateGame);
		try
		{
			ResPackHelper.instance.ReadFiles(new BinaryReader(new MemoryStream(list.ToArray())), new Dictionary<int, long>(), true);
		}
		finally
		{
			states[Setup.stateGame] = game;
		}
	}

	/// <summary>
	/// Runs the Player host in a fresh process and returns what it printed.
	/// </summary>
	public static string RunPlayer(string dataDir, string persistentDir, int frames)
	{
		ProcessStartInfo info = new ProcessStartInfo("dotnet");
		info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Player.dll"));
		info.ArgumentList.Add(frames.ToString());
		info.ArgumentList.Add("--data");
		info.ArgumentList.Add(dataDir);
		info.ArgumentList.Add("--persistent");
		info.ArgumentList.Add(persistentDir);
		info.RedirectStandardOutput = true;
		info.RedirectStandardError = true;
		using (Process process = Process.Start(info))
		{
			var error = process.StandardError.ReadToEndAsync();
			string output = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			return output + error.Result;
		}
	}
}

static class TestProcess
{
	public static Process Start(string file, params string[] args)
	{
		ProcessStartInfo info = new ProcessStartInfo(file);
		foreach (string a in args) info.ArgumentList.Add(a);
		info.WorkingDirectory = TestEnv.Root;
		info.RedirectStandardOutput = info.RedirectStandardError = true;
		Process p = Process.Start(info);
		p.BeginOutputReadLine();
		p.BeginErrorReadLine();
		return p;
	}

	public static void WaitPort(int port)
	{
		for (int i = 0; i < 200; i++)
		{
			try
			{
				using (TcpClient c = new TcpClient("127.0.0.1", port)) return;
			}
			catch (SocketException)
			{
				System.Threading.Thread.Sleep(25);
			}
		}
		throw new TimeoutException("nothing listens on " + port);
	}

	public static int FreePort()
	{
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	/// <summary>
	/// python's http.server over a folder, on a free port of 127.0.0.1 (the CDN stand-in).
	/// </summary>
	public static Process Serve(string dir, out string url)
	{
		int port = FreePort();
		url = "http://127.0.0.1:" + port + "/";
		Process p = Start("python3", "-m", "http.server", port.ToString(), "--bind", "127.0.0.1", "--directory", dir);
		WaitPort(port);
		return p;
	}
}
