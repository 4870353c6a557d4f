using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts a fresh game through the console host, with its own data folder, and plays it by the
/// host's typed commands.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly GameHost Host;
	protected readonly StringWriter Output = new StringWriter();
	protected readonly string DataFolder;

	protected GameTest()
	{
		Engine.Reset();
		DataFolder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Engine.DataPath = DataFolder;
		Engine.Seed(1);
		Host = new GameHost(Output);
		Host.Start();
	}

	/// <summary>Runs typed commands, one a line, and returns what they printed.</summary>
	protected string Play(params string[] commands)
	{
		Output.GetStringBuilder().Clear();
		foreach (string command in commands)
		{
			Host.Execute(command);
		}
		return Output.ToString();
	}

	protected List<string> Screen()
	{
		return GameHost.ScreenLines();
	}

	protected bool Shows(string pathPart)
	{
		return Screen().Any(l => l.Contains(pathPart));
	}

	public void Dispose()
	{
		Engine.Reset();
		try { Directory.Delete(DataFolder, true); } catch (IOException) { }
	}
}
