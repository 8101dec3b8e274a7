/*
 * Drives the resource update that runs before the game starts, and the background downloads that
 * run later. Start loads saved progress and the package list. Then it either finishes at once or
 * loads the CDN file list, from disk or from the network. Reading that list calls back into
 * BeginDowLoadRes, which fetches every type-0 file. Each response raises ResPackHelper.finish
 * until it reaches total, and then Finish switches to the game state. Background type downloads go
 * through HttperLimitSpeed and write files through MultiThreadAsyncOperation. The writers push
 * completed names into m_resFinishList under a lock, and Update drains that list to credit each
 * file to its type.
 */
using UnityEngine;
using System.IO;
using System.IO.Compression;
using System;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;

public class ResUpdateHelper : Singleton<ResUpdateHelper>
{
	private UpdateState m_state;
	/// <summary>
	/// Number of background files requested, added per type when its downloads are first issued.
	/// </summary>
	private int m_downLoadingSize;
	/// <summary>
	/// Number of background files written or found on disk, raised under the lock by the
	/// file-writing callback.
	/// </summary>
	private int m_finishSize;

	public int donwLoadingSize
	{
		get { return m_downLoadingSize; }
	}

	public int finishSize
	{
		get	{return m_finishSize;}
	}

	/// <summary>
	/// Written by the MultiThreadAsyncOperation callbacks and read by Update. Both sides lock on
	/// the list itself.
	/// </summary>
	private List<long> m_resFinishList = new List<long>();

	/// <summary>
	/// 开始
	/// </summary>
	public void Start()
	{
		m_state = UpdateState.StateStart;
		m_downLoadingSize = 0;
		m_finishSize = 0;

		// Both loads must run before the CDN list is read. ReadFiles compares against the package
		// map, and finished types are checked by the download calls.
		Singleton<ResPackHelper>.instance.LoadFinishUpdateType ();
		Singleton<ResPackHelper>.instance.LoadResourcesFiles();

		// nocdn = 1 不检查更新
		if (false == Singleton<GameSetup>.instance.updateRes)
		{
			Finish();
		}
		else
		{
			// A CDN list already saved for the current CDN resVersion is reused instead of being
			// downloaded again.
			string path = CHelper.persistentPathPlatform + Singleton<VersionHelper>.instance.cdnVersion.resVersion;
			if (File.Exists(path))
			{
				LoadFileList(path);
			}
			else
			{
				ApplyFileList();
			}
		}
	}

	public void Update()
	{
		// This unlocked count check is only a quick exit; the real drain happens under the lock.
		if (m_resFinishList.Count == 0)
		{
			return;
		}

		lock (m_resFinishList)
		{
			// Walking backwards lets RemoveAt drop each item without shifting the ones still to be
			// visited.
			for (int i = m_resFinishList.Count - 1; i >= 0; i--)
			{
				Singleton<ResPackHelper> .instance.UpdateDownLoadTypeByName (m_resFinishList [i]);
				m_resFinishList.RemoveAt (i);
			}
		}
	}

	public void Finish()
	{
		m_state = UpdateState.StateFinish;
		// The version state and the state machine are both set here, whether the update ended by
		// success or after a failed file.
		Singleton<VersionHelper>.instance.state = VersionState.StateResUpdateFinish;
		Singleton<StateMachine>.instance.SetActiveState(Setup.stateGame);
	}

	// 下载CDN资源列表
	private void ApplyFileList()
	{
		// The time query changes on every call, so each request URL is different.
		Httper.instance.Apply (CHelper.cdnUrl + Singleton<VersionHelper>.instance.cdnVersion.resVersion + "?time=" + DateTime.Now.Ticks, OnFileList, Singleton<VersionHelper>.instance.cdnVersion.resVersion, false);
	}
	
	private void OnFileList(byte[] data, object param, bool error)
	{
		if (error || data == null || data.Length == 0)
		{
			Logger.Error("------------ ResUpdateHelper OnFileList error !!!");
			m_state = UpdateState.StateNetAnomaly;
			return;
		}

		string path = CHelper.persistentPathPlatform + param;
		if(File.Exists(path))
		{
			File.Delete(path);
		}

		// Writing to a .tmp file and then renaming means an interrupted write never leaves a
		// partial list at the real path.
		string tmp_path = path + ".tmp";
		FileStream fs = new FileStream(tmp_path, FileMode.Create,FileAccess.Write);
		fs.Write(data, 0, data.Length);
		fs.Close();
		fs.Dispose();

		File.Move(tmp_path, path);
		LoadFileList(path);
	}
	
	private void LoadFileList(string path)
	{
		Singleton<ResPackHelper>.instance.LoadCdnFiles(path, true);
	}

	// 资源准备完成开始下载
	public void BeginDowLoadRes()
	{
		if (Singleton<ResPackHelper>.instance.total == 0)
		{
			Finish();
		}
		else
		{
			DownLoadRes();
		}
	}

	private void DownLoadRes()
	{
		for (int i = 0; i < Singleton<ResPackHelper>.instance.downLoadFiles.Count; i++)
		{
			// The decimal hash is both the URL path on the CDN and the file name saved on disk.
			ApplyResource (Singleton<ResPackHelper>.instance.downLoadFiles [i].ToString ());
		}
	}

	private void ApplyResource(string name)
	{
		Httper.instance.Apply(CHelper.cdnUrlRes + name, OnResource, name, false);
	}

	private void OnResource(byte[] data, object param, bool error)
	{
		// 下载数累加
		Singleton<ResPackHelper>.instance.finish++;

		string name = (string)param;
		// finish was raised before this check, so a failed file still counts. The last response,
		// failed or not, therefore reaches Finish.
		if(error || data==null || data.Length==0)
		{
			Logger.Error ("------------ UpdateState OnResource error !!! name = {0}", name);
			m_state = UpdateState.StateNetAnomaly;
			OnUpdateFinish ();
			return;
		}
		// This adds the byte count of the body actually received, not the size packed in the name.
		Singleton<ResPackHelper>.instance.finishSize += data.Length;

		string path = CHelper.persistentPathPlatform + name;
		SaveResToLocal (data, param, path);

		OnUpdateFinish ();
	}

	private void SaveResToLocal(byte[] data, object param, string path)
	{
		if(File.Exists(path))
		{
			File.Delete(path);
		}

		string tmp_path = path + ".tmp";
		FileStream fs = new FileStream(tmp_path, FileMode.Create,FileAccess.Write);
		fs.Write(data, 0, data.Length);
		fs.Close();
		fs.Dispose();

		File.Move(tmp_path, path);
	}

	private void OnUpdateFinish()
	{
		// 下载完成
		if (Singleton<ResPackHelper>.instance.finish == Singleton<ResPackHelper>.instance.total)
		{
			Finish();
		}
	}
		
	/// <summary>
	/// 下载全部资源
	/// </summary>
	/// <param name="handle">Handle.</param>
	public void DownLoadResByAll(Utility.ObjectHandler handle)
	{
		foreach (KeyValuePair<int, ResPackHelper.ResDownLoadType> pair in Singleton<ResPackHelper>.instance.downLoadTypes) 
		{
			// Every pending type is requested with limited speed and order 0; the same handler is
			// attached to each type.
			DownLoadResByTypeLimitSpeed (pair.Key, handle, true, Setup.defaultDownLoadSpeed);
		}
	}
		
	/// <summary>
	/// 下载全部资源
	/// </summary>
	/// <param name="handle">Handle.</param>
	public void DownLoadResByAllLimitSpeed(Utility.ObjectHandler handle, bool limitSpeed)
	{
		foreach (KeyValuePair<int, ResPackHelper.ResDownLoadType> pair in Singleton<ResPackHelper>.instance.downLoadTypes) 
		{
			DownLoadResByTypeLimitSpeed (pair.Key, handle, limitSpeed, Setup.defaultDownLoadSpeed);
		}
	}

	/// <summary>
	/// 根据类型下载某个模块资源
	/// </summary>
	/// <param name="type">Type.</param>
	public void DownLoadResByType(int type, Utility.ObjectHandler handle, int speed)
	{
		DownLoadResByTypeLimitSpeed (type, handle, true, speed);
	}

	/// <summary>
	/// 根据类型下载某个模块资源
	/// </summary>
	/// <param name="type">Type.</param>
	public void DownLoadResByTypeLimitSpeed(int type, Utility.ObjectHandler handle, bool limitSpeed, int speed)
	{
		// Order 0 is passed when the caller gives no order.
		DownLoadResByTypeLimitSpeedOrder (type, handle, limitSpeed, 0, speed);
	}
		
	/// <summary>
	/// 根据类型下载某个模块资源
	/// </summary>
	/// <param name="type">Type.</param>
	public void DownLoadResByTypeLimitSpeedOrder(int type, Utility.ObjectHandler handle, bool limitSpeed, int order, int speed)
	{
		// 资源已经更新完成
		if (Singleton<ResPackHelper>.instance.CheckResTypeFinish (type))
		{
			return;
		}

		ResPackHelper.ResDownLoadType downType = Singleton<ResPackHelper>.instance.GetDownLoadByType (type);

		if (downType != null)
		{
			if (downType.isDownloading)
			{
				// For a type already in flight, only the handler is replaced and each queued
				// request is rebound to the new speed and order; nothing is requested twice.
				downType.finishHandle = handle;
				for (int j = 0; j < downType.res.Count; j++)
				{
					ResPackHelper.ResDownLoad res = downType.res[j];
					RebindDataByType (res.name.ToString (), limitSpeed, order, speed);
				}
			}
			else
			{
				downType.finishHandle = handle;
				downType.isDownloading = true;
				for (int j = 0; j < downType.res.Count; j++)
				{
					ResPackHelper.ResDownLoad res = downType.res[j];
					ApplyResourceByType (res.name.ToString(), limitSpeed, order, res.size, speed);
				}

				// Counts the files of this type, not their bytes.
				m_downLoadingSize += downType.res.Count;
			}
		}
	}

	public void ApplyResourceByType(string name, bool limitSpeed, int order, long resSize, int speed)
	{
		Singleton<HttperLimitSpeed>.instance.Apply(CHelper.cdnUrlRes + name, OnResourceByType, name, limitSpeed, order, resSize, speed);
	}

	public void RebindDataByType(string name, bool limitSpeed, int order, int speed)
	{
		Singleton<HttperLimitSpeed>.instance.RebindData(CHelper.cdnUrlRes + name, OnResourceByType, limitSpeed, order, speed);
	}

	private void OnResourceByType(byte[] data, object param, bool error)
	{
		// 下载数累加
		Singleton<ResPackHelper>.instance.finish++;

		string name = (string)param;
		if(error || data==null || data.Length==0)
		{
			Logger.Error ("------------ UpdateState OnResource error !!! name = {0}", name);
			// A failed file is never queued in m_resFinishList, so its type's finishCount cannot
			// reach totalCount from this response.
			return;
		}

		SaveToLocalAsync (data, param);
	}

	private void SaveToLocalAsync(byte[] data, object param)
	{
		string name = (string)param;
		string path = CHelper.persistentPathPlatform + name;
		// The write runs in a MultiThreadAsyncOperation callback, which is why m_resFinishList and
		// m_finishSize are touched only under the lock.
		Singleton<MultiThreadAsyncOperation>.instance.Append (path, (object obj)=>
			{
				// A file that already exists is still reported as done, so its type's count can
				// complete.
				if(File.Exists(path))
				{
					lock (m_resFinishList)
					{
						m_resFinishList.Add (Int64.Parse (name));
						m_finishSize += 1;
					}
					return;
				}

				string tmp_path = path + ".tmp";
				FileStream fs = new FileStream(tmp_path, FileMode.Create,FileAccess.Write);
				fs.Write(data, 0, data.Length);
				fs.Close();
				fs.Dispose();

				File.Move(tmp_path, path);
				lock (m_resFinishList)
				{
					m_resFinishList.Add (Int64.Parse (name));
					m_finishSize += 1;
				}
			}, param);
	}

	/// <summary>
	/// 直接下载资源
	/// </summary>
	/// <param name="type">Type.</param>
	public void DownLoadResDirect(int type, Utility.ObjectHandler handle)
	{
		// 资源已经更新完成
		if (Singleton<ResPackHelper>.instance.CheckResTypeFinish (type))
		{
			return;
		}

		ResPackHelper.ResDownLoadType downType = Singleton<ResPackHelper>.instance.GetDownLoadByType (type);

		if (downType != null)
		{
			downType.finishHandle = handle;
			downType.isDownloading = true;

			for (int j = 0; j < downType.res.Count; j++)
			{
				ResPackHelper.ResDownLoad res = downType.res[j];

				string name = res.name.ToString ();

				if (downType.isDownloading)
				{
					// The flag was set just above, so each file's limited-speed request is rebound
					// to ignoreDownLoadIndex and maxDownLoadSpeed before the direct fetch.
					RebindDataByType (name, true, Setup.ignoreDownLoadIndex, Setup.maxDownLoadSpeed);
				}

				// 文件已存在不下载
				if (Singleton<ResourceCenter>.instance.CheckFileExist (Singleton<ResourceCenter>.instance.GetFilePath (name), name))
				{
					continue;
				}

				// Files already on disk are skipped; the rest are fetched at once through Httper,
				// outside the speed limiter.
				Httper.instance.Apply(CHelper.cdnUrlRes + name, OnResourceDirect, name, false);
			}
		}
	}

	private void OnResourceDirect(byte[] data, object param, bool error)
	{
		string name = (string)param;
		if(error || data==null || data.Length==0)
		{
			Logger.Error ("------------ UpdateState OnResource error !!! name = {0}", name);
			return;
		}

		string path = CHelper.persistentPathPlatform + name;
		SaveResToLocal (data, param, path);

		// Queuing the name lets Update credit it to its type. Unlike the other handlers, this one
		// does not raise finish.
		m_resFinishList.Add (Int64.Parse (name));
	}

	/// <summary>
	/// 重新请求资源重复下载处理。
	/// </summary>
	/// <param name="data">Data.</param>
	/// <param name="param">Parameter.</param>
	/// <param name="error">If set to <c>true</c> error.</param>
	private void OnReDownLoadRes(byte[] data, object param, bool error)
	{
		string name = (string)param;

		if(error || data==null || data.Length==0)
		{
			Logger.Error ("------------ OnReDownLoadRes error !!! name = {0}", name);
			return;
		}

		string path = CHelper.persistentPathPlatform + name;
		SaveResToLocal (data, param, path);

		if (m_reDownLoad.ContainsKey (name) && m_reDownLoad [name] != null)
		{
			// The handler gets the saved path and is then dropped. On a failed response it stays
			// registered until the next ReDownLoadRes for the name.
			m_reDownLoad [name] (path);
			m_reDownLoad.Remove (name);
		}
	}

	private Dictionary<string, Utility.ObjectHandler> m_reDownLoad = new Dictionary<string, Utility.ObjectHandler>();

	public void ReDownLoadRes(string name, Utility.ObjectHandler handle)
	{
		// Only one handler is kept per name, so a second request for the same file replaces the
		// earlier handler.
		if (!m_reDownLoad.ContainsKey (name))
		{
			m_reDownLoad.Add (name, handle);
		}
		else
		{
			m_reDownLoad [name] = handle;
		}

		Logger.Error ("----------- ReDownLoadRes name = {0}", name);

		Httper.instance.Apply(CHelper.cdnUrlRes + name, OnReDownLoadRes, name, false);
	}
}
