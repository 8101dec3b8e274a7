using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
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
