using System;
using System.IO;

namespace DragonFireHost
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string runFolder = Environment.GetEnvironmentVariable("DRAGONFIRE_HOME") ?? Path.Combine(AppContext.BaseDirectory, "run");
			Game.Setup(runFolder);
			// Only the exact value "developer" turns the developer build on; an unset or different
			// value leaves it off.
			Game.SetBuild(Environment.GetEnvironmentVariable("DRAGONFIRE_BUILD") == "developer");
			if (Environment.GetEnvironmentVariable("DRAGONFIRE_TOOL") == "CharacterTool")
			{
				return CharacterToolExample.Run(Console.Out);
			}
			return Game.Run(Console.In, Console.Out);
		}
	}
}
