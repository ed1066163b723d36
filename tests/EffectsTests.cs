/*
 * Exercises tweens, the scene fade, the particle engine and designer board input without a game
 * session: each test builds its own objects and advances time with Run, which steps Engine.Frame
 * at 0.02 s. Engine.Reset in both the constructor and Dispose keeps tests apart. Dispose also
 * restores the data path variable and the design mode that the designer test changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Tweens, the scene fade, the particle engine and the designer's board input.
public class EffectsTests : IDisposable
{
	/// <summary>
	/// Read once at construction so that Dispose can put back the value the designer test
	/// overwrites.
	/// </summary>
	readonly string dataPath = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");

	public EffectsTests()
	{
		Engine.Reset();
	}

	public void Dispose()
	{
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", dataPath);
		Settings.IsDesignMode = false;
		Engine.Reset();
	}

	static void Run(float seconds)
	{
		// Steps whole 0.02 s frames while elapsed time stays below seconds: Run(0.5f) gives 25
		// frames and Run(0.41f) about 21, with float rounding deciding the last one.
		for (float t = 0; t < seconds; t += 0.02f)
			Engine.Frame(0.02f);
	}

	[Fact]
	public void TweenReachesItsEndThenCallsBack()
	{
		GameObject rock = new GameObject("rock");
		int calls = 0;
		// The two times sum to 0.7 s, so at 0.5 s the callback has not yet run; by 0.8 s it has
		// run exactly once, and the rock sits exactly at its target despite the overshooting ease.
		rock.MoveToLocal(new Vector3(100, 50, 0), 0.5f, 0.2f, EaseType.easeOutBack, o => calls++);

		Run(0.5f);
		Assert.Equal(0, calls);
		Run(0.3f);
		Assert.Equal(1, calls);
		Assert.True(rock.transform.localPosition == new Vector3(100, 50, 0));
	}

	[Fact]
	public void FadeAndLoadLevelFadesOutLoadsTheSceneAndFadesBack()
	{
		List<string> loaded = new List<string>();
		Engine.LoadScene = loaded.Add;
		GameObject old = new GameObject("old");

		// With a 1 s fade, at 0.3 s the overlay is partly opaque and nothing has loaded; by 0.6 s
		// the scene has loaded, destroying the old objects while the fade object survives.
		LevelLoadFade.FadeAndLoadLevel("levelChoice", Color.black, 1f);
		LevelLoadFade fade = GameObject.Find("LevelLoadFade").GetComponent<LevelLoadFade>();
		Run(0.3f);
		Assert.Empty(loaded);
		Assert.InRange(fade.Alpha, 0.4f, 0.8f);

		Run(0.3f);
		Assert.Equal(new[] { "levelChoice" }, loaded);
		Assert.Equal("levelChoice", Application.loadedLevelName);
		Assert.True(old == null);
		Assert.True(fade != null);

		Run(0.6f);
		// By 1.2 s the fade has finished and destroyed itself; the reference compares equal to
		// null, yet Alpha can still be read from it and is 0.
		Assert.True(fade == null);
		Assert.Equal(0, fade.Alpha);
	}

	[Fact]
	public void ParticleEngineEmitsAtItsRateThenRetiresEachParticle()
	{
		GameObject shape = new GameObject("zParticle");
		shape.AddComponent<tk2dSprite>();
		ParticleEngine pe = new GameObject("ParticleEngine").AddComponent<ParticleEngine>();
		ParticleEngine.ParticleEffect pef = new ParticleEngine.ParticleEffect
		{
			isEnabled = true, Shape = shape.GetComponent<tk2dSprite>(), Rate = 10, EmitStop = 1, LifeSpan = 0.5f,
			Direction = new Vector3(-1, 0, 0), Speed = 100, Scale = 2, FinalScale = 1, Alpha = 1, FinalAlpha = 0,
			Tint = Color.white, FinalTint = Color.black,
		};
		pe.Effects = new[] { pef };
		pe.StartEngine();

		// At 10 per second, 0.41 s yields 4 particles. The ranges fit a first particle about 0.32
		// s into its 0.5 s life: moving left at 100 units/s puts x near -32, scale going from 2
		// toward 1 is near 1.36, and alpha going from 1 toward 0 is near 0.36.
		Run(0.41f);
		Assert.Equal(4, pe.transform.childCount);
		Transform first = pe.transform.GetChild(0);
		Assert.InRange(first.localPosition.x, -36f, -28f);
		Assert.InRange(first.localScale.x, 1.25f, 1.45f);
		Assert.InRange(first.GetComponent<tk2dSprite>().color.a, 0.2f, 0.4f);

		// Emission stops at 1 s and each particle lives 0.5 s, so by 1.61 s none remain; the one
		// zParticle left is the template shape.
		Run(1.2f);
		Assert.Equal(0, pe.transform.childCount);
		Assert.Equal(1, Engine.Objects.Count(o => o.name.StartsWith("zParticle")));
	}

	[Fact]
	public void DesignerDragsAPieceTogglesABlockAndOpensTheContextMenu()
	{
		string dir = Path.Combine(Path.GetTempPath(), "effects-tests-" + Guid.NewGuid());
		Directory.CreateDirectory(dir);
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", dir);
		// The designer level is copied into a fresh temp folder set as the data path, so the test
		// edits only the copy.
		File.Copy(Path.Combine(Engine.ResourcesPath, "levels", "designerLevel.xml"), Path.Combine(dir, "designerLevel.xml"));
		Settings.IsDesignMode = true;
		listManager.Levels.Clear();
		// A one-entry level list in design mode makes loading 'play' open the designer level.
		listManager.Levels.Add(new LevelInfo { AuthoredName = "create", Filename = "designerLevel", Folder = "." });
		listManager.LevelIndex = 0;
		Engine.LoadScene = Scenes.Load;
		Scenes.RegisterPrefabs();
		Application.LoadLevel("play");
		Run(2f);

		ViewScript view = GameObject.Find("View").GetComponent<ViewScript>();
		Assert.Equal(GameState.designing, view.GameState);
		Assert.True(view.GetComponent<InputManagerDesign>().enabled);
		Entity snake = view.gm.entities.Values.Single(e => e.CellType == CellType.snake);

		// Tapping an empty cell in the designer adds a block there.
		Tap(0, 2);
		Assert.Equal(CellType.block, view.gm.FindEntityByAnchorPosition(new Pair(0, 2)).CellType);

		// Dragged up to (0,4), the snake stops below the new block.
		Mouse(0, 0, true);
		Mouse(0, 4, true);
		Mouse(0, 4, false);
		Assert.Equal(new Pair(0, 1), snake.AbsoluteAnchorPosition);
		Assert.Same(snake, view.gm.FindEntityByAnchorPosition(new Pair(0, 1)));
		// The view object moves along with the model, ending between 0.5 and 1.5 cell heights, in
		// the second row.
		Vector3 visual = view.transform.FindChild(snake.Name).localPosition;
		Assert.True(visual.y > ScreenHelper.CellSize.y * 0.5f && visual.y < ScreenHelper.CellSize.y * 1.5f);

		// Tapping the block again removes it, while tapping a piece opens the context menu.
		Tap(0, 2);
		Assert.Null(view.gm.FindEntityByAnchorPosition(new Pair(0, 2)));

		Tap(0, 1);
		Assert.True(GameObject.Find("ContextMenu").GetComponent<ContextMenuScript>().isShowing);
	}

	static void Tap(int x, int y)
	{
		Mouse(x, y, true);
		Mouse(x, y, false);
	}

	static void Mouse(int x, int y, bool pressed)
	{
		// This is the same cell-to-pixel mapping the board uses: LevelOffset plus the cell index
		// times the scaled cell size.
		float scale = ScreenHelper.GlobalScaleFactor;
		Input.SetMousePosition(new Vector3(ScreenHelper.LevelOffset.x + x * scale * ScreenHelper.CellSize.x,
			ScreenHelper.LevelOffset.y + y * scale * ScreenHelper.CellSize.y, 0));
		// The button is flipped only when its state differs, so consecutive pressed calls move the
		// pointer with the button held, which is a drag; each call runs one frame.
		if (Input.GetMouseButton(0) != pressed)
			Input.SetMouseButton(0, pressed);
		Engine.Frame(0.02f);
	}
}
