/*
 * Checks start-up, the version check and code and resource updates by running separate Player
 * processes. Each process gets a generated data directory that points at a CDN, which is served by
 * a process of its own, and each test checks the log text and the files written to the persistent
 * res directory. The other tests boot the engine in process to check how encrypted data files are
 * loaded and how optional resource download types are tracked. Every served CDN process is killed
 * in a finally block, so a failed assertion does not leave it running.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using RC4Crypto;
using UnityEngine;
using Xunit;

/// <summary>
/// Start-up, version check, code and resource update through fresh Player processes (each with a
/// CDN stand-in of its own), and the encrypted data files and update bookkeeping in process.
/// </summary>
[Collection("Engine")]
public class UpdateTests
{
	/// <summary>
	/// Number of frames each Player run gets; the update and game-entry lines asserted below must
	/// be logged within this many frames.
	/// </summary>
	const int Frames = 400;

	static string Run(string persistent, string cdnUrl, params string[] lines)
	{
		// The CDN address and an empty serverHost are appended after the test's own config lines
		// before the data directory is built.
		string data = TestEnv.DataDir(lines.Concat(new[] { "cdnUrl=" + cdnUrl, "serverHost=" }).ToArray());
		return TestEnv.RunPlayer(data, persistent, Frames);
	}

	static List<long> Hashes(string path)
	{
		// List layout: an Int32 count, then for each entry an Int32 that is skipped and an Int64
		// hash that is kept, so a count of 2 yields two longs.
		BinaryReader br = new BinaryReader(new MemoryStream(File.ReadAllBytes(path)));
		return Enumerable.Range(0, br.ReadInt32()).Select(i => { br.ReadInt32(); return br.ReadInt64(); }).ToList();
	}

	// hashes of a CDN list that the package list lacks
	static IEnumerable<long> New(string cdnList, string packageList)
	{
		List<long> package = Hashes(Path.Combine(TestEnv.Src, "Resources", packageList + ".bytes"));
		// The package list comes from Resources/<name>.bytes in the source tree and the CDN list
		// from stubs/cdn/<name>; the result keeps the CDN list's order.
		return Hashes(Path.Combine(TestEnv.Root, "stubs", "cdn", cdnList)).Where(h => !package.Contains(h));
	}

	static Dictionary<string, DateTime> Files(string dir)
	{
		// Maps each file name to its UTC write time, so comparing two snapshots catches added or
		// removed files and files that were rewritten.
		return Directory.GetFiles(dir).ToDictionary(f => Path.GetFileName(f), f => File.GetLastWriteTimeUtc(f));
	}

	[Fact]
	public void BothFlagsOffGoStraightToTheGame()
	{
		string persistent = TestEnv.TempDir();
		// Nothing listens on the free port, but with both flags off the CDN is never contacted.
		string log = Run(persistent, "http://127.0.0.1:" + TestProcess.FreePort() + "/", "updateCode=false", "updateRes=false");

		Assert.Contains("GameState OnEnter", log);
		Assert.Contains("LuaMain Main", log);
		Assert.DoesNotContain("UpdateCodeAndResources", log);
		Assert.Empty(Directory.GetFiles(Path.Combine(persistent, "res")));
	}

	[Fact]
	public void NewerMinorVersionDownloadsChangedFilesOnce()
	{
		string url;
		Process cdn = TestProcess.Serve(Path.Combine(TestEnv.Root, "stubs", "cdn"), out url);
		try
		{
			string persistent = TestEnv.TempDir();
			string res = Path.Combine(persistent, "res");
			string log = Run(persistent, url);

			Assert.Contains("UpdateCodeAndResources: updating code", log);
			Assert.Contains("UpdateCodeAndResources: updating resources", log);
			Assert.Contains("GameState OnEnter", log);
			Assert.Contains("LuaMain Main", log);
			// the CDN lists, the changed code file and the base (type 0) resource files; the CDN's
			// files of types 1 and 2 wait for the background downloads
			List<long> resources = New("101", "100").ToList();
			// The low 6 bits of a hash hold the resource type (see Hash below), and list 101 must
			// add files of types 0, 1 and 2.
			Assert.Equal(new[] { 0, 1, 2 }, resources.Select(h => (int)(h & 0x3f)).Distinct().OrderBy(t => t));
			// Files are named by their decimal hash: new code hashes from 201 over 200, new type-0
			// resources, and the two list files themselves.
			IEnumerable<string> expected = New("201", "200").Concat(resources.Where(h => (h & 0x3f) == 0))
				.Select(h => h.ToString()).Concat(new[] { "101", "201" });
			Dictionary<string, DateTime> files = Files(res);
			Assert.Equal(expected.OrderBy(s => s), files.Keys.OrderBy(s => s));

			// Second run on the same persistent directory.
			string second = Run(persistent, url);

			Assert.Contains("LuaZipHelper: Lua already unpacked, skip", second);
			Assert.Contains("LuaMain Main", second);
			// Dictionary equality compares names and write times, so any re-download would change
			// a timestamp and fail here.
			Assert.Equal(files, Files(res));
		}
		finally
		{
			cdn.Kill();
		}
	}

	[Fact]
	public void OtherMajorVersionAsksForTheAppUpdate()
	{
		string dir = TestEnv.TempDir();
		// Generates a CDN tree whose major version is 2.
		ProcessStartInfo info = new ProcessStartInfo("python3", "src/make_data.py --cdn-major 2 " + dir);
		info.WorkingDirectory = TestEnv.Root;
		Process.Start(info).WaitForExit();
		string url;
		Process cdn = TestProcess.Serve(dir, out url);
		try
		{
			string log = Run(TestEnv.TempDir(), url);

			Assert.Contains("UpdateCodeAndResources: a new version of the app is out, please update the app", log);
			Assert.DoesNotContain("GameState OnEnter", log);
		}
		finally
		{
			cdn.Kill();
		}
	}

	[Fact]
	public void AResourceMissingOnTheCdnIsLoggedAndTheUpdateEnds()
	{
		string dir = TestEnv.TempDir();
		ProcessStartInfo info = new ProcessStartInfo("python3", "src/make_data.py " + dir);
		info.WorkingDirectory = TestEnv.Root;
		Process.Start(info).WaitForExit();
		// A type-0 file is fetched during start-up, so deleting it from the served copy makes that
		// download fail.
		long missing = New("101", "100").First(h => (h & 0x3f) == 0);
		File.Delete(Path.Combine(dir, "res", missing.ToString()));
		string url;
		Process cdn = TestProcess.Serve(dir, out url);
		try
		{
			string log = Run(TestEnv.TempDir(), url);

			Assert.Contains("UpdateState OnResource error !!! name = " + missing, log);
			// The update ends after the error and the game is still entered.
			Assert.Contains("GameState OnEnter", log);
		}
		finally
		{
			cdn.Kill();
		}
	}

	[Fact]
	public void NoCdnShowsTheNetworkError()
	{
		// Nothing listens on the free port, so the version check cannot reach the CDN.
		string log = Run(TestEnv.TempDir(), "http://127.0.0.1:" + TestProcess.FreePort() + "/");

		Assert.Contains("UpdateCodeAndResources: network error, please check the connection", log);
		Assert.DoesNotContain("GameState OnEnter", log);
	}

	[Fact]
	public void DataFilesAreDecryptedFromThePackageOrTheDownloadedCopy()
	{
		TestEnv.Boot();
		// A listed path is decrypted to its text; an unlisted path gives an empty string instead
		// of throwing.
		Assert.Equal("name=demo\nversion=1\n", ResourceCenter.instance.LoadFileAsString("config/gameconfig.txt"));
		Assert.Equal("", ResourceCenter.instance.LoadFileAsString("config/unlisted.txt"));

		// The downloaded copy's path is the persistent platform directory plus the file name for
		// the CRC of "gameconfig".
		string path = CHelper.persistentPathPlatform + CodePackHelper.instance.GetFileName(Crc.GetCrc("gameconfig"));
		byte[] plain = Encoding.UTF8.GetBytes("name=demo\nversion=2\n");
		// The stored bytes are made with DecryptEx and the secret key; the asserts below rely on
		// loading the file giving the plain bytes back.
		File.WriteAllBytes(path, RC4.DecryptEx(plain, ResourceCenter.secretKey));
		try
		{
			// The downloaded version=2 copy is returned instead of the packaged version=1 one.
			Assert.Equal(plain, ResourceCenter.instance.LoadFile("gameconfig"));
			Assert.Equal(plain, ResourceCenter.ReadFile(path));
		}
		finally
		{
			// Deleted so later tests see the packaged file again.
			File.Delete(path);
		}
	}

	static long Hash(int contentCrc, int size, int type)
	{
		// Bits 32 to 63 hold the content CRC, bits 6 to 31 the size and bits 0 to 5 the type, so
		// Hash(7, 40, 1) = 30064771072 + 2560 + 1 = 30064773633.
		return ((long)contentCrc << 32) | ((long)size << 6) | (long)type;
	}

	[Fact]
	public void OptionalTypesAreKeptForLaterAndFinishedTypesSaved()
	{
		TestEnv.Boot();
		ResPackHelper pack = ResPackHelper.instance;
		long packaged = pack.GetFileCrcName(Crc.GetCrc("uis/prefabs/base/uiroot"));
		// 0xF0000001 as an int is negative; its sign-extended bits are shifted out, so the scene
		// hash is a negative long with 0xF0000001 in the high half.
		long scene = Hash(unchecked((int)0xF0000001), 300, 1), model = Hash(7, 40, 1), bgm = Hash(8, 5, 2);
		// The packaged file is already present, so only the three new entries should get download
		// types.
		TestEnv.ReadCdnList(packaged, scene, model, bgm);

		Dictionary<int, ResPackHelper.ResDownLoadType> types = pack.downLoadTypes;
		try
		{
			Assert.Equal(0, pack.total);
			// Type 1 holds scene and model in list order with a total size of 300 + 40 = 340; type
			// 2 holds only bgm.
			Assert.Equal(new[] { 1, 2 }, types.Keys.OrderBy(k => k));
			Assert.Equal(new[] { scene, model }, types[1].res.Select(r => r.name));
			Assert.Equal(new[] { 300, 40 }, types[1].res.Select(r => r.size));
			Assert.Equal(new[] { 1, 1 }, types[1].res.Select(r => r.resType));
			Assert.Equal(340, types[1].totalSize);
			Assert.Equal(2, types[1].totalCount);

			object finished = null;
			types[2].finishHandle = t => finished = t;
			// bgm is type 2's only file, so this finishes type 2: the handler gets 2, the entry is
			// removed and the saved value becomes 4, which is 1 << 2.
			pack.UpdateDownLoadTypeByName(bgm);

			Assert.Equal(2, finished);
			Assert.False(types.ContainsKey(2));
			Assert.Equal("4", PlayerPrefs.GetString("ResUpdateType"));
			pack.LoadFinishUpdateType();
			Assert.True(pack.CheckResTypeFinish(2));
			Assert.False(pack.CheckResTypeFinish(1));
			// types range to 63
			pack.SaveFinishUpdateType(30);
			pack.SaveFinishUpdateType(63);
			pack.LoadFinishUpdateType();
			// Checking every type from 0 to 63 shows that saves add to the finished set instead of
			// replacing it.
			Assert.Equal(new[] { 2, 30, 63 }, Enumerable.Range(0, 64).Where(pack.CheckResTypeFinish));
		}
		finally
		{
			// Clearing the saved value, reloading it and emptying the shared dictionary keeps
			// these types out of later tests.
			Utility.SaveToLocal("ResUpdateType", "");
			pack.LoadFinishUpdateType();
			types.Clear();
		}
	}
}
