// Each test plays on a fresh save in a temporary persistent data path, through the scenes the start
// builds and its commands; script errors the engine logs fail the test.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	static GameTest()
	{
		Scenes.Register();
	}

	protected readonly StringWriter Log = new StringWriter();
	readonly TextWriter console = Console.Out;
	readonly string saveDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Console.SetOut(Log);
		EngineHost.PersistentDataPath = saveDir;
		Restart();
	}

	// Starts the game again on the same save, as a player closing and opening it.
	protected void Restart()
	{
		EngineHost.Reset();
		EngineHost.LoadScene(0);
		Run("frames 200");
	}

	// A new game with the tutorial finished, as a returning player finds it.
	protected void SkipTutorial()
	{
		Run("call TutorialManager FinishTutorial");
		Restart();
	}

	protected string Run(string command)
	{
		StringWriter output = new StringWriter();
		Commands.Run(command, output);
		Assert.DoesNotContain("error:", output.ToString());
		return output.ToString();
	}

	protected static T Get<T>(string path)
	{
		return Commands.Find(path).GetComponent<T>();
	}

	protected static string Text(string path)
	{
		return Get<UILabel>(path).text.Trim();
	}

	protected static bool Active(string path)
	{
		return Commands.Find(path).activeInHierarchy;
	}

	protected static GameLogic Game
	{
		get { return MonoBehaviourSingleton<GameLogic>.Instance; }
	}

	protected static SaveData Save
	{
		get { return MonoBehaviourSingleton<PersistenceData>.Instance.SaveData; }
	}

	public virtual void Dispose()
	{
		Console.SetOut(console);
		string log = Log.ToString();
		Directory.Delete(saveDir, true);
		Assert.DoesNotContain("Error:", log);
	}
}
