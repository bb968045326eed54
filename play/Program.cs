using System;
using System.IO;

/// <summary>Starts the game and reads command lines from standard input until it ends.</summary>
public static class Program
{
	public static void Main()
	{
		Host.Start(Path.Combine(Directory.GetCurrentDirectory(), "save"));
		Console.WriteLine("Game started; type help for the commands.");
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string output = Host.Run(line);
			if (output.Length > 0) Console.WriteLine(output.TrimEnd());
		}
	}
}
