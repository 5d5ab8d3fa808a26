/*
 * Tests saving and loading through scripted play. Each test drives the game with text commands
 * (key presses, waits, text entry and screen dumps) through the Play helpers. It splits the
 * captured output on the "--- screen" marker to get the dumps in order, then checks both the text
 * shown and the state held by the main.AppData singleton. Tests that take a folder from
 * Play.NewSaveDir start a second session on that folder to prove the data survived. NEW_GAME and
 * SAVE_AND_TITLE are shared with other test classes, so a change to the menus' order must be made
 * in these scripts.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace tests
{
	public class SaveTests
	{
		// Title → slot 1 → the New Game dialog → start.
		public const string NEW_GAME = "key SELECT\nkey SELECT\nkey UP\nkey SELECT\nwait 2\n";
		// The main menu → system → save, then system → return to title → はい.
		public const string SAVE_AND_TITLE = "key SOFT2\nkey UP\nkey UP\nkey SELECT\nkey SELECT\nwait 2\nkey SELECT\nkey SOFT2\nkey UP\nkey UP\nkey SELECT\nkey UP\nkey UP\nkey SELECT\nkey LEFT\nkey SELECT\nwait 2\n";

		[Fact]
		public void NewGameTakesTheNamesIntoTheVillage()
		{
			// The first dump shows the default names. Two village names are then typed in turn:
			// the second is refused with the banned-word message, and the first stays in the
			// field.
			string output = Play.Run("key SELECT\nkey SELECT\nscreen\ntext 木の葉の里\nkey SELECT\nwait 1\ntext 馬鹿の里\nkey SELECT\nwait 1\nscreen\nkey SELECT\nwait 1\nkey UP\nkey SELECT\nwait 2\nscreen");
			// Skip(1) drops the text before the first marker, so screens[0] is the first dump;
			// e.g. "a--- screen b--- screen c" gives [" b", " c"].
			string[] screens = output.Split("--- screen").Skip(1).ToArray();
			Assert.Contains("雪隠れの里", screens[0]);
			Assert.Contains("服部", screens[0]);
			Assert.Contains("不可使用禁用词，请重试", screens[1]);
			Assert.Contains("木の葉の里", screens[1]);
			Assert.Contains("1年1月1週", screens[2]);
			Assert.Contains("30,000両", screens[2]);
			// After Run returns, the singleton still holds the finished session, so its save_
			// fields can be read directly: strs[0] holds the village name and strs[1] the leader's
			// name.
			main.AppData apdat = main.AppData.GetInstance();
			Assert.Equal("木の葉の里", apdat.save_.strs[0]);
			Assert.Equal("服部", apdat.save_.strs[1]);
			Assert.Same(apdat.frmGame_, form.FormManager.GetInstance().GetTopForm());
			// The starting character 半蔵 must be placed in the village.
			Assert.Contains(apdat.characters_, c => c.CheckVillage() && c.name_ == "半蔵");
		}

		[Fact]
		public void SavedGameShowsOnTheSlotAndContinues()
		{
			string save = Play.NewSaveDir();
			StringWriter output = new StringWriter();
			host.Host game = Play.Game(output, "", save);
			// 400 steps move the calendar from 1年1月1週 to 1年1月2週, as the date checks below expect.
			Play.Steps(game, 400);
			Play.Commands(game, SAVE_AND_TITLE + "key SELECT\nscreen\nkey SELECT\nkey SELECT\nwait 2\nscreen");
			string[] screens = output.ToString().Split("--- screen").Skip(1).ToArray();
			Assert.Contains("雪隠れの里", screens[0]);
			// The slot list lays the date out with spaces, unlike the in-game date checked in
			// screens[1].
			Assert.Contains(" 1年1 月2週", screens[0]);
			// The week's earnings and costs must keep the money within 30,000 to 30,999.
			Assert.Matches("30,[0-9]{3}両", screens[0]);
			Assert.Contains("1年1月2週", screens[1]);
			// a second start with the same save folder still shows the slot
			Assert.Contains("雪隠れの里", Play.LastScreen(Play.Run("key SELECT\nscreen", save)));
		}

		[Fact]
		public void LeavingDuringAGameLeavesSuspendDataThatContinues()
		{
			string save = Play.NewSaveDir();
			host.Host game = Play.Game(new StringWriter(), "", save);
			Play.Steps(game, 400);
			// Finish leaves the session without saving through the menu, so the next run on this
			// folder must find the suspend data written when the session ended.
			game.Finish();
			string output = Play.Run("key SELECT\nkey UP\nscreen\nkey SELECT\nwait 2\nscreen", save);
			string[] screens = output.Split("--- screen").Skip(1).ToArray();
			Assert.Contains("中断データから再開", screens[0]);
			Assert.DoesNotContain("中断データなし", screens[0]);
			Assert.Contains("1年1月2週", screens[1]);
		}

		[Fact]
		public void ContinuedGameKeepsTheProfitsAndTheVisitorLog()
		{
			string save = Play.NewSaveDir();
			host.Host game = Play.Game(new StringWriter(), "", save);
			Play.Steps(game, 1500);
			// The profit is read before Finish. 1500 steps cross into the second month, so last
			// month's profit has been booked.
			int profit = main.AppData.GetInstance().chipModels_[6].lastMonthProfit_;
			game.Finish();
			// Resuming replaces the AppData state, so an equal profit and a non-empty shop log
			// show that both were stored in the suspend data.
			Play.Run("key SELECT\nkey UP\nkey SELECT\nwait 2", save);
			main.AppData apdat = main.AppData.GetInstance();
			Assert.True(profit > 0);
			Assert.Equal(profit, apdat.chipModels_[6].lastMonthProfit_);
			Assert.True(apdat.map_.Buildings(data.ChipModel.TYPE_SHOP)[0].log_.Size() > 0);
		}

		[Fact]
		public void PauseAndReturnAreHandedToTheForms()
		{
			host.Host game = Play.Game(new StringWriter(), "");
			// The "Main" object receives the application lifecycle messages; a pause of true and
			// then false must switch FormManager's pause flag on and off.
			UnityEngine.GameObject start = UnityEngine.GameObject.FindAny("Main");
			start.SendMessage("OnApplicationPause", true);
			Assert.True(form.FormManager.GetInstance().IsPause());
			start.SendMessage("OnApplicationPause", false);
			Assert.False(form.FormManager.GetInstance().IsPause());
			game.Command("key SOFT2");
			game.Command("wait 1");
			// SOFT2 opens the main menu, which is a SubForm of type 2.
			Assert.Equal(2, ((form.SubForm)form.FormManager.GetInstance().GetTopForm()).type_);
		}

		[Fact]
		public void DeletedSlotIsEmptyAgain()
		{
			string save = Play.NewSaveDir();
			// After slot 1 is saved and the game returns to the title, the remaining keys delete
			// that slot and confirm with LEFT.
			string output = Play.Run(NEW_GAME + SAVE_AND_TITLE + "key SELECT\nkey SELECT\nkey UP\nkey SELECT\nkey LEFT\nkey SELECT\nwait 2\nscreen", save);
			Assert.Contains("空きスロット", Play.LastScreen(output));
			// -1 in sysSave_.ints[6] marks the slot empty; the missing-save case below uses the
			// same value.
			Assert.Equal(-1, main.AppData.GetInstance().sysSave_.ints[6]);
		}

		[Fact]
		public void SlotSummaryEncodesTheDate()
		{
			host.Host game = Play.Game(new StringWriter(), "");
			Play.Steps(game, 1500);
			game.Finish();
			main.AppData apdat = main.AppData.GetInstance();
			int[] d = apdat.save_.ints;
			Assert.Equal(1, d[6]);
			// The summary packs the date as 0 × 1000000 + d[6] × 10000 + d[7]; with d[6] of 1 and
			// d[7] of 3, it is 10003.
			Assert.Equal(0 * 1000000 + d[6] * 10000 + d[7], apdat.sysSave_.ints[8]);
			// The summary also keeps the money as a decimal string.
			Assert.Equal(apdat.save_.lngs[0].ToString(), apdat.sysSave_.strs[9]);
		}

		[Fact]
		public void BrokenOrMissingSaveIsReported()
		{
			string save = Play.NewSaveDir();
			Play.Run(NEW_GAME + SAVE_AND_TITLE, save);
			// Three arbitrary bytes overwrite the saved record, so the next load must report
			// failure.
			File.WriteAllBytes(Path.Combine(save, "store0", "1.rec"), new byte[] { 1, 2, 3 });
			Assert.Contains("ロードに失敗しました", Play.LastScreen(Play.Run("key SELECT\nkey SELECT\nkey SELECT\nwait 1\nscreen", save)));
			StringWriter output = new StringWriter();
			// Host builds the session without starting it, so Start is called by hand and each
			// command is sent on its own.
			host.Host game = Play.Host("", output, save);
			game.Start();
			game.Command("key SELECT");
			game.Command("key SELECT");
			// The slot is cleared after the slot screen opens but before the load, so the load
			// finds no data and shows the no-save message.
			main.AppData.GetInstance().sysSave_.ints[6] = -1;
			game.Command("key SELECT");
			game.Command("wait 1");
			game.Command("screen");
			Assert.Contains("セーブデータがありません", Play.LastScreen(output.ToString()));
		}

		[Fact]
		public void HighScoreShowsWhatTheEndingStored()
		{
			string save = Play.NewSaveDir();
			// Without Skip(1), index 0 holds the text before the first dump, so [1] is the high
			// score screen and [2] the title after SOFT2.
			string[] screens = Play.Run("key DOWN\nkey SELECT\nscreen\nkey SOFT2\nscreen", save).Split("--- screen");
			Assert.Contains("記録なし", screens[1]);
			Assert.DoesNotContain("記録なし", screens[2]);
			StringWriter output = new StringWriter();
			host.Host game = Play.Game(output, "", save);
			// SubForm 13 is pushed directly and paged through with 20 SELECTs. That must store the
			// score in sysSave_.lngs[0] and the village name in strs[0].
			form.FormManager.GetInstance().Push(new form.SubForm(13));
			for (int i = 0; i < 20; i++) game.Command("key SELECT");
			main.AppData apdat = main.AppData.GetInstance();
			Assert.True(apdat.sysSave_.lngs[0] > 0);
			Assert.Equal("雪隠れの里", apdat.sysSave_.strs[0]);
			string total = main.AppData.CommaSeparate(apdat.sysSave_.lngs[0]);
			// A new session on the same folder must show the stored score, formatted by
			// CommaSeparate and followed by 点.
			Assert.Contains(total + "点", Play.LastScreen(Play.Run("key DOWN\nkey SELECT\nscreen", save)));
		}

		[Fact]
		public void TallyOfTheSixteenthYearCountsNoConquestOfTheOwnSide()
		{
			StringWriter output = new StringWriter();
			host.Host game = Play.Game(output, "");
			int[] d = main.AppData.GetInstance().save_.ints;
			// These date fields are set so that 10 steps reach the sixteenth year's tally.
			d[5] = 15; d[6] = 2; d[7] = 3; d[8] = 86000;
			Play.Steps(game, 10);
			game.Command("screen");
			// Each dump line is a draw position in parentheses followed by its text; with no lord
			// conquered, the conquest row must read 0点.
			Assert.Contains("(29,133) 攻略した勢力\n(211,133) 0点\n", Play.LastScreen(output.ToString()));
		}

		[Fact]
		public void LanguageChoiceTurnsTheGameEnglish()
		{
			// The tap at (200, 30) opens the language choice, and DOWN then SELECT picks English.
			// The game then starts and the menus are opened in English.
			string output = Play.Run("tap 200 30\nwait 1\nscreen\nkey DOWN\nkey SELECT\nwait 1\n" + NEW_GAME + "key SOFT2\nwait 1\nscreen\nkey UP\nkey UP\nkey SELECT\nkey UP\nkey UP\nkey SELECT\nwait 1\nscreen");
			Assert.Contains("English", output.Split("--- screen")[1]);
			// En is a static flag, so it is still readable after Run returns.
			Assert.True(form.MyFormBase.En());
			Assert.Contains("System", output.Split("--- screen")[2]);
			Assert.Contains("Return to the title screen without saving?", Play.LastScreen(output));
		}
	}
}
