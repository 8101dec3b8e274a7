// The host's part of the Unity player: sets the paths, builds the start scene's objects and runs
// frames until Application.Quit, Ctrl+C or the frame count given on the command line.
// Usage: Player [frames] [--data DIR] [--persistent DIR]
using System;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
	static int Main(string[] args)
	{
		string root = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(root, "src", "Game.csproj")))
		{
			root = Path.GetDirectoryName(root) ?? throw new DirectoryNotFoundException("src/Game.csproj");
		}
		int frames = int.MaxValue;
		string data = Path.Combine(root, "src");
		string persistent = Path.Combine(root, "run", "persistent");
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--data") data = args[++i];
			else if (args[i] == "--persistent") persistent = args[++i];
			else frames = int.Parse(args[i]);
		}
		Directory.CreateDirectory(persistent);
		SetPaths(data, persistent);
		Host.Reset();

		bool stop = false;
		Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop = true; };

		BuildStartScene();

		for (int frame = 0; frame < frames && !stop && !Application.quitRequested; frame++)
		{
			Host.Frame(1f / 40f);
			Thread.Sleep(2);
		}
		Host.Quit();
		return 0;
	}

	public static void SetPaths(string data, string persistent)
	{
		Application.dataPath = data;
		Application.streamingAssetsPath = Path.Combine(data, "StreamingAssets");
		Application.persistentDataPath = persistent;
		Application.platform = RuntimePlatform.LinuxPlayer;
		Screen.width = 1280;
		Screen.height = 720;
	}

	// The start scene: the main camera, the update screen and the object carrying Main.
	public static void BuildStartScene()
	{
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		new GameObject("UpdateCodeAndResources").AddComponent<UpdateCodeAndResources>();
		new GameObject("Main").AddComponent<global::Main>();
	}
}
