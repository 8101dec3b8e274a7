/*
 * Tracks which resource files the game has and which it must download, using two maps from a
 * file's crc to a packed hash. One map comes from the list shipped in the package and the other
 * from the CDN list. Each hash carries its resource type in its low 6 bits and its size in bits 6
 * to 31. Files of type 0 go into a flat list for the blocking update, and every other type is
 * grouped into a ResDownLoadType for later background fetches. Completed types are kept as a
 * 64-bit mask stored under one saved key and reloaded by LoadFinishUpdateType. LoadResourcesFiles
 * must run before LoadCdnFiles so the package map is filled when the CDN list is checked.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

public class ResPackHelper : Singleton<ResPackHelper>
{
	private const int ms_bitOffset = 32;
	private const int ms_bitOffsetSize = 6;
	private int m_total;
	private int m_finish;
	private long m_down_load_size;
	private long m_finish_size;
	/// <summary>
	/// Filled only by LoadCdnFiles; GetFileCrcName reads it instead of the package map while
	/// GameSetup.updateRes is set.
	/// </summary>
	private Dictionary<int, long> m_cdn_files = new Dictionary<int, long>();
	private Dictionary<int, long> m_package_files = new Dictionary<int, long>();
	/// <summary>
	/// Hashes of type-0 files that are missing both from the package and from disk; ResUpdateHelper
	/// fetches exactly these before the game starts.
	/// </summary>
	private List<long> m_down_load_files = new List<long>();

	/// <summary>
	/// Types already fully downloaded, in the order they were added; SaveFinishUpdateType rebuilds
	/// the saved bitmask from this list.
	/// </summary>
	private volatile List<int> m_finish_downLoad_type = new List<int>();
	/// <summary>
	/// Pending background downloads keyed by type; FinishDownLoadType and SetFinishDownLoadType
	/// remove an entry once that type is complete.
	/// </summary>
	private volatile Dictionary<int, ResDownLoadType> m_downLoad_types = new Dictionary<int, ResDownLoadType>();
	private string m_saveResUpdateType = "ResUpdateType";

	public struct ResDownLoad
	{
		public int resType;
		/// <summary>
		/// Packed hash, the same value used as the CDN file name and local file name.
		/// </summary>
		public long name;
		public int size;
	}

	public class ResDownLoadType
	{
		public List<ResDownLoad> res;
		public int totalSize;
		public int finishSize;
		public int totalCount;
		public int finishCount;
		public bool isDownloading;
		/// <summary>
		/// Called with the type id once every file of the type has been credited.
		/// </summary>
		public Utility.ObjectHandler finishHandle;
	}

	// 下载列表
	public List<long> downLoadFiles 
	{
		get{ return m_down_load_files; }
	}
	// 总共需要下载
	public int total
	{
		get{ return m_total; }
	}
	// 已经下载多少
	public int finish
	{
		get{ return m_finish; }
		set{ m_finish = value; }
	}
	// 下载文件的总大小
	public long downLoadSize
	{
		get{ return m_down_load_size; }
	}
	// 已经下载的大小
	public long finishSize
	{
		get{ return m_finish_size; }
		set{ m_finish_size = value; }
	}

	public Dictionary<int, ResDownLoadType> downLoadTypes
	{
		get{ return m_downLoad_types; }
	}

	/// <summary>
	/// 读取已经加载完成的类型资源
	/// </summary>
	public void LoadFinishUpdateType()
	{
		m_finish_downLoad_type.Clear ();
		string savedFlags = PlayerPrefs.GetString (m_saveResUpdateType);
		if (!string.IsNullOrEmpty (savedFlags))
		{
			// Int64.Parse throws on a non-numeric saved value. Example: "10" is binary 1010, so
			// types 1 and 3 are loaded as finished.
			long finishedFlags = Int64.Parse(savedFlags);

			for (int i = 0; i < 8 * 8; i++)  
			{
				long checkNum = 1L << i;

				if ((finishedFlags & checkNum) != 0)  
				{  
					finishedFlags -= checkNum;
					m_finish_downLoad_type.Add (i);
				}  
			}
		}
	}

	/// <summary>
	/// 保存结束资源类型信息
	/// </summary>
	/// <param name="type">Type.</param>
	public void SaveFinishUpdateType(int type)
	{
		if (m_finish_downLoad_type.Contains (type))
		{
			return;
		}

		long finishedFlags = 0L;
		m_finish_downLoad_type.Add (type);
		for (int i = 0; i < m_finish_downLoad_type.Count; i++)
		{
			// The Contains guard above keeps the entries distinct, so adding powers of two equals
			// OR-ing them. C# masks a long shift count to 6 bits, so only types 0 to 63 round-trip
			// through the saved mask.
			finishedFlags += 1L << m_finish_downLoad_type [i];
		}

		Utility.SaveToLocal (m_saveResUpdateType, finishedFlags.ToString());
	}
	/// <summary>
	/// 检查类型是否已下载
	/// </summary>
	/// <returns><c>true</c>, if res type finish was checked, <c>false</c> otherwise.</returns>
	/// <param name="type">Type.</param>
	public bool CheckResTypeFinish(int type)
	{
		for (int i = 0; i < m_finish_downLoad_type.Count; i++)
		{
			if (m_finish_downLoad_type [i] == type)
			{
				return true;
			}
		}
		return false;
	}

	public int GetDownLoadSizeByType(int type)
	{
		// A type in the finished mask reports 0 even if an entry for it still exists in
		// m_downLoad_types.
		if (CheckResTypeFinish (type))
		{
			return 0;
		}

		if (!m_downLoad_types.ContainsKey (type))
		{
			return 0;
		}
		return m_downLoad_types[type].totalSize;
	}

	/// <summary>
	/// 获取下载类型资源完成大小
	/// </summary>
	/// <returns>The finish down load size by type.</returns>
	/// <param name="type">Type.</param>
	public int GetFinishDownLoadSizeByType(int type)
	{
		if (CheckResTypeFinish (type))
		{
			return 0;
		}

		if (!m_downLoad_types.ContainsKey (type))
		{
			return 0;
		}
		return m_downLoad_types[type].finishSize;
	}

	/// <summary>
	/// 获取下载类型所有资源
	/// </summary>
	/// <returns>The down load by type.</returns>
	/// <param name="type">Type.</param>
	public ResDownLoadType GetDownLoadByType(int type)
	{
		if (m_downLoad_types.ContainsKey (type))
		{
			return m_downLoad_types[type];
		}
		return null;
	}

	/// <summary>
	/// 更新类型资源下载状态
	/// </summary>
	/// <param name="name">Name.</param>
	public void UpdateDownLoadTypeByName(long name)
	{
		// The type and size are decoded from the name itself, so a name queued by
		// ResUpdateHelper.Update needs no lookup.
		int type = GetResType (name);
		int size = GetResSize (name);

		if (m_downLoad_types.ContainsKey (type))
		{
			m_downLoad_types [type].finishCount++;
			m_downLoad_types [type].finishSize += size;

			// Once the count matches, the entry is removed, so later reports of the same type fall
			// through the ContainsKey check and change nothing.
			if (m_downLoad_types [type].finishCount == m_downLoad_types [type].totalCount)
			{
				FinishDownLoadType (type);
			}
		}
	}

	/// <summary>
	/// 保存类型资源下载完成
	/// </summary>
	/// <param name="type">Type.</param>
	public void FinishDownLoadType(int type)
	{
		// The mask is saved before the entry is removed and before the callback runs, so a handler
		// that calls CheckResTypeFinish already sees true.
		SaveFinishUpdateType (type);

		// The indexer throws KeyNotFoundException for a type with no entry; SetFinishDownLoadType
		// is the tolerant variant.
		ResDownLoadType downLoadType = m_downLoad_types [type];
		m_downLoad_types.Remove (type);
		downLoadType.isDownloading = false;
		if (downLoadType.finishHandle != null)
		{
			downLoadType.finishHandle (type);
		}
	}

	/// <summary>
	/// 获取资源类型
	/// </summary>
	/// <returns>The res type.</returns>
	/// <param name="name">Name.</param>
	public int GetResType(long name)
	{
		// Example: name 4101 (0x1005) gives 0x1005 & 0x3f = 5.
		return (int)(name & 0x3f);
	}

	/// <summary>
	/// 获取资源大小
	/// </summary>
	/// <returns>The res size.</returns>
	/// <param name="name">Name.</param>
	public int GetResSize(long name)
	{
		// Example: name 4101 (0x1005) masks to 0x1000, and 0x1000 >> 6 gives a size of 64. The
		// mask stops at bit 31, so the result always fits in an int.
		return (int)((name & 0xFFFFFFC0L) >> ms_bitOffsetSize);
	}

	/// <summary>
	/// 加载包内资源
	/// </summary>
	public void LoadResourcesFiles()
	{
		// The package's own list is a TextAsset named after the package resVersion number.
		string name = Singleton<VersionHelper>.instance.apkVersion.resVersion.ToString ();

		TextAsset text = Resources.Load (name) as TextAsset;

		MemoryStream ms = new MemoryStream (text.bytes);
		BinaryReader br = new BinaryReader (ms);

		ReadFiles (br, m_package_files, false);

		br.Close ();
		ms.Close ();
	}
		
	/// <summary>
	/// 加载CdnFileList
	/// </summary>
	public void LoadCdnFiles(string path, bool checkUpdate)
	{
		FileStream fs = new FileStream(path,FileMode.Open,FileAccess.Read);

		BinaryReader br = new BinaryReader(fs);

		try
		{
			ReadFiles (br, m_cdn_files, checkUpdate);
		}
		finally
		{
			br.Close();
			fs.Close();
		}
	}

	public void ReadFiles(BinaryReader br, Dictionary<int, long> dic, bool checkUpdate)
	{
		dic.Clear ();

		if (checkUpdate)
		{
			m_down_load_files.Clear ();
			m_downLoad_types.Clear ();
		}

		// The stream is an int32 count followed by that many pairs of int32 crc and int64 hash. A
		// repeated crc makes Dictionary.Add throw.
		int len = br.ReadInt32();
		for (int i=0; i<len; ++i)
		{
			int crc = br.ReadInt32();
			long hash = br.ReadInt64();
			dic.Add(crc, hash);

			// A file needs downloading only if its hash is in neither the package list nor the
			// persistent folder, where files are named by the decimal hash.
			if (checkUpdate && !m_package_files.ContainsValue(hash) && !File.Exists(CHelper.persistentPathPlatform + hash))
			{
				int type = GetResType(hash);
				if (type == 0)
				{
					m_down_load_files.Add(hash);
					// m_down_load_size is not reset in this method; only Clear zeroes it.
					m_down_load_size += ((hash & 0xFFFFFFC0L) >> ms_bitOffsetSize);
				}
				// types above 0 are not downloaded during the update: kept per type for the background downloads
				else
				{
					if (!m_downLoad_types.ContainsKey(type))
					{
						m_downLoad_types.Add(type, new ResDownLoadType { res = new List<ResDownLoad>() });
					}
					m_downLoad_types[type].res.Add(new ResDownLoad { resType = type, name = hash, size = GetResSize(hash) });
					m_downLoad_types[type].totalSize += GetResSize(hash);
					m_downLoad_types[type].totalCount++;
				}
			}
		}

		if (checkUpdate)
		{
			m_total = m_down_load_files.Count;
			m_finish = 0;
			m_finish_size = 0;

			// The counters are reset before this call because BeginDowLoadRes reads total to
			// decide whether to finish at once.
			Singleton<ResUpdateHelper>.instance.BeginDowLoadRes();
		}
	}

	/// <summary>
	/// 获取资源名
	/// </summary>
	/// <returns>The file name.</returns>
	/// <param name="crc">Crc.</param>
	public string GetFileName(int crc)
	{
		return GetFileCrcName (crc).ToString ();
	}

	/// <summary>
	/// 获取资源CRC名
	/// </summary>
	/// <returns>The file crc name.</returns>
	/// <param name="crc">Crc.</param>
	public long GetFileCrcName(int crc)
	{
		long hash = crc;
		if (Singleton<GameSetup>.instance.updateRes)
		{
			// On a miss, TryGetValue writes 0 to hash, so an unknown crc yields 0 rather than the
			// crc itself.
			m_cdn_files.TryGetValue (crc, out hash);
		}
		else
		{
			m_package_files.TryGetValue (crc, out hash);
		}
		return hash;
	}

	/// <summary>
	/// 检查是否在包内
	/// </summary>
	/// <returns><c>true</c>, if file in package was checked, <c>false</c> otherwise.</returns>
	/// <param name="crc">Crc.</param>
	public bool CheckFileInPackage(int crc)
	{
		long hash = GetFileCrcName (crc);

		// ContainsValue scans every entry. Two crcs mapped to the same hash count as one packaged
		// file.
		if (m_package_files.ContainsValue (hash))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// 清空数据
	/// </summary>
	public void Clear()
	{
		// The CDN map, the pending types and the finished-type list are left intact.
		m_package_files.Clear ();
		m_down_load_files.Clear ();

		m_total = 0;
		m_finish = 0;
		m_down_load_size = 0;
		m_finish_size = 0;
	}

	/// <summary>
	/// 获取正在下载资源总数
	/// </summary>
	/// <returns>The down loading total count.</returns>
	public int GetDownLoadingTotalCount()
	{
		int count = 0;

		// Types not flagged isDownloading are skipped. Finished types have already been removed
		// from the map, so they never count.
		Dictionary<int, ResDownLoadType>.Enumerator em = m_downLoad_types.GetEnumerator ();
		while (em.MoveNext ())
		{
			if (em.Current.Value.isDownloading)
			{
				count += em.Current.Value.totalCount;
			}
		}
		return count;
	}

	/// <summary>
	/// 获取正在下载完成资源总数
	/// </summary>
	/// <returns>The down loading finish total count.</returns>
	public int GetDownLoadingFinishTotalCount()
	{
		int count = 0;

		Dictionary<int, ResDownLoadType>.Enumerator em = m_downLoad_types.GetEnumerator ();
		while (em.MoveNext ())
		{
			if (em.Current.Value.isDownloading)
			{
				count += em.Current.Value.finishCount;
			}
		}
		return count;
	}

	/// <summary>
	/// 检查是否正在下载
	/// </summary>
	/// <returns><c>true</c>, if is down loading was checked, <c>false</c> otherwise.</returns>
	public bool CheckIsDownLoading(int type)
	{
		if (m_downLoad_types.ContainsKey (type) && m_downLoad_types[type] != null)
		{
			return m_downLoad_types [type].isDownloading;
		}
		return false;
	}

	/// <summary>
	/// 获取正在下载资源类型总数
	/// </summary>
	/// <returns>The down loading res type number.</returns>
	public int GetDownLoadingResTypeNum()
	{
		int count = 0;

		Dictionary<int, ResDownLoadType>.Enumerator em = m_downLoad_types.GetEnumerator ();
		while (em.MoveNext ())
		{
			if (em.Current.Value.isDownloading)
			{
				count += 1;
			}
		}
		return count;
	}

	/// <summary>
	/// 保存下载资源完成类型
	/// </summary>
	/// <param name="type">Type.</param>
	public void SetFinishDownLoadType(int type)
	{
		// Unlike FinishDownLoadType, this tolerates a missing entry and calls no finishHandle.
		SaveFinishUpdateType (type);

		if (m_downLoad_types.ContainsKey (type))
		{
			ResDownLoadType downLoadType = m_downLoad_types [type];
			m_downLoad_types.Remove (type);
			if (downLoadType != null) 
			{
				downLoadType.isDownloading = false;
			}
		}
	}
}
