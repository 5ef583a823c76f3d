// The start: builds the scenes, then runs the commands read from standard input until EOF or quit.
using System;
using System.Collections.Generic;
using UnityEngine;

static class Program
{
	static int Main(string[] args)
	{
		List<string> with = new List<string>();
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--with" && i + 1 < args.Length)
			{
				with.Add(args[++i]);
				continue;
			}
			Console.Error.WriteLine("usage: host [--with Demo|Cheat|HUDFPS|Button|MeshTest|RockTest]...   (commands on standard input)");
			return 2;
		}
		try
		{
			Commands.Start(with.ToArray());
		}
		catch (ArgumentException e)
		{
			Console.Error.WriteLine(e.Message);
			return 2;
		}
		Commands commands = new Commands(Console.Out);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (!commands.Execute(line)) break;
		}
		// EOF or quit ends the game as Application.Quit does, so OnApplicationQuit saves.
		if (!Engine.QuitRequested) Engine.Quit();
		return 0;
	}
}
