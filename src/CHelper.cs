using UnityEngine;
using System.IO;

/// <summary>
/// Paths and addresses of the client's files: downloads in the persistent folder win over the
/// packaged copies (Resources for data files, StreamingAssets for bundles).
/// </summary>
public static class CHelper
{
	// downloaded files
	public static string persistentPathPlatform
	{
		get { return Application.persistentDataPath + "/res/"; }
	}

	public static string resPath
	{
		get { return persistentPathPlatform; }
	}

	public static string cdnUrl
	{
		get { return Singleton<GameSetup>.instance.cdnUrl; }
	}

	public static string cdnUrlRes
	{
		get { return cdnUrl + "res/"; }
	}

	public static void Initialize()
	{
		CreateFolder ();
	}

	public static void CreateFolder()
	{
		Directory.CreateDirectory (persistentPathPlatform);
	}

	/// <summary>
	/// The downloaded copy of a data file when there is one (outSide), else its Resources name.
	/// </summary>
	public static string GetFileUrl(string fileName, string name, out bool outSide)
	{
		string path = persistentPathPlatform + name;
		outSide = File.Exists (path);
		return outSide ? path : name;
	}

	public static string GetBundleUrl(string name, string crcName)
	{
		return "file://" + GetBundlePath (name, crcName);
	}

	public static string GetBundlePath(string name, string crcName)
	{
		string path = persistentPathPlatform + crcName;
		return File.Exists (path) ? path : Application.streamingAssetsPath + "/" + crcName;
	}

	public static byte[] ReadFile(string path)
	{
		if (!File.Exists (path))
		{
			Logger.Error ("------------ CHelper ReadFile error: no file {0}", path);
			return null;
		}
		return File.ReadAllBytes (path);
	}
}
