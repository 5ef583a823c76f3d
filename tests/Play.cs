// Test helper: starts the game as the host does, in a PlayerPrefs folder of the test's own, runs the
// host's commands and keeps what the game printed.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Play : IDisposable
{
	public readonly string Folder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	readonly StringWriter log = new StringWriter();
	readonly StringWriter errors = new StringWriter();
	readonly TextWriter stdout = Console.Out, stderr = Console.Error;
	Commands commands;

	public Play(params string[] with)
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Folder);
		Console.SetOut(log);
		Console.SetError(errors);
		AndroidJavaObject.PaysForTests = false;
		UnityEngine.Advertisements.Advertisement.ResultForTests = UnityEngine.Advertisements.ShowResult.Finished;
		AndroidJavaObject.Owned.Clear();
		Start(with);
	}

	/// <summary>
	/// A new start of the game on the same saved data (the first frame loads PlayScene, the second
	/// runs its Start).
	/// </summary>
	public void Start(params string[] with)
	{
		Commands.Start(with);
		commands = new Commands(log);
		Engine.Frame();
		Engine.Frame();
	}

	/// <summary>
	/// Runs the host's commands and returns what the game printed meanwhile; a script's exception
	/// fails the test.
	/// </summary>
	public string Do(params string[] lines)
	{
		int from = log.GetStringBuilder().Length;
		foreach (string line in lines)
		{
			commands.Execute(line);
		}
		Assert.Equal("", errors.ToString());
		return log.ToString().Substring(from);
	}

	public string Log => log.ToString();

	public static GameController Game => GameController.Instance;

	public static GameObject Active(string name)
	{
		return Engine.AllObjects().FirstOrDefault(o => o.name == name && o.activeInHierarchy);
	}

	public static tk2dTextMesh Text(string name)
	{
		return Active(name).GetComponent<tk2dTextMesh>();
	}

	/// <summary>From the title through the tutorial into a run.</summary>
	public void StartRun()
	{
		Do("wait 1", "tap", "tap", "wait 0.1");
		Assert.Equal(GameController.STATE.ST_PLAY, Game.GetState());
	}

	/// <summary>A run that the hero ends by standing still under the first slam.</summary>
	public void DieInRun()
	{
		if (Game.GetState() != GameController.STATE.ST_PLAY)
		{
			StartRun();
		}
		for (int i = 0; i < 600 && !Hero.Instance.IsDead(); i++)
		{
			Engine.Frame();
		}
		Do("wait 1");
		Assert.True(Hero.Instance.IsDead());
	}

	/// <summary>From a run's share screen to the result.</summary>
	public void ToResult()
	{
		DieInRun();
		Do("click shareMenuButton", "wait 1");
		Assert.Equal(GameController.STATE.ST_RESULT, Game.GetState());
	}

	/// <summary>The hole the ceiling leaves open this slam: its up rock.</summary>
	public static Rock Hole()
	{
		return Engine.AllObjects().Select(o => o.GetComponent<Rock>())
			.FirstOrDefault(r => r && r.gameObject.activeInHierarchy && r.IsUp() && r.IsHole());
	}

	/// <summary>Stands the hero in the hole, as a player who ran there would.</summary>
	public static void ToHole()
	{
		Rock hole = Hole();
		Transform hero = Hero.Instance.transform;
		hero.position = new Vector3(hole.GetX(), hole.counterRock.transform.position.y + hole.counterRock.GetGridHeight() * Map.GRID_SCALE / 2 + 0.05f, 0);
		hero.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
	}

	/// <summary>Lives through slams in their holes until the ceiling has slammed n more times.</summary>
	public void SurviveSlams(int n)
	{
		int target = Game.GetSlamCount() + n;
		for (int i = 0; i < 20000 && Game.GetSlamCount() < target; i++)
		{
			if (Game.GetPlayState() == GameController.PLAY_STATE.ST_DOWN_PREPARE && Hole())
			{
				ToHole();
			}
			Engine.Frame();
			Assert.False(Hero.Instance.IsDead());
		}
		Assert.Equal(target, Game.GetSlamCount());
	}

	public void Dispose()
	{
		Console.SetOut(stdout);
		Console.SetError(stderr);
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
		Engine.Reset();
		if (Directory.Exists(Folder))
		{
			Directory.Delete(Folder, true);
		}
	}
}
