/*
 * Loads three copies of a five-int version record: one from the package, one cached on disk and
 * one from the CDN. It then chooses which update phase comes next. LoadVersions always reads the
 * package copy and only fetches the CDN copy when code or resource updates are enabled. OnVersion
 * compares the versions and sets m_state. OnUpdate, called repeatedly, turns each state into a
 * screen state for UpdateCodeAndResources. It also moves the two Begin states into their running
 * states.
 */
using UnityEngine;
using System.IO;
using System.Text;
using System;
using ICSharpCode.SharpZipLib.Zip;

public class VersionHelper : Singleton<VersionHelper>
{
	// 状态
	private VersionState m_state;
	
	// 版本文件
	private string m_version_name = "version";

	// 包内版本数据
	private VersionData m_apk_version = new VersionData();
	// 本地版本结构
	private VersionData m_cur_version = new VersionData();
	// CDN版本结构
	private VersionData m_cdn_version = new VersionData();

	public VersionState state
	{
		get { return m_state; }
		set { m_state = value; }
	}
	public VersionData apkVersion
	{
		get { return m_apk_version; }
	}

	public VersionData curVersion
	{
		get { return m_cur_version; }
	}

	public VersionData cdnVersion
	{
		get { return m_cdn_version; }
	}

	/// <summary>
	/// Read as five int32 values in field order; all three sources use this same layout.
	/// </summary>
	public struct VersionData
	{
		public int major;
		public int minor;
		public int svn;
		public int resVersion;
		public int codeVersion;
	}

	/// <summary>
	/// 开始版本检查
	/// </summary>
	public void LoadVersions()
	{
		state = VersionState.StateVersion;

		LoadApkVersion ();
		// With both update flags off, curVersion and cdnVersion keep their default zeros.
		if (Singleton<GameSetup>.instance.updateCode || Singleton<GameSetup>.instance.updateRes)
		{
			LoadLocalVersion ();
			LoadCdnVersion ();
		}
	}

	/// <summary>
	/// 加载包内资源
	/// </summary>
	private void LoadApkVersion()
	{
		TextAsset text = Resources.Load (m_version_name) as TextAsset;

		MemoryStream ms = new MemoryStream (text.bytes);
		BinaryReader br = new BinaryReader (ms, Encoding.UTF8);
		m_apk_version.major = br.ReadInt32 ();
		m_apk_version.minor = br.ReadInt32 ();
		m_apk_version.svn = br.ReadInt32 ();
		m_apk_version.resVersion = br.ReadInt32 ();
		m_apk_version.codeVersion = br.ReadInt32 ();
		
		br.Close ();
		ms.Close ();
	}

	/// <summary>
	/// 加载本地缓存资源
	/// </summary>
	private void LoadLocalVersion()
	{
		string path = CHelper.persistentPathPlatform + m_version_name;

		if (!File.Exists (path))
		{
			// With no cached file, the local version starts as a copy of the package version.
			m_cur_version.major = m_apk_version.major;
			m_cur_version.minor = m_apk_version.minor;
			m_cur_version.svn = m_apk_version.svn;
			m_cur_version.resVersion = m_apk_version.resVersion;
			m_cur_version.codeVersion = m_apk_version.codeVersion;

			return;
		}

		FileStream fs = new FileStream(path,FileMode.Open,FileAccess.Read);

		BinaryReader br = new BinaryReader(fs, Encoding.UTF8);
		m_cur_version.major = br.ReadInt32 ();
		m_cur_version.minor = br.ReadInt32 ();
		m_cur_version.svn = br.ReadInt32 ();
		m_cur_version.resVersion = br.ReadInt32 ();
		m_cur_version.codeVersion = br.ReadInt32 ();
		
		br.Close ();
		fs.Close ();
	}

	/// <summary>
	/// 加载CDN资源
	/// </summary>
	private void LoadCdnVersion()
	{		
		// The time query makes each request URL different.
		Httper.instance.Apply (CHelper.cdnUrl + m_version_name + "?time=" + DateTime.Now.Ticks, OnVersion, m_version_name, false);
	}
	
	private void OnVersion(byte[] data, object param, bool error)
	{
		if(error || data==null || data.Length==0)
		{
			Logger.Error("------------ VersionHelper OnVersion error !!!");
			state = VersionState.StateNetAnomaly;
			return;
		}

		MemoryStream ms = new MemoryStream (data);
		BinaryReader br = new BinaryReader (ms);
		m_cdn_version.major = br.ReadInt32 ();
		m_cdn_version.minor = br.ReadInt32 ();
		m_cdn_version.svn = br.ReadInt32 ();
		m_cdn_version.resVersion = br.ReadInt32 ();
		m_cdn_version.codeVersion = br.ReadInt32 ();
		br.Close ();
		ms.Close ();


		// 数据资源更新
		if (m_cdn_version.minor == 0)
		{
			if (Utility.IsIos ())
			{
				CHelper.CreateFolder ();
			}

			string path = CHelper.persistentPathPlatform + m_version_name;
			if (File.Exists (path))
			{
				File.Delete (path);
			}

			string tmp_path = path + ".tmp";
			FileStream fs = new FileStream(tmp_path, FileMode.Create,FileAccess.Write);
			fs.Write(data, 0, data.Length);
			fs.Close();
			fs.Dispose();

			File.Move(tmp_path, path);
		}
		else
		{
			// On iOS a nonzero minor turns off both updates and ends the code update, skipping the
			// state choice below.
			if (Utility.IsIos ())
			{
				Singleton<GameSetup>.instance.updateCode = false;
				Singleton<GameSetup>.instance.updateRes = false;
				Singleton<CodeUpdateHelper>.instance.Finish();
				return;
			}
		}

		// 更新apk
		if (m_apk_version.major != m_cdn_version.major)
		{
			state = VersionState.StateApkUpdate;
		}
		// 更新代码
		else if (Singleton<GameSetup>.instance.updateCode)
		{
			state = VersionState.StateCodeUpdateBegin;
		}
		// 更新资源
		else if (Singleton<GameSetup>.instance.updateRes)
		{
			state = VersionState.StateResUpdateBegin;
		}
		else
		{
			state = VersionState.StateResUpdateFinish;
		}
	}

	public void OnUpdate()
	{
		switch (m_state)
		{
		case VersionState.StateApkUpdate:
			UpdateCodeAndResources.SetState(UpdateCodeAndResources.State.StateConfirmUpdateApk);
			break;
		case VersionState.StateNetAnomaly:
			UpdateCodeAndResources.SetState(UpdateCodeAndResources.State.StateNetError);
			break;
		case VersionState.StateCodeUpdateBegin:
			// The Begin states move forward once per call. Code updates also request the code file
			// list here, while the resource Begin state only switches state.
			m_state = VersionState.StateCodeUpdate;
			Singleton<CodeUpdateHelper>.instance.ApplyCdnCodeFileList ();
			break;
		case VersionState.StateCodeUpdate:
			UpdateCodeAndResources.SetState(UpdateCodeAndResources.State.StateUpdateCode);
			break;
		case VersionState.StateResUpdateBegin:
			m_state = VersionState.StateResUpdate;
			break;
		case VersionState.StateResUpdate:
			// The running and error states re-send the same screen state on every call until
			// something else changes m_state.
			UpdateCodeAndResources.SetState(UpdateCodeAndResources.State.StateUpdateResource);
			break;
		case VersionState.StateResUpdateFinish:
			m_state = VersionState.StateNone;
			break;
		}
	}
}
