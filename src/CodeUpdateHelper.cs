/*
 * Drives the code update. Start loads the packaged list and, when no code download is wanted,
 * finishes at once or waits for the resource update. ApplyCdnCodeFileList gets the CDN list from
 * disk or HTTP, and LoadFileList requests every file missing locally in parallel. OnCode counts
 * saved files, and Finish, guarded by m_finished, switches to the resource update once per Start.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;

/// <summary>
/// Code update: fetches the CDN code list named by the CDN version, downloads the changed files
/// into the persistent folder, then hands on to the resource update state.
/// </summary>
public class CodeUpdateHelper : Singleton<CodeUpdateHelper>
{
	private bool m_finished = false;

	public void Start()
	{
		m_finished = false;
		Singleton<CodePackHelper>.instance.LoadResourcesFiles ();

		if (!Singleton<GameSetup>.instance.updateCode && !Singleton<GameSetup>.instance.updateRes)
		{
			Finish ();
		}
		else if (!Singleton<GameSetup>.instance.updateCode)
		{
			// resources only: on to the resource update once the CDN version is known
			Global.main.StartCoroutine (WaitResUpdate ());
		}
	}

	private IEnumerator WaitResUpdate()
	{
		VersionHelper version = Singleton<VersionHelper>.instance;
		// Also ends when Finish has already run, since m_finished is checked alongside the version
		// state.
		while (!m_finished && version.state != VersionState.StateResUpdateBegin && version.state != VersionState.StateResUpdate)
		{
			yield return null;
		}
		Finish ();
	}

	// fetch the CDN code list
	public void ApplyCdnCodeFileList()
	{
		int version = Singleton<VersionHelper>.instance.cdnVersion.codeVersion;
		string path = CHelper.persistentPathPlatform + version;
		// The list is saved under its version number, so a list already fetched is not requested
		// again.
		if (File.Exists (path))
		{
			LoadFileList (path);
		}
		else
		{
			// The ticks make each URL distinct, and with no retry a failure reaches OnFileList
			// directly.
			Httper.instance.Apply (CHelper.cdnUrl + version + "?time=" + DateTime.Now.Ticks, OnFileList, path, false);
		}
	}

	private void OnFileList(byte[] data, object param, bool error)
	{
		if (error || data == null || data.Length == 0)
		{
			Logger.Error ("------------ CodeUpdateHelper OnFileList error !!!");
			// Finish is not called on failure, so the update stops at this state.
			Singleton<VersionHelper>.instance.state = VersionState.StateNetAnomaly;
			return;
		}

		string path = (string)param;
		Save (path, data);
		LoadFileList (path);
	}

	private void LoadFileList(string path)
	{
		CodePackHelper pack = Singleton<CodePackHelper>.instance;
		pack.LoadCdnFiles (path);
		if (pack.total == 0)
		{
			Finish ();
			return;
		}

		// All missing files are requested at once, and the hash text doubles as the saved file's
		// name.
		foreach (long hash in pack.downLoadFiles)
		{
			Httper.instance.Apply (CHelper.cdnUrlRes + hash, OnCode, hash.ToString (), false);
		}
	}

	private void OnCode(byte[] data, object param, bool error)
	{
		string name = (string)param;
		if (error || data == null || data.Length == 0)
		{
			Logger.Error ("------------ CodeUpdateHelper OnCode error !!! name = {0}", name);
			Singleton<VersionHelper>.instance.state = VersionState.StateNetAnomaly;
			return;
		}

		Save (CHelper.persistentPathPlatform + name, data);
		CodePackHelper pack = Singleton<CodePackHelper>.instance;
		pack.finish++;
		// A failed file never counts, so finish cannot reach total and Finish is not reached.
		if (pack.finish == pack.total)
		{
			Finish ();
		}
	}

	private static void Save(string path, byte[] data)
	{
		// Written to a .tmp file and then moved over the target, so the real path never holds a
		// partly written file that LoadCdnFiles would take as downloaded.
		string tmp_path = path + ".tmp";
		File.WriteAllBytes (tmp_path, data);
		File.Move (tmp_path, path, true);
	}

	public void Finish()
	{
		if (m_finished)
		{
			return;
		}
		m_finished = true;

		// the update screen moves on to the resource update
		if (Singleton<VersionHelper>.instance.state == VersionState.StateCodeUpdate)
		{
			Singleton<VersionHelper>.instance.state = VersionState.StateResUpdateBegin;
		}
		// The state machine switches whatever the version state was.
		Singleton<StateMachine>.instance.SetActiveState (Setup.stateResUpdate);
	}
}
