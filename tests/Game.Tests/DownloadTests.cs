/*
 * Serves generated files from a temporary directory through a separate server process, collects
 * the hash of every /res/ GET from the server's error output and points the game settings at that
 * server. Each test writes files, reads a CDN list naming them, starts downloads through
 * ResUpdateHelper and pumps frames through Host until the callbacks fire. It then checks the local
 * copies, the counters, the request order and the saved ResUpdateType. Constructor and Dispose
 * both clear ResUpdateType and reload it, so no test starts with types already finished.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Background downloads by type from a CDN stand-in of the test's own (python's http.server, whose
/// request log shows what was fetched, in order), after ResPackHelper read a CDN list naming the files.
/// </summary>
[Collection("Engine")]
public class DownloadTests : IDisposable
{
	readonly string m_dir = TestEnv.TempDir();
	readonly List<long> m_hashes = new List<long>();
	readonly List<string> m_requests = new List<string>();
	readonly Process m_cdn;
	readonly ResPackHelper m_pack = ResPackHelper.instance;
	readonly ResUpdateHelper m_update = ResUpdateHelper.instance;

	public DownloadTests()
	{
		TestEnv.Boot();
		Directory.CreateDirectory(Path.Combine(m_dir, "res"));
		string url;
		m_cdn = TestProcess.Serve(m_dir, out url);
		// The handler runs on another thread, hence the lock. The hash is printed as a signed
		// long, so it can be negative.
		m_cdn.ErrorDataReceived += (s, e) =>
		{
			Match m = Regex.Match(e.Data ?? "", "\"GET /res/(-?\\d+)");
			if (m.Success) lock (m_requests) m_requests.Add(m.Groups[1].Value);
		};
		TestBundles.Settings("cdnUrl=" + url);
		Utility.SaveToLocal("ResUpdateType", "");
		m_pack.LoadFinishUpdateType();
	}

	public void Dispose()
	{
		m_cdn.Kill();
		m_cdn.Dispose();
		GameSetup.instance.Load();
		m_hashes.ForEach(h => File.Delete(Local(h)));
		Utility.SaveToLocal("ResUpdateType", "");
		m_pack.LoadFinishUpdateType();
		m_pack.downLoadTypes.Clear();
	}

	static string Local(long hash) => CHelper.persistentPathPlatform + hash;

	List<string> Requests()
	{
		lock (m_requests) return m_requests.ToList();
	}

	// a file of the given type and size on the CDN
	long Add(int type, int size)
	{
		// PadRight never shortens, so sizes under 32 still write the full 32-character GUID.
		string text = Guid.NewGuid().ToString("N").PadRight(size, '.');
		// CRC of the content in the top 32 bits, size from bit 6, type in the low 6 bits: type 1
		// with size 100 gives crc << 32 | 6400 | 1.
		long hash = ((long)Crc.GetCrc(text) << 32) | ((long)size << 6) | (long)type;
		File.WriteAllText(Path.Combine(m_dir, "res", hash.ToString()), text);
		m_hashes.Add(hash);
		return hash;
	}

	[Fact]
	public void ByTypeFetchesCountsAndSavesTheTypeOnce()
	{
		long a = Add(1, 100), b = Add(1, 60), c = Add(2, 40);
		TestEnv.ReadCdnList(a, b, c);
		ResPackHelper.ResDownLoadType one = m_pack.downLoadTypes[1];
		// These are baselines, because the singletons' counters carry over from earlier tests, so
		// only the change is checked.
		int files = m_update.finishSize, finish = m_pack.finish, downloading = m_update.donwLoadingSize;
		List<object> done = new List<object>();

		m_update.DownLoadResByType(1, t => done.Add(t), Setup.maxDownLoadSpeed);
		Assert.True(one.isDownloading);
		Assert.True(Host.RunUntil(() => done.Count > 0));
		Host.RunFrames(5);

		Assert.Equal(new object[] { 1 }, done);
		Assert.Equal(File.ReadAllBytes(Path.Combine(m_dir, "res", a.ToString())), File.ReadAllBytes(Local(a)));
		Assert.True(File.Exists(Local(b)));
		Assert.False(File.Exists(Local(c)));
		Assert.Equal(new[] { files + 2, finish + 2, downloading + 2 }, new[] { m_update.finishSize, m_pack.finish, m_update.donwLoadingSize });
		Assert.Equal(new[] { 2, 160 }, new[] { one.finishCount, one.finishSize });
		Assert.False(one.isDownloading);
		Assert.False(m_pack.downLoadTypes.ContainsKey(1));
		// This is consistent with one bit per finished type: type 1 alone gives 2, and with type 2
		// as well it gives 6 (2 + 4).
		Assert.Equal("2", PlayerPrefs.GetString("ResUpdateType"));
		m_pack.LoadFinishUpdateType();
		Assert.True(m_pack.CheckResTypeFinish(1));

		// type 1's files gone and the list read anew: type 1 stays finished, all fetches type 2 only
		File.Delete(Local(a));
		File.Delete(Local(b));
		TestEnv.ReadCdnList(a, b, c);
		m_update.DownLoadResByType(1, t => done.Add(t), Setup.maxDownLoadSpeed);
		// The unchanged count shows that a finished type starts no new download even after its
		// files are gone.
		Assert.Equal(downloading + 2, m_update.donwLoadingSize);
		m_update.DownLoadResByAll(t => done.Add(t));
		Assert.True(Host.RunUntil(() => done.Count > 1));
		Host.RunFrames(5);

		Assert.Equal(new object[] { 1, 2 }, done);
		Assert.True(File.Exists(Local(c)));
		Assert.False(File.Exists(Local(a)));
		Assert.Equal("6", PlayerPrefs.GetString("ResUpdateType"));
	}

	[Fact]
	public void LowerOrderFirstIgnoredSkippedAndSpeedLimited()
	{
		long slow = Add(3, 2048), a1 = Add(4, 50), a2 = Add(4, 50), b1 = Add(5, 50), b2 = Add(5, 50), ignored = Add(6, 50), rebound = Add(7, 50);
		TestEnv.ReadCdnList(slow, a1, a2, b1, b2, ignored, rebound);
		List<object> done = new List<object>();
		long slowMs = 0;
		Stopwatch watch = Stopwatch.StartNew();

		m_update.DownLoadResByType(3, t => { slowMs = watch.ElapsedMilliseconds; done.Add(t); }, 1);
		m_update.DownLoadResByTypeLimitSpeedOrder(4, t => done.Add(t), false, 5, 0);
		m_update.DownLoadResByTypeLimitSpeedOrder(5, t => done.Add(t), false, 2, 0);
		HttperLimitSpeed.instance.AddIgnoreFiles(ignored.ToString());
		m_update.DownLoadResByTypeLimitSpeedOrder(6, t => done.Add(t), false, 1, 0);
		m_update.DownLoadResByTypeLimitSpeedOrder(7, t => done.Add(t), false, 1, 0);
		// The second call, at the ignore index, keeps rebound from being fetched, as the last
		// check shows.
		m_update.DownLoadResByTypeLimitSpeedOrder(7, t => done.Add(t), false, Setup.ignoreDownLoadIndex, 0);
		Assert.True(Host.RunUntil(() => done.Contains(4) && done.Contains(5)));
		// Log lines arrive asynchronously, so this waits for the fifth one, and the 40 frames
		// after it leave room for any request that should not happen.
		Host.RunUntil(() => Requests().Count > 4, 200);
		Host.RunFrames(40);

		Assert.Equal(new object[] { 3, 4, 5 }, done.OrderBy(t => (int)t));
		// Type 3 was started directly, so it goes first. Order 2 (type 5) comes before order 5
		// (type 4), and neither type 6's ignored file nor type 7's file appears.
		Assert.Equal(new[] { slow, b1, b2, a1, a2 }.Select(h => h.ToString()), Requests());
		Assert.False(File.Exists(Local(ignored)));
		Assert.False(File.Exists(Local(rebound)));
		// 2 KB at 1 KB/s
		Assert.InRange(slowMs, 1900, 4000);
	}
}
