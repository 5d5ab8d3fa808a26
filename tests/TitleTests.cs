/*
 * Checks the title screen through Play.Run scripts: the menu text and soft-key labels, selection
 * by keys and taps, the two save-slot pages, the exit confirmation, the Back key's termination
 * dialog, the site link and frame pacing. Host messages tagged "[host]" or "[dialog]" are looked
 * for in the raw output. UnityEngine.Debug.lines and Canvas.browserLog_ are static logs, so the
 * tests clear them before use.
 */
using System.Linq;
using bririlin.unity.ui;
using Xunit;

namespace tests
{
	public class TitleTests
	{
		[Fact]
		public void StartShowsTheTitleMenuAndSoftLabels()
		{
			string screen = Play.LastScreen(Play.Run("screen"));
			Assert.Contains("スタート", screen);
			Assert.Contains("ハイスコア", screen);
			// The soft labels are printed as "[soft] left | right".
			Assert.Contains("[soft] サイト | 終了", screen);
		}

		[Fact]
		public void MenuSelectionMovesByKeysAndTaps()
		{
			// DOWN, DOWN wraps past 去广告 to スタート... UP comes back to 去广告, UP to ハイスコア
			Assert.Contains("記録なし", Play.LastScreen(Play.Run("key DOWN\nkey DOWN\nkey DOWN\nkey UP\nkey UP\nkey SELECT\nscreen")));
			// a first tap selects スタート, a second on the same item acts as SELECT
			string output = Play.Run("key DOWN\ntap 190 246\nscreen\ntap 190 246\nscreen");
			string[] screens = output.Split("--- screen").Skip(1).ToArray();
			// The first tap only moves the selection, so the slots must not open yet.
			Assert.DoesNotContain("セーブスロット", screens[0]);
			Assert.Contains("セーブスロット 1/2", screens[1]);
		}

		[Fact]
		public void SaveSlotsSwitchAndGoBack()
		{
			string output = Play.Run("key SELECT\nscreen\nkey RIGHT\nscreen\nkey LEFT\nscreen\nkey SOFT2\nscreen");
			string[] screens = output.Split("--- screen").Skip(1).ToArray();
			Assert.Contains("セーブスロット 1/2", screens[0]);
			Assert.Contains("空きスロット", screens[0]);
			Assert.Contains("データを選択してください", screens[0]);
			// On the slot screen the left soft label is empty.
			Assert.Contains("[soft]  | 戻る", screens[0]);
			Assert.Contains("セーブスロット 2/2", screens[1]);
			Assert.Contains("セーブスロット 1/2", screens[2]);
			Assert.Contains("スタート", screens[3]);
		}

		[Fact]
		public void ExitAsksAndEndsOnlyOnYes()
		{
			string output = Play.Run("key SOFT2\nscreen\nkey SELECT\nwait 1\nscreen");
			string[] screens = output.Split("--- screen").Skip(1).ToArray();
			Assert.Contains("ゲームを終了します", screens[0]);
			Assert.Contains("はい", screens[0]);
			Assert.Contains("いいえ", screens[0]);
			// いいえ is chosen at first: the title stays, with its soft labels
			Assert.DoesNotContain("ゲームを終了します", screens[1]);
			Assert.Contains("[soft] サイト | 終了", screens[1]);
			// Running out of script ends the run; that message differs from the one for a game
			// that has ended.
			Assert.Contains("[host] end of input", output);
			// LEFT moves the choice to はい, and SELECT ends the game.
			Assert.Contains("[host] the game has ended", Play.Run("key SOFT2\nkey LEFT\nkey SELECT\nwait 1\nscreen"));
		}

		[Fact]
		public void BackKeyRunsTheTerminationDialog()
		{
			// The log is cleared so that Last finds only this run's call.
			UnityEngine.Debug.lines.Clear();
			// "answer NO" replies to the host's dialog and leaves the title in place.
			string output = Play.Run("key BACK\nanswer NO\nscreen");
			Assert.Contains("DoTerminationDialog", UnityEngine.Debug.lines.Last(l => l.Contains("DoTermination")));
			Assert.Contains("[dialog] 終了確認", output);
			Assert.Contains("スタート", Play.LastScreen(output));
			Assert.Contains("[host] the game has ended", Play.Run("key BACK\nanswer YES"));
		}

		[Fact]
		public void SiteSoftKeyOpensTheSiteInTheBrowser()
		{
			Canvas.browserLog_.Clear();
			Play.Run("key SOFT1");
			Assert.Equal(new[] { GameDefines.URL_SITE }, Canvas.browserLog_);
		}

		[Fact]
		public void FramesArePacedAtTheTargetFps()
		{
			System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
			Play.Run("wait 21", null, false);
			// 22 frames at 1000 / 21 ms each
			Assert.InRange(watch.ElapsedMilliseconds, 900, 3000);
			Assert.Equal(20, form.FormManager.GetInstance().GetTargetFps());
		}
	}
}
