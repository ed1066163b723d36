using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

// The game's Resources folder and the stand-in server, reached through HTTP_PROXY as the game reaches it.
public class ContentTests : IDisposable
{
	/// <summary>
	/// Port 0 lets the system pick a free port, and server.Urls then reports the bound address that
	/// the constructor uses as the proxy.
	/// </summary>
	readonly WebApplication server = ServerProgram.Start("http://127.0.0.1:0");
	/// <summary>
	/// Field initializers run before the constructor body, so this holds the value from before the
	/// test, which Dispose puts back.
	/// </summary>
	readonly string dataPath = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");

	public ContentTests()
	{
		Engine.Reset();
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(Path.GetTempPath(), "content-tests-" + Guid.NewGuid()));
		Environment.SetEnvironmentVariable("HTTP_PROXY", server.Urls.First());
		new GameObject("camera").AddComponent<tk2dCamera>();
	}

	public void Dispose()
	{
		Environment.SetEnvironmentVariable("HTTP_PROXY", null);
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", dataPath);
		server.DisposeAsync().AsTask().Wait();
		Engine.Reset();
	}

	static void RunUntil(Func<bool> done)
	{
		// At most 100 frames of 0.05 s, about 5 s of game time; if done is still false after that,
		// the Assert below fails the test.
		for (int i = 0; i < 100 && !done(); i++) {
			Engine.Frame(0.05f);
		}
		Assert.True(done());
	}

	static string Download(string url, string localName)
	{
		string contents = null;
		bool done = false;
		NetUtil.DownloadFileWithFallback(url, localName, s => { contents = s; done = true; });
		RunUntil(() => done);
		return contents;
	}

	static string WebApp(string call)
	{
		return Settings.GetVal<string>("WebAppLocation") + "/" + call;
	}

	[Fact]
	public void DownloadWithFallbackGetsBootFilesThenLocalCopyThenNull()
	{
		string startup = WebApp("startup?version=" + Settings.GetVal<string>("AppVersion") + "&format=xml");
		string manifest = Download(startup, Settings.GetVal<string>("globalManifestName"));
		var settings = XDocument.Parse(manifest).Root.Elements("setting").Select(e => (string)e.Attribute("key")).ToList();
		Assert.Contains("latestLevelsManifestVersionForChapter_1", settings);
		Assert.Contains(settings, key => key.StartsWith("message"));

		string chaptersName = Settings.GetVal<string>("chaptersManifestName");
		var difficulties = XDocument.Parse(Download(Settings.cdnFolder + chaptersName, chaptersName)).Root
			.Elements("chapter").Select(e => (int)e.Attribute("difficulty")).ToList();
		Assert.True(difficulties.Count(d => d == 0) >= 2 && difficulties.Contains(1) && difficulties.Contains(2));

		// With the server down, the same startup call can only be answered from the copy saved by
		// the first download, while never_saved.xml has no such copy, so it gives null.
		server.StopAsync().Wait();
		Assert.Equal(manifest, Download(startup, Settings.GetVal<string>("globalManifestName")));
		Assert.Null(Download(startup, "never_saved.xml"));
	}

	[Fact]
	public void EveryShippedLevelIsNamedBySha1AndSolvedByItsSolutionInBestMoves()
	{
		string cdn = Path.Combine(AppContext.BaseDirectory, "content", "web", "examplestudio", "jam");
		string baked = Path.Combine(Engine.ResourcesPath, "levels");
		Assert.Equal(File.ReadAllText(Path.Combine(cdn, "levels_1.xml")), File.ReadAllText(Path.Combine(baked, "levels_1.xml")));

		var shipped = new[] {
			(folder: Path.Combine(cdn, "levels"), manifests: Directory.GetFiles(cdn, "levels_*.xml")),
			(folder: baked, manifests: new[] { Path.Combine(baked, "levels_1.xml") })
		};
		GridManager gm = GridManager.Instance;
		foreach (var (folder, manifests) in shipped) {
			var listed = new List<string>();
			foreach (string manifest in manifests) {
				listManager.LoadLevelsForCurrentChapter(File.ReadAllText(manifest));
				for (int i = 0; i < listManager.Levels.Count; i++) {
					listManager.LevelIndex = i;
					LevelInfo level = listManager.CurrentLevel;
					string text = File.ReadAllText(Path.Combine(folder, level.Filename + ".xml"));
					listed.Add(level.Filename);
					Assert.Equal(level.FilenameHash, NetUtil.GetHashNoSalt(text));

					gm.levelLoader.LoadLevel(text);
					gm.CreateLevel();
					Assert.False(Solved(gm), level.Filename);
					// Each step has the form "entity:direction", and the steps are joined by "|";
					// every step tries to move the named entity once.
					foreach (string[] step in level.Solution.Split('|').Select(s => s.Split(':'))) {
						gm.LoopBasedTryMove(step[0], GridManager.GetDirFromString(step[1]));
					}
					Assert.True(Solved(gm), level.Filename);
					Assert.Equal(level.BestMoves, gm.MoveCount);

					// Only the tutorial, chapter 1's first level, has one best move.
					bool tutorial = manifest.EndsWith("levels_1.xml") && i == 0;
					Assert.Equal(tutorial, level.BestMoves == 1);
					Assert.True(!tutorial || gm.entities.ContainsKey("snake_1") && gm.entities.ContainsKey("goal_1"));
				}
			}
			// Sorted equality means that every level file, apart from the manifest and the
			// designer start level, is listed exactly once, and that no listed level lacks a file.
			var files = Directory.GetFiles(folder).Select(Path.GetFileNameWithoutExtension)
				.Where(f => f != "levels_1" && f != Settings.DesignerLevelStartFilenameNoExt);
			Assert.Equal(listed.OrderBy(f => f), files.OrderBy(f => f));
		}
	}

	static bool Solved(GridManager gm)
	{
		// All is true for an empty set, so a level without snake-type entities counts as solved
		// and already fails the check that it does not start solved.
		return gm.entities.Values.OfType<SnakeEntity>().Where(e => e.CellType == CellType.snake).All(s => s.IsGoalFulfilled());
	}
}
