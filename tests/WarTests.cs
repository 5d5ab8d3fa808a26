/*
 * Fights wars against a lord from the world map. The route scripts TO_BANDITS, PARTY and MARCH are
 * joined to reach the battle. After that, tests step frame by frame until form.ActionForm reaches
 * a chosen state, with a cap on the steps so that a stalled battle fails instead of hanging. War()
 * returns AppData's frmAction_, which is the top form while a battle runs. Checks cover the march
 * cost, targeting, turns, flights from shooters, the win and its reward, retreat, party size and a
 * conquest reward with chests.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace tests
{
	using static Play;
	public class WarTests
	{
		// The world map, the bandits' lord, their forces' info, the war party with 半蔵, march.
		public const string TO_BANDITS = WorldTests.WORLD + "key DOWN\nkey DOWN\nkey DOWN\nkey LEFT\nkey LEFT\nkey SELECT\nwait 2\nkey SELECT\nwait 2\n";
		/// <summary>
		/// SELECT adds the first listed character to the party, and SOFT2 confirms.
		/// </summary>
		public const string PARTY = "key SELECT\nwait 1\nkey SELECT\nkey SOFT2\nwait 2\n";
		/// <summary>
		/// Moves to the march choice, confirms it and waits for the battle to open.
		/// </summary>
		public const string MARCH = "key RIGHT\nkey RIGHT\nkey SELECT\nwait 2\nkey SELECT\nkey SELECT\nwait 5\n";




		private static form.ActionForm War()
		{
			return App().frmAction_;
		}

		[Fact]
		public void WarPartyPaysTheMarchAndTheBattleOpens()
		{
			StringWriter output = new StringWriter();
			host.Host game = Game(output, TO_BANDITS + "screen\n" + PARTY + "key RIGHT\nkey RIGHT\nkey SELECT\nwait 20\nscreen\nkey SELECT\nkey SELECT\nwait 5\nscreen");
			string[] screens = output.ToString().Split("--- screen").Skip(1).ToArray();
			Assert.Contains("合戦参加者", screens[0]);
			Assert.Contains("200両", screens[0]);
			Assert.Contains("山賊の討伐に向かいます", screens[1]);
			// the march: the lord's cost and each member's
			Assert.Equal(main.AppData.START_MONEY - 200 - 15, App().save_.lngs[0]);
			Assert.Same(War(), form.FormManager.GetInstance().GetTopForm());
			Assert.Contains("山賊の頭", screens[2]);
			// The battle force holds one entry, 1.
			Assert.Equal(new[] { 1 }, App().warBattleForce_);
		}

		[Fact]
		public void BlowWithNoTargetLandsOnTheFoeAhead()
		{
			StringWriter output = new StringWriter();
			host.Host game = Game(output, TO_BANDITS + PARTY + MARCH);
			// Steps until the battle proper starts, at most 400 steps.
			for (int i = 0; i < 400 && War().state_ != form.ActionForm.STATE_WAR; i++) Step(game);
			battle.Fighter hanzo = (battle.Fighter)War().players_.elementData[0];
			battle.Fighter enemy = (battle.Fighter)War().enemies_.elementData[0];
			// The foe is put 15 units ahead on the same grid row, where a blow without a target
			// should land.
			enemy.x_ = hanzo.x_ + 15;
			enemy.gridYi_ = hanzo.gridYi_;
			// 半蔵's blow, queued with no target, lands on the foe ahead of him
			hanzo.ClearScript();
			// Both targets are -1, so the attack has no target and must find the foe ahead.
			hanzo.AddCommandAttack(14, -1, -1);
			int hp = enemy.hp_;
			game.Command("wait 8");
			Assert.True(enemy.hp_ < hp);
		}

		[Fact]
		public void BattlePlaysOutInTurnsAndTroopsFall()
		{
			StringWriter output = new StringWriter();
			host.Host game = Game(output, TO_BANDITS + PARTY + MARCH);
			int turns = 0;
			for (int i = 0; i < 400 && War().state_ != form.ActionForm.STATE_WAR_RESULT; i++) {
				Step(game);
				// A turn counts once, on frame 1 of its turn state.
				if (War().state_ == form.ActionForm.STATE_WAR_TURN && War().frame_ == 1) turns++;
			}
			Assert.True(turns >= 1);
			Assert.Equal(form.ActionForm.STATE_WAR_RESULT, War().state_);
			// 半蔵's troop of 1 stands while he does, though hit
			Assert.Equal(0, War().warWinner_);
			// The numbers drawn at (114,229) and (234,229) are the two sides' troops: 1 for the
			// party and 0 for the foe after the win.
			Assert.Contains("(114,229) 1\n", Screen(game, output));
			Assert.Contains("(234,229) 0\n", Screen(game, output));
		}

		private static string Screen(host.Host game, StringWriter output)
		{
			game.Command("screen");
			return Play.LastScreen(output.ToString());
		}

		[Fact]
		public void ShootersFireFlightsThatHit()
		{
			StringWriter output = new StringWriter();
			host.Host game = Game(output, "");
			App().characters_[2].ChangeState(2);
			// Character 2 is made available and given equipment 3; DOWN then SELECT adds it to the
			// party as a shooter.
			App().characters_[2].SetEquip(0, 3);
			Commands(game, TO_BANDITS + "key SELECT\nwait 1\nkey SELECT\nkey DOWN\nkey SELECT\nkey SOFT2\nwait 2\n" + MARCH);
			bool flew = false;
			int enemyPower = App().lordData_[2].GetSoldierPowerMax(0);
			for (int i = 0; i < 400 && War().state_ != form.ActionForm.STATE_WAR_RESULT; i++) {
				Step(game);
				if (War().flights_.elementCount > 0) flew = true;
			}
			Assert.True(flew);
			Assert.Contains("(234,229) ", Screen(game, output));
			// The foe's troops ending below its maximum shows that the flights hit.
			Assert.DoesNotContain("(234,229) " + enemyPower + "\n", Screen(game, output));
		}

		[Fact]
		public void WinConquersTheLordAndBringsItsReward()
		{
			StringWriter output = new StringWriter();
			host.Host game = Game(output, TO_BANDITS + PARTY + MARCH);
			for (int i = 0; i < 600 && War().state_ != form.ActionForm.STATE_WAR_RESULT; i++) Step(game);
			Assert.Equal(0, War().warWinner_);
			// Steps until the action form is no longer on top, then checks the world-map reward
			// state.
			for (int i = 0; i < 200 && form.FormManager.GetInstance().GetTopForm() == War(); i++) Step(game);
			Assert.Equal(form.GameForm.STATE_WORLD_ANIMAL, App().frmGame_.state_);
			// Ten rounds of waiting and SELECT page through the reward talk.
			for (int i = 0; i < 10; i++) Commands(game, "wait 10\nkey SELECT");
			Assert.Equal(2, App().lordData_[2].state_);
			Assert.Contains(App().itemData_, item => item.category_ == 4 && item.stock_ > 0);
			// A fresh dump joined with the whole output finds the line whether it shows now or was
			// drawn earlier.
			Assert.Contains("山賊の頭 攻略済み", Screen(game, output) + output.ToString());
			// the war is over: from the bandits' info, 武田's page sets out on another
			Steps(game, 20);
			Commands(game, "key SELECT\nwait 2\nkey LEFT\nwait 1\nkey SELECT\nwait 2");
			// -1 for warLord_ means no war is active, so a new war party can be formed.
			Assert.Equal(-1, App().warLord_);
			Assert.Contains("合戦参加者", Screen(game, output));
		}

		[Fact]
		public void RetreatFromTheBattleMenuEndsTheWar()
		{
			StringWriter output = new StringWriter();
			host.Host game = Game(output, TO_BANDITS + PARTY + MARCH + "wait 20\nkey SOFT2\nwait 1\nkey DOWN\nkey DOWN\nkey SELECT\nwait 1\nkey LEFT\nkey SELECT\nwait 2");
			// -99 is the result that a retreat leaves.
			Assert.Equal(-99, App().warResult_);
			for (int i = 0; i < 30 && form.FormManager.GetInstance().GetTopForm() == War(); i++) game.Command("wait 1");
			Assert.Equal(form.GameForm.STATE_WORLD, App().frmGame_.state_);
			Assert.Equal(-1, App().warLord_);
		}

		[Fact]
		public void PartyLargerThanTheMaximumIsRefused()
		{
			StringWriter output = new StringWriter();
			host.Host game = Game(output, "");
			// Characters 2 to 5 are made available. With 半蔵, the four picked below exceed the
			// maximum of 3.
			for (int i = 2; i <= 5; i++) App().characters_[i].ChangeState(2);
			Commands(game, TO_BANDITS + "key SELECT\nwait 1\nkey SELECT\nkey DOWN\nkey SELECT\nkey DOWN\nkey SELECT\nkey DOWN\nkey SELECT\nkey SOFT2\nwait 1\nscreen");
			Assert.Contains("参加出来る最大人数を", Play.LastScreen(output.ToString()));
			Assert.Equal(3, App().GetBattleForceMax(App().lordData_[2]));
		}

		[Fact]
		public void MarchOnADaimyoThenTheConquestRewardWithItsChests()
		{
			StringWriter output = new StringWriter();
			// the shogunate's foot and horse strengthened to 200: its army fights beside the village
			host.Host game = Game(output, "key SOFT2\nkey DOWN\nkey DOWN\nkey DOWN\nkey DOWN\nkey DOWN\nkey SELECT\nwait 2\nkey SELECT\nwait 150\nkey SELECT\nkey DOWN\nkey DOWN\nkey DOWN\nkey SELECT\nwait 150\nkey SELECT\nwait 1\nkey SOFT2\nwait 1");
			// Goes to the world map, picks 武田, sends the party and confirms the march.
			Commands(game, WorldTests.WORLD + "key UP\nkey RIGHT\nkey RIGHT\nkey RIGHT\nkey RIGHT\nkey SELECT\nwait 2\nkey SELECT\nwait 2\n" + PARTY + "key RIGHT\nkey RIGHT\nkey SELECT\nwait 2\nkey SELECT\nkey SELECT\nkey SELECT\nkey SELECT");
			Assert.True(App().warMarching_);
			// 道場 is buildable only once 武田 is conquered
			Assert.Equal(0, App().chipModels_[8].state_);
			for (int i = 0; i < 300 && form.FormManager.GetInstance().GetTopForm() != War(); i++) Step(game);
			Assert.Same(War(), form.FormManager.GetInstance().GetTopForm());
			// Steps for up to 3000 frames until the battle ends and the game form is on top again.
			for (int i = 0; i < 3000 && form.FormManager.GetInstance().GetTopForm() != App().frmGame_; i++) Step(game);
			Assert.Equal(form.GameForm.STATE_WORLD_CONQUEST, App().frmGame_.state_);
			// The conquest opens two chests.
			Assert.Equal(2, App().frmGame_.worldOpenCasket_.Length);
			long before = App().save_.lngs[0];
			for (int i = 0; i < 20; i++) Commands(game, "wait 10\nscreen\nkey SELECT");
			Assert.Equal(form.GameForm.STATE_WORLD, App().frmGame_.state_);
			// the conquest's talk, then its reward: pushed in one update, read in that order
			string talks = output.ToString();
			// InRange(a, 0, b − 1) holds only when the talk's text comes before the reward's text
			// and both are found.
			Assert.InRange(talks.IndexOf("武田信玄を攻略しました"), 0, talks.IndexOf("報酬として") - 1);
			Assert.Equal(2, App().lordData_[1].state_);
			Assert.Equal(1, App().GetConquestTotal());
			// The conquest pays the lord's reward money on top of the money held before.
			Assert.Equal(before + App().lordData_[1].GetRewardMoney(), App().save_.lngs[0]);
			Assert.Equal(1, App().chipModels_[8].state_);
			// Report index 7 is read here and compared after the chests are opened.
			long other = App().recordReports_[1][0][7];
			for (int i = 0; i < 5; i++) Commands(game, "wait 70\nkey SELECT");
			Assert.True(App().itemData_[5].stock_ > 0);
			// its 財宝 is paid besides the 天下統一 reward, booked as other income
			Assert.Equal(other + App().lordData_[1].winItems_[1][1] + 50000, App().recordReports_[1][0][7]);
		}
	}
}
