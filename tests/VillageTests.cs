/*
 * Plays the village on the main map: time passing, shops selling, events, and the game form's
 * build, road, demolish and move modes. "using static Play" lets the tests call Game, Steps,
 * Commands and App unqualified. Build(i) and Cursor(xi, yi) are the shared steps: the first picks
 * facility i in the build menu, and the second puts the cursor on a map chip. Tests check the
 * form's state constants, the money in save_.lngs[0] and the buildings in map_.mapchips_, which is
 * indexed row first.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace tests
{
	using static Play;
	public class VillageTests
	{
		// The build menu: the main menu's first item, then the facility at index i of the category.
		private static string Build(int i)
		{
			// Repeat gives i RIGHT presses. Build(1) presses RIGHT once, landing on the facility
			// the tests below find to be 茶屋, priced at 800.
			return "key SOFT2\nkey SELECT\nwait 2\n" + string.Concat(Enumerable.Repeat("key RIGHT\n", i)) + "key SELECT\nwait 1\nkey SELECT\nkey SELECT\nwait 1\n";
		}


		[Fact]
		public void TimePassesPeopleWalkAndMoneyChanges()
		{
			StringWriter output = new StringWriter();
			// The script given to Game runs first, so the first dump shows the starting date.
			host.Host game = Game(output, "screen");
			Steps(game, 1500);
			game.Command("screen");
			string[] screens = output.ToString().Split("--- screen").Skip(1).ToArray();
			Assert.Contains("1年1月1週", screens[0]);
			Assert.Contains("1年2月1週", screens[1]);
			main.AppData apdat = App();
			Assert.NotEqual(main.AppData.START_MONEY, apdat.save_.lngs[0]);
			// Some income and cost must have been recorded in the month's report.
			Assert.True(apdat.recordReports_[1][0][0] > 0);
			Assert.True(apdat.recordReports_[1][1][4] > 0);
			game.Building teaHouse = apdat.map_.Buildings(data.ChipModel.TYPE_SHOP)[0];
			Assert.True(teaHouse.GetVisitorNum() > 0);
			// elementData is untyped, so the first villager in the humans_[0] group is cast to
			// Human.
			game.Human villager = (game.Human)apdat.humans_[0].elementData[0];
			Assert.NotNull(villager.workshop_);
			Assert.Equal(data.ChipModel.TYPE_FIELD, villager.workshop_.model_.type_);
		}

		[Fact]
		public void TravellersLeaveTheOnlyShopSoThatOthersComeIn()
		{
			host.Host game = Game(new StringWriter(), "");
			// More than 4 visitors over 2500 steps shows that travellers leave the only shop and
			// make room for others.
			Steps(game, 2500);
			Assert.True(App().map_.Buildings(data.ChipModel.TYPE_SHOP)[0].GetVisitorNum() > 4);
		}

		[Fact]
		public void ConditionMetLaterInTheSessionIsSeenAtANewWeek()
		{
			host.Host game = Game(new StringWriter(), "");
			Steps(game, 100);
			// Both characters change state only after 100 steps, and event 201 must be seen within
			// the next 500.
			App().characters_[2].ChangeState(2);
			App().characters_[3].ChangeState(2);
			Steps(game, 500);
			Assert.True(App().CheckAlreadyEvent(201));
		}

		[Fact]
		public void ShopSellsItsSaleItemFromPermittedMaterials()
		{
			StringWriter output = new StringWriter();
			host.Host game = Game(output, "key SOFT2\nkey UP\nkey UP\nkey UP\nkey SELECT\nwait 1\nkey DOWN\nkey DOWN\nkey DOWN\nkey SELECT\nwait 2\nkey SELECT\nwait 1\nkey SOFT2\nwait 1");
			game.Building tea = App().map_.Buildings(data.ChipModel.TYPE_SHOP)[0];
			Cursor(tea.mapchip_.xi_, tea.mapchip_.yi_);
			Commands(game, "key SELECT\nwait 1\nkey SELECT\nwait 1\nkey SELECT\nwait 1\nkey SOFT2\nwait 1");
			// The stock is set to 10 so that the final stock can be worked out exactly.
			App().itemData_[0].stock_ = 10;
			Steps(game, 1200);
			// Each log line ending " 100両" counts as one sale at 100.
			int sold = Enumerable.Range(0, tea.log_.Size()).Count(i => ((string)tea.log_.ElementAt(i)).EndsWith(" 100両"));
			int grown = App().map_.Buildings(data.ChipModel.TYPE_FIELD).Sum(f => f.stock_);
			Assert.True(sold > 0);
			// Each sale uses two of item 0, and harvests add the fields' stock; e.g. 3 sales and 4
			// grown give 10 + 4 − 6 = 8.
			Assert.Equal(10 + grown - 2 * sold, App().itemData_[0].stock_);
			// the travellers' buy logs name what they bought
			int[][] buys = Enumerable.Range(0, App().humans_[1].elementCount).SelectMany(i => ((game.Human)App().humans_[1].elementData[i]).buyLog_).ToArray();
			Assert.Contains(buys, b => b[1] == tea.saleItem_ && b[2] == 100);
		}

		[Fact]
		public void BuildingAFacilityCostsItsPriceAndItWorksOnceBuilt()
		{
			StringWriter output = new StringWriter();
			host.Host game = Play.Game(output, Build(1));
			main.AppData apdat = App();
			Assert.Equal(form.GameForm.STATE_BUILD, apdat.frmGame_.state_);
			Cursor(8, 11);
			// The chip is taken before SELECT, so it can be checked once the building is placed on
			// it.
			game.MapChip chip = apdat.frmGame_.GetCursorChip();
			game.Command("key SELECT");
			Assert.Equal(main.AppData.START_MONEY - 800, apdat.save_.lngs[0]);
			game.Building shop = chip.GetBuilding();
			Assert.Equal("茶屋", shop.name_);
			Assert.True(chip.IsConstructing());
			// Waiting buildMaxWait_ frames must finish the construction.
			game.Command("wait " + shop.buildMaxWait_);
			Assert.False(chip.IsConstructing());
		}

		// The cursor on the chip (xi, yi), as a tap would put it.
		private static void Cursor(int xi, int yi)
		{
			// mapchips_ is indexed [row][column]. The offsets of 30 and 15 from the chip's drawn
			// position put the cursor where a tap would.
			game.MapChip chip = App().map_.mapchips_[yi][xi];
			App().frmGame_.SetCursor(chip.GetDrawX() + 30, chip.GetDrawY() + 15);
		}


		[Fact]
		public void PlacementIsRefusedOnAnOccupiedChipOrWithoutMoney()
		{
			StringWriter output = new StringWriter();
			host.Host game = Play.Game(output, Build(0));
			main.AppData apdat = App();
			// After Build(0) the cursor sits on a chip that already holds a building.
			Assert.NotNull(apdat.frmGame_.GetCursorChip().GetBuilding());
			game.Command("key SELECT");
			// The refusal keeps the build mode and spends no money.
			Assert.Equal(form.GameForm.STATE_BUILD, apdat.frmGame_.state_);
			Assert.Equal(main.AppData.START_MONEY, apdat.save_.lngs[0]);
			game.Command("key SOFT2");
			// 100 is below the facility's price, so the next placement must fail.
			apdat.save_.lngs[0] = 100;
			Commands(game, "key SOFT2\nkey SELECT\nwait 2\nkey RIGHT\nkey SELECT\nwait 1\nscreen");
			Assert.Contains("資金が足りません", Play.LastScreen(output.ToString()));
			Assert.Equal(form.GameForm.STATE_NORMAL, apdat.frmGame_.state_);
		}

		[Fact]
		public void RoadDemolishAndMoveChangeTheMap()
		{
			StringWriter output = new StringWriter();
			host.Host game = Play.Game(output, "");
			main.AppData apdat = App();
			game.Map map = apdat.map_;
			// a road from (7,12) to (9,12)
			Commands(game, "key SOFT2\nkey SELECT\nwait 2\nkey RIGHT\nkey RIGHT\nkey SELECT\nwait 1\nkey SELECT\nkey SELECT\nwait 1");
			Assert.Equal(form.GameForm.STATE_ROAD, apdat.frmGame_.state_);
			Cursor(7, 12);
			game.Command("key SELECT");
			Cursor(9, 12);
			game.Command("key SELECT");
			Assert.True(map.mapchips_[12][7].IsRoad() && map.mapchips_[12][8].IsRoad() && map.mapchips_[12][9].IsRoad());
			// Three road chips at 20 each cost 60.
			Assert.Equal(main.AppData.START_MONEY - 3 * 20, apdat.save_.lngs[0]);
			// demolish its end
			Commands(game, "key SOFT2\nkey SELECT\nwait 2\nkey LEFT\nkey LEFT\nkey SELECT\nwait 1");
			Assert.Equal(form.GameForm.STATE_DESTRUCT, apdat.frmGame_.state_);
			Cursor(9, 12);
			game.Command("key SELECT");
			Assert.True(map.mapchips_[12][9].IsEmptyChip());
			// move the tea house beside the road: it keeps what it has earned
			game.Building before = map.mapchips_[6][7].GetBuilding();
			before.visitorNum_ = 3;
			before.log_.AddElement("旅人 40両");
			Commands(game, "key SOFT2\nkey SELECT\nwait 2\nkey LEFT\nkey SELECT\nwait 1");
			Assert.Equal(form.GameForm.STATE_REPLACE, apdat.frmGame_.state_);
			Cursor(7, 6);
			game.Command("key SELECT");
			Cursor(8, 11);
			game.Command("key SELECT");
			Assert.Null(map.mapchips_[6][7].GetBuilding());
			Assert.Equal("茶屋", map.mapchips_[11][8].GetBuilding().name_);
			Assert.Equal(3, map.mapchips_[11][8].GetBuilding().visitorNum_);
			Assert.Equal(1, map.mapchips_[11][8].GetBuilding().log_.Size());
			Assert.Equal(form.GameForm.STATE_NORMAL, apdat.frmGame_.state_);
		}

		[Fact]
		public void BuildListOffersInfoOnlyOnACellThatHoldsAModel()
		{
			StringWriter output = new StringWriter();
			// Two DOWN presses leave the build list on a cell with no model, where SOFT1 must
			// neither open anything nor show 情報.
			host.Host game = Game(output, "key SOFT2\nkey SELECT\nwait 2\nkey DOWN\nkey DOWN\nwait 1\nkey SOFT1\nwait 1\nscreen");
			form.SubForm top = (form.SubForm)form.FormManager.GetInstance().GetTopForm();
			Assert.Equal(17, top.type_);
			Assert.DoesNotContain("情報", Play.LastScreen(output.ToString()));
		}

		[Fact]
		public void SelectOnABuildingOpensItsInfo()
		{
			// SELECT straight after the start opens the info of the building under the first
			// cursor, 半蔵's house.
			string output = Play.Run(SaveTests.NEW_GAME + "key SELECT\nwait 1\nscreen");
			string screen = Play.LastScreen(output);
			Assert.Contains("長屋", screen);
			Assert.Contains("維持費", screen);
			Assert.Contains("半蔵さんの家", screen);
		}

		[Fact]
		public void EventTalkShowsItsLinesAndSelectPagesThrough()
		{
			StringWriter output = new StringWriter();
			host.Host game = Game(output, "");
			// Money over 50000 must raise the event within 20 frames; two SELECTs page through its
			// talk.
			App().save_.lngs[0] = 60000;
			Commands(game, "wait 20\nscreen\nkey SELECT\nkey SELECT\nwait 30\nscreen\nkey SELECT\nkey SELECT\nwait 1\nscreen");
			string[] screens = output.ToString().Split("--- screen").Skip(1).ToArray();
			Assert.Contains("資金が50000両を超えました", screens[0]);
			Assert.Contains("施設を増やして", screens[1]);
			Assert.DoesNotContain("施設を増やして", screens[2]);
			Assert.True(App().CheckAlreadyEvent(200));
		}
	}
}
