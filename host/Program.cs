// The start program: builds the first scene (or the scene named on the command line), then runs one frame after each typed command read from standard input.
using System;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			Scenes.Register();
			Scenes.Start(args.Length > 0 ? args[0] : "Logos");
			var shell = new Shell(Console.Out);
			string line;
			while (!Application.Quitting && (line = Console.ReadLine()) != null)
				if (!shell.Run(line)) break;
			Runtime.ApplicationQuit();
			return 0;
		}
	}
}
