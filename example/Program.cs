using System;

/// <summary>
/// Starts the game and feeds it the typed commands, one a line, until quit or the end of input.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		GameHost host = new GameHost(Console.Out);
		host.Start();
		string line;
		while ((line = Console.ReadLine()) != null) {
			if (!host.Execute(line)) {
				break;
			}
		}
	}
}
