using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace tests
{
	// Plays the game through the host, as a player would: the input lines in, what the host printed out.
	public static class Play
	{
		// A fresh save folder for each play, unless one is given.
		public static string Run(string input, string saveDir = null, bool fastClock = true)
		{
			StringWriter output = new StringWriter();
			Host(input, output, saveDir, fastClock).Run();
			return output.ToString();
		}

		// A host to drive command by command (Start, Command…, Finish).
		public static host.Host Host(string input, StringWriter output, string saveDir = null, bool fastClock = true)
		{
			// The host reads its save folder from this variable, and it is set before the prefs
			// reload that follows. A fresh folder keeps one play's saves out of the next.
			Environment.SetEnvironmentVariable("NINJA_SAVE_DIR", saveDir ?? NewSaveDir());
			UnityEngine.PlayerPrefs.Reload();
			long t = 0;
			// clock_ is static and shared by every host in the process. With fastClock, each read
			// returns one more than the last (0, 1, 2…), so pacing never waits on real time. t is
			// new on each call, so every host starts from 0.
			java.lang.JSystem.clock_ = fastClock ? () => t++ : (Func<long>)(() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
			return new host.Host(input.Split('\n'), output);
		}

		// A new game started and the input played, command by command.
		public static host.Host Game(StringWriter output, string input, string saveDir = null)
		{
			host.Host game = Host("", output, saveDir);
			game.Start();
			Commands(game, SaveTests.NEW_GAME + input);
			return game;
		}

		public static void Commands(host.Host game, string input)
		{
			// Each line is one command. A trailing newline leaves an empty last line, and that
			// line is sent as a command too.
			foreach (string line in input.Split('\n')) game.Command(line);
		}

		// A frame, or SELECT where a dialog or talk stands over the game.
		public static void Step(host.Host game)
		{
			game.Command(form.FormManager.GetInstance().GetTopForm() is form.SubForm ? "key SELECT" : "wait 1");
		}

		public static void Steps(host.Host game, int n)
		{
			for (int i = 0; i < n; i++) Step(game);
		}

		public static main.AppData App()
		{
			return main.AppData.GetInstance();
		}

		public static string NewSaveDir()
		{
			return Path.Combine(Path.GetTempPath(), "ninja-test-" + Guid.NewGuid().ToString("N"));
		}

		// The last screen the output printed.
		public static string LastScreen(string output)
		{
			// The search is ordinal. If no screen was printed, the result is -1 and an empty
			// string is returned.
			int i = output.LastIndexOf("--- screen", StringComparison.Ordinal);
			return i < 0 ? "" : output.Substring(i);
		}
	}
}
