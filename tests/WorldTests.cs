/*
 * Covers the world map and the land around the village: the lords listed with their forces info,
 * strengthening the shogunate's troops, developing land with a deed, the flag and payment for a
 * conquered lord, treasure chests and newcomers walking in. WORLD is the menu path to the world
 * map and is reused by WarTests. Tests mix scripted keys with direct writes to AppData, such as
 * setting a lord's state, to reach a case quickly.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace tests
{
	using static Play;
	public class WorldTests
	{
		/// <summary>
		/// SOFT2 opens the main menu, and its third item leads to the world map.
		/// </summary>
		public const string WORLD = "key SOFT2\nkey DOWN\nkey DOWN\nkey SELECT\nwait 2\n";



		[Fact]
		public void MapShowsTheLordsAndSelectOpensForcesInfo()
		{
			string[] screens = Play.Run(SaveTests.NEW_GAME + WORLD + "screen\nkey UP\nkey RIGHT\nkey RIGHT\nkey RIGHT\nkey RIGHT\nscreen\nkey SELECT\nwait 2\nscreen\nkey SOFT2\nkey SOFT2\nwait 1\nscreen").Split("--- screen").Skip(1).ToArray();
			Assert.Contains("天下", screens[0]);
			Assert.Contains("武田信玄 攻略可能", screens[1]);
			Assert.Contains("勢力情報", screens[2]);
			Assert.Contains("武田信玄", screens[2]);
			Assert.Contains("[soft]  | メニュー", screens[3]);
		}

		[Fact]
		public void TroopStrengtheningPaysAndGrowsToItsLimit()
		{
			StringWriter output = new StringWriter();
			host.Host game = Game(output, WORLD + "key DOWN\nkey RIGHT\nkey SELECT\nwait 2\nkey SELECT\nwait 2\nkey SELECT\nwait 150\nkey SELECT\nwait 2");
			data.LordData shogunate = App().lordGeneral_;
			// One strengthening gives 100 + 20 × POWER_ADD and costs 200; the next one must cost
			// 400.
			Assert.Equal(100 + 20 * data.LordData.POWER_ADD, shogunate.GetSoldierPowerMax(0));
			Assert.Equal(main.AppData.START_MONEY - 200, App().save_.lngs[0]);
			Assert.Equal(400, shogunate.GetSoldierUpCost(0));
			// A large addition must be capped at POWER_LIMIT.
			shogunate.soldierAddition_[0] = 1000;
			Assert.Equal(data.LordData.POWER_LIMIT, shogunate.GetSoldierPowerMax(0));
		}

		[Fact]
		public void LandDeedDevelopsATerritory()
		{
			StringWriter output = new StringWriter();
			host.Host game = Game(output, "");
			game.MapChip chip = App().map_.mapchips_[2][3];
			App().frmGame_.SetCursor(chip.GetDrawX() + 30, chip.GetDrawY() + 15);
			Play.Commands(game, "key SELECT\nwait 1\nscreen\nkey SELECT\nwait 1\nkey LEFT\nkey SELECT\nwait 30");
			Assert.Contains("土地の情報", Play.LastScreen(output.ToString()));
			Assert.Equal(2, App().territoryData_[2].state_);
			Assert.Equal(0, App().save_.ints[33]);
			// CheckLot takes the column first, so (3, 2) is the chip at mapchips_[2][3].
			Assert.True(App().map_.CheckLot(3, 2));
			game.Command("screen");
			Assert.Contains("西の丘の", Play.LastScreen(output.ToString()));
		}

		[Fact]
		public void TerritoryOfAConqueredLordGetsItsFlag()
		{
			StringWriter output = new StringWriter();
			host.Host game = Game(output, "");
			// The lord's state is set to 2 directly. Within 60 steps the game must pay 50000 and
			// flag territory 1.
			App().lordData_[1].state_ = 2;
			for (int i = 0; i < 60; i++) Step(game);
			Assert.Equal(main.AppData.START_MONEY + 50000, App().save_.lngs[0]);
			Assert.True(App().territoryData_[1].capture_);
			Assert.Equal(form.GameForm.STATE_NORMAL, App().frmGame_.state_);
		}

		[Fact]
		public void TreasureChestOpensAndGrantsItsItem()
		{
			StringWriter output = new StringWriter();
			host.Host game = Game(output, "");
			Steps(game, 500);
			// After 500 steps a chest must stand on chip (9, 9).
			game.MapChip chest = App().map_.mapchips_[9][9];
			App().frmGame_.SetCursor(chest.GetDrawX() + 30, chest.GetDrawY() + 15);
			game.Command("key SELECT");
			Assert.Equal(form.GameForm.STATE_CASKET, App().frmGame_.state_);
			// Opening the chest must give one of item 2.
			Assert.Equal(1, App().itemData_[2].stock_);
			Play.Commands(game, "wait 40\nkey SELECT\nwait 30");
			Assert.Equal(form.GameForm.STATE_NORMAL, App().frmGame_.state_);
			Assert.Null(chest.GetBuilding());
		}

		[Fact]
		public void NewVillagersWalkIn()
		{
			StringWriter output = new StringWriter();
			host.Host game = Game(output, "key SOFT2\nkey DOWN\nkey SELECT\nkey UP\nkey SELECT\nwait 2\nkey SELECT\nwait 1\nkey LEFT\nkey SELECT\nwait 2");
			Assert.Equal(form.GameForm.STATE_JOIN, App().frmGame_.state_);
			// The newcomer starts on the map's entrance chip and walks to its house within 200
			// frames.
			game.Human newcomer = App().SearchHuman(2);
			Assert.Same(App().map_.GetEntrance(), newcomer.chip_);
			game.Command("wait 200");
			Assert.Equal(form.GameForm.STATE_NORMAL, App().frmGame_.state_);
			Assert.Same(newcomer.house_.mapchip_, newcomer.chip_);
		}
	}
}
