// The start: does Unity's part and no more. Builds the scene asked for (or the first), runs the frame loop for the
// given seconds while feeding the scripted input, prints what happens, and at the end the text of every active Text.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Play
{
	public static class Program
	{
		/// <summary>
		/// Options come after the scene name; any order works, and a bare word is taken as the
		/// scene.
		/// </summary>
		const string Usage = "usage: dotnet run --project Play -- [SCENE] [--seconds S] [--seed N] [--data DIR] [--dev] [--step S] [--script \"T ACTION ...; T ACTION ...\" | --script-file FILE]";

		public static int Main(string[] args)
		{
			string scene = null, data = "playdata", script = "";
			float seconds = 10, step = 1f / 30f;
			int seed = 1;
			bool dev = false;
			try
			{
				// A value-taking option given last reads past the end of args; the catch below
				// turns that into the usage text and exit code 2.
				for (int i = 0; i < args.Length; i++)
				{
					switch (args[i])
					{
						case "--seconds": seconds = Number(args[++i]); break;
						case "--seed": seed = int.Parse(args[++i]); break;
						case "--data": data = args[++i]; break;
						case "--dev": dev = true; break;
						case "--step": step = Number(args[++i]); break;
						// Each chunk gets a leading ';' so separate --script and --script-file
						// values never run into one action; Parse drops the empty pieces.
						case "--script": script += ";" + args[++i]; break;
						case "--script-file": script += ";" + File.ReadAllText(args[++i]).Replace('\n', ';'); break;
						case "-h": case "--help": Console.WriteLine(Usage); return 0;
						default:
							// An unknown "--" option or a second bare word is a usage error.
							if (args[i].StartsWith("--") || scene != null) { Console.Error.WriteLine(Usage); return 2; }
							scene = args[i]; break;
					}
				}
			}
			catch (IndexOutOfRangeException) { Console.Error.WriteLine(Usage); return 2; }
			EngineLoop.FixedStep = step;
			Game.Start(scene, seed, data, dev);
			Game.Run(seconds, ScriptInput.Parse(script));
			Game.PrintTexts();
			return 0;
		}

		/// <summary>
		/// Invariant culture, so "0.5" parses the same whatever the machine's locale.
		/// </summary>
		static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
	}
}
