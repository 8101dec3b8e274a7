using UnityEngine;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// The code (data) file lists: the packaged one (Resources "codeVersion") and the CDN one; a name's
/// crc gives the file's hash, under which the file is stored.
/// </summary>
public class CodePackHelper : Singleton<CodePackHelper>
{
	private int m_finish;
	private Dictionary<int, long> m_package_files = new Dictionary<int, long>();
	private Dictionary<int, long> m_cdn_files = new Dictionary<int, long>();
	private List<long> m_down_load_files = new List<long>();

	// download list
	public List<long> downLoadFiles
	{
		get { return m_down_load_files; }
	}
	// files to download
	public int total
	{
		get { return m_down_load_files.Count; }
	}
	// files downloaded
	public int finish
	{
		get { return m_finish; }
		set { m_finish = value; }
	}

	/// <summary>
	/// The packaged code list.
	/// </summary>
	public void LoadResourcesFiles()
	{
		m_cdn_files.Clear ();
		m_down_load_files.Clear ();
		m_finish = 0;

		string name = Singleton<VersionHelper>.instance.apkVersion.codeVersion.ToString ();
		TextAsset text = Resources.Load (name) as TextAsset;
		ReadFiles (text.bytes, m_package_files);
	}

	/// <summary>
	/// The CDN code list: files neither packaged nor downloaded yet go to the download list.
	/// </summary>
	public void LoadCdnFiles(string path)
	{
		ReadFiles (File.ReadAllBytes (path), m_cdn_files);

		m_down_load_files.Clear ();
		m_finish = 0;
		foreach (long hash in m_cdn_files.Values)
		{
			if (!m_package_files.ContainsValue (hash) && !File.Exists (CHelper.persistentPathPlatform + hash))
			{
				m_down_load_files.Add (hash);
			}
		}
	}

	private static void ReadFiles(byte[] data, Dictionary<int, long> dic)
	{
		dic.Clear ();
		BinaryReader br = new BinaryReader (new MemoryStream (data));
		int len = br.ReadInt32 ();
		for (int i = 0; i < len; ++i)
		{
			int crc = br.ReadInt32 ();
			dic[crc] = br.ReadInt64 ();
		}
		br.Close ();
	}

	/// <summary>
	/// The hash name of a file, from the CDN list once there is one.
	/// </summary>
	public string GetFileName(int crc)
	{
		long hash;
		(m_cdn_files.Count > 0 ? m_cdn_files : m_package_files).TryGetValue (crc, out hash);
		return hash.ToString ();
	}
}
