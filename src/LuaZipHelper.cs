using UnityEngine;
using System;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using LuaInterface;

/// <summary>
/// Unpacks the packaged Lua archive into LuaConst.luaDir on a worker thread. Once Lua has started
/// Global saves "true" under saveKey, and later starts skip the unpack.
/// </summary>
public class LuaZipHelper : Singleton<LuaZipHelper>
{
	private static volatile bool ms_unzip_finish = false;
	private string m_save_key = "LuaUnzipped";

	public static bool unzipFinish
	{
		get { return ms_unzip_finish; }
	}

	public string saveKey
	{
		get { return m_save_key; }
	}

	public void UnZipLuas()
	{
		ms_unzip_finish = false;
		if (PlayerPrefs.GetString (m_save_key) == "true")
		{
			Logger.Debug ("LuaZipHelper: Lua already unpacked, skip");
			ms_unzip_finish = true;
			return;
		}

		string zip = Application.streamingAssetsPath + "/lua.zip";
		string dir = LuaConst.luaDir;
		Thread thread = new Thread (() => UnZip (zip, dir));
		thread.IsBackground = true;
		thread.Start ();
	}

	private static void UnZip(string zip, string dir)
	{
		try
		{
			new FastZip ().ExtractZip (zip, dir, null);
			Logger.Debug ("LuaZipHelper: Lua unpacked to {0}", dir);
		}
		catch (Exception e)
		{
			Logger.Error ("------------ LuaZipHelper UnZipLuas error: {0}", e.Message);
		}
		ms_unzip_finish = true;
	}
}
