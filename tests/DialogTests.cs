/*
 * Drives the game's menus, dialogs and forms through the host after the new-game opening, then
 * checks each printed screen and the game state left behind. Menu builds the key sequence that
 * opens a main-menu entry and, optionally, a submenu entry. Screens plays a whole run and splits
 * its printout into one piece per `screen` command. Tests that act mid-play use Play.Game instead:
 * they keep the host and its StringWriter and read the singleton AppData through App() between
 * commands. Because that state is shared, the assembly runs tests one at a time.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace tests
{
	using static Play;
	public class DialogTests
	{
		// The main menu's item i, then the submenu's item j (-1: none).
		private static string Menu(int i, int j = -1)
		{
			// SOFT2 opens the main menu and each DOWN moves one entry. For example, Menu(6, 3)
			// sends SOFT2, six DOWNs, SELECT and wait 1, then three DOWNs, SELECT and wait 2.
			string s = "key SOFT2\n" + string.Concat(Enumerable.Repeat("key DOWN\n", i)) + "key SELECT\nwait 1\n";
			if (j >= 0) s += string.Concat(Enumerable.Repeat("key DOWN\n", j)) + "key SELECT\nwait 2\n";
			return s;
		}

		private static string[] Screens(string input)
		{
			// Text before the first marker comes ahead of any `screen` command, so Skip(1) leaves
			// screens[0] as the first screen's printout. Each call gets a fresh save folder and
			// plays a new game.
			return Play.Run(SaveTests.NEW_GAME + input).Split("--- screen").Skip(1).ToArray();
		}



		[Fact]
		public void MainMenuAndItsSubmenus()
		{
			// SOFT2 alone shows the main menu; the other lines open entries 6, 1 and 7 and check a
			// title each shows.
			Assert.Contains("システム", Screens("key SOFT2\nwait 1\nscreen")[0]);
			Assert.Contains("収支報告", Screens(Menu(6) + "screen")[0]);
			Assert.Contains("人材の登用", Screens(Menu(1) + "screen")[0]);
			Assert.Contains("説明書", Screens(Menu(7) + "screen")[0]);
		}

		[Fact]
		public void VillagersListInfoEquipTrainingAndFind()
		{
			StringWriter output = new StringWriter();
			// The host is kept so the test can go on command by command and read AppData between
			// steps.
			host.Host game = Game(output, Menu(1, 0) + "key RIGHT\nscreen\nkey SELECT\nwait 1\nscreen");
			string[] screens = output.ToString().Split("--- screen").Skip(1).ToArray();
			Assert.Contains("体力", screens[0]);
			Assert.Contains("半蔵", screens[1]);
			Assert.Contains("火遁の術", screens[1]);
			// Taken before the purchase so the later asserts read the same character object as its
			// fields change.
			data.Character hanzo = App().characters_[1];
			// the weapon slot: the shuriken on sale is bought and worn
			game.Command("key SELECT");
			game.Command("key SELECT");
			game.Command("key LEFT");
			game.Command("key SELECT");
			game.Command("wait 2");
			// The 300 paid and the stock falling to 0 show the shop's shuriken went straight into
			// weapon slot 0, where GetStatus(4) reads 20.
			Assert.Equal(3, hanzo.equip_[0]);
			Assert.Equal(main.AppData.START_MONEY - 300, App().save_.lngs[0]);
			Assert.Equal(20, hanzo.GetStatus(4));
			Assert.Equal(0, App().itemData_[3].stock_);
			// SOFT1 on the worn slot takes the weapon off, putting it back in stock and leaving
			// the slot at -1.
			game.Command("key SOFT1");
			Assert.Equal(1, App().itemData_[3].stock_);
			Assert.Equal(-1, hanzo.equip_[0]);
			// find in the village (the left soft key finds once the cursor is off the worn weapon)
			game.Command("key UP");
			game.Command("key SOFT1");
			game.Command("wait 1");
			Assert.Equal(form.GameForm.STATE_CATCH, App().frmGame_.state_);
		}

		[Fact]
		public void TrainingPaysAndRaisesTheStats()
		{
			StringWriter output = new StringWriter();
			// The wait 150 lets training run before the closing SELECT; it costs 100 and takes the
			// level to 2.
			host.Host game = Game(output, Menu(1, 0) + "key RIGHT\nkey RIGHT\nkey SELECT\nwait 1\nkey SELECT\nwait 150\nkey SELECT\nwait 2");
			data.Character hanzo = App().characters_[1];
			Assert.Equal(2, hanzo.level_);
			Assert.Equal(main.AppData.START_MONEY - 100, App().save_.lngs[0]);
			Assert.True(hanzo.status_[0] > hanzo.baseStatus_[0]);
		}

		[Fact]
		public void RecruitPaysAndTheVillagerWalksIn()
		{
			// screens[0] is the recruit list, printed before the SELECT, LEFT, SELECT that confirm
			// the 400 payment.
			string[] screens = Screens(Menu(1, 3) + "screen\nkey SELECT\nwait 1\nkey LEFT\nkey SELECT\nwait 3");
			Assert.Contains("お菊", screens[0]);
			Assert.Contains("400両", screens[0]);
			Assert.True(App().characters_[2].CheckVillage());
			Assert.Equal(main.AppData.START_MONEY - 400, App().save_.lngs[0]);
			Assert.NotNull(App().SearchHuman(2));
		}

		[Fact]
		public void ShopResearchAndMaterials()
		{
			data.ItemData shuriken;
			StringWriter output = new StringWriter();
			host.Host game = Game(output, Menu(3) + "key SELECT\nwait 1\nscreen");
			shuriken = App().itemData_[3];
			Assert.Equal(1, shuriken.stock_);
			// After one purchase price_ reads 330 while the money fell by 300, so the sale is
			// charged at the price before it rises.
			Assert.Equal(330, shuriken.price_);
			Assert.Equal(main.AppData.START_MONEY - 300, App().save_.lngs[0]);
			Assert.Contains("毎度", output.ToString());
			// Closes the shop, then opens main-menu entry 4 and confirms its action, which costs
			// another 200.
			Play.Commands(game, "key SELECT\nkey SELECT\nwait 1\nkey SOFT2\nwait 1\nkey SELECT\nkey SELECT\nwait 1\n" + Menu(4) + "key SELECT\nwait 1\nkey LEFT\nkey SELECT\nwait 2");
			Assert.Equal(4, App().save_.ints[25]);
			Assert.Equal(2, App().itemData_[4].state_);
			Assert.Equal(main.AppData.START_MONEY - 300 - 200, App().save_.lngs[0]);
			// Menu(6, 3) and SELECT reach the first row by keys; the tap test below reaches the
			// same row by touch.
			Play.Commands(game, Menu(6, 3) + "key SELECT\nwait 1");
			Assert.Equal(1, App().save_.ints[35]);
		}

		[Fact]
		public void ShopOffersAllAndOnlyTheTabsWithSomethingOnSale()
		{
			// LEFT changes the shop's tab; the screen must show the building's count and the
			// animal tab.
			string screen = Screens(Menu(3) + "key LEFT\nwait 1\nscreen")[0];
			Assert.Contains("かぼちゃ家 4/4", screen);
			Assert.Contains("動物", screen);
		}

		[Fact]
		public void ModelInfoFromTheBuildListOffersNoRename()
		{
			// Reached from the build list, the model info shows an empty left soft label and only
			// the back label on the right, so it offers no rename.
			Assert.Contains("[soft]  | 戻る", Screens("key SOFT2\nkey SELECT\nwait 2\nkey SOFT1\nwait 1\nkey SOFT1\nwait 1\nscreen")[0]);
		}

		[Fact]
		public void ReportBooksAPurchaseUnderTheShop()
		{
			string screen = Screens(Menu(3) + "key SELECT\nwait 1\nkey SELECT\nkey SELECT\nwait 1\nkey SOFT2\nwait 1\nkey SELECT\nkey SELECT\nwait 1\n" + Menu(6, 2) + "screen")[0];
			// The regex takes the number before ') お店' on its line; the amount must carry the same
			// number. For example, ',64) お店' needs ',64) 300両'.
			string y = System.Text.RegularExpressions.Regex.Match(screen, @",(\d+)\) お店\n").Groups[1].Value;
			Assert.Contains("," + y + ") 300両", screen);
		}

		[Fact]
		public void TapOnAPermitArrowTogglesItsRow()
		{
			// Two taps at fixed surface points hit the arrows of two rows, and each sets its own
			// save int to 1.
			Screens(Menu(6, 3) + "tap 144 88\nwait 1\ntap 204 112\nwait 1");
			Assert.Equal(1, App().save_.ints[35]);
			Assert.Equal(1, App().save_.ints[36]);
		}

		[Fact]
		public void FacilityInfoRenameAndSaleItem()
		{
			StringWriter output = new StringWriter();
			host.Host game = Game(output, "");
			// The cursor goes onto the first shop's chip, offset from its draw position, so SELECT
			// opens that facility's info.
			game.MapChip tea = App().map_.Buildings(data.ChipModel.TYPE_SHOP)[0].mapchip_;
			App().frmGame_.SetCursor(tea.GetDrawX() + 30, tea.GetDrawY() + 15);
			// Each `text` line gives what the text-entry panel returns. The first name is
			// accepted; the second is refused with a message and leaves the name unchanged. The
			// three SELECTs end on sale item 7.
			Play.Commands(game, "key SELECT\nwait 1\nscreen\ntext 茶屋みどり\nkey SOFT1\nwait 1\ntext 馬鹿\nkey SOFT1\nwait 1\nscreen\nkey SELECT\nkey SELECT\nkey SELECT\nwait 1");
			string[] screens = output.ToString().Split("--- screen").Skip(1).ToArray();
			Assert.Contains("来客", screens[0]);
			Assert.Contains("不可使用禁用词，请重试", screens[1]);
			game.Building shop = tea.GetBuilding();
			Assert.Equal("茶屋みどり", shop.name_);
			Assert.Equal(7, shop.saleItem_);
		}

		[Fact]
		public void VillageInfoUpkeepAndReport()
		{
			// SELECT and then DOWN move from the village info to its upkeep detail, printed as
			// screens[1].
			string[] screens = Screens(Menu(6, 0) + "screen\nkey SELECT\nwait 1\nkey DOWN\nwait 1\nscreen");
			Assert.Contains("里の情報", screens[0]);
			Assert.Contains("1人", screens[0]);
			Assert.Contains("維持費の詳細", screens[1]);
			Assert.Contains("310両", screens[1]);
			Assert.Contains("収支報告", Screens(Menu(6, 2) + "screen")[0]);
		}

		[Fact]
		public void TapLowOnAScrollBarSelectsARowBelowThoseShown()
		{
			// A tap low on the list's scroll bar must both scroll the list and select row 7 or
			// later.
			host.Host game = Game(new StringWriter(), Menu(6, 1) + "key SELECT\nwait 1\ntap 224 180\nwait 1");
			form.SubForm list = (form.SubForm)form.FormManager.GetInstance().GetTopForm();
			Assert.Equal(form.SubForm.TYPE_FACILITY_LIST, list.type_);
			Assert.True(list.select_ >= 7 && list.scrollValue_ > 0);
		}

		[Fact]
		public void FacilityKindsAndListFindOnTheMap()
		{
			// DOWN and SELECT pick the kind after 'all'. The last SELECT, on a listed facility,
			// returns to the map in catch state.
			string[] screens = Screens(Menu(6, 1) + "screen\nkey DOWN\nkey SELECT\nwait 1\nscreen\nkey SELECT\nwait 1");
			Assert.Contains("全て", screens[0]);
			Assert.Contains("長屋", screens[1]);
			Assert.Equal(form.GameForm.STATE_CATCH, App().frmGame_.state_);
		}

		[Fact]
		public void ManualAndConfig()
		{
			Assert.Contains("忍びの里へようこそ", Screens(Menu(7, 2) + "screen")[0]);
			// In the config, LEFT, two DOWNs and RIGHT change settings, and SOFT2 stores them. The
			// results read back as sysSave int 3 at 2, volume 0 at 102 (2 * 51), and orientation
			// still unset.
			Screens(Menu(7, 1) + "key LEFT\nkey DOWN\nkey DOWN\nkey RIGHT\nkey SOFT2\nwait 1");
			Assert.Equal(2, App().sysSave_.ints[3]);
			Assert.Equal(2 * 51, bririlin.unity.ui.SoundPlayer.GetInstance().GetVolume(0));
			Assert.Equal(bririlin.unity.ui.IApplication.ORIENTATION_UNSET, App().sysSave_.ints[12]);
		}

		[Fact]
		public void AnimalAndTravellerInfo()
		{
			StringWriter output = new StringWriter();
			host.Host game = Game(output, Menu(6, 4) + "screen\nkey SOFT2\nwait 1");
			Assert.Contains("動物の情報", Play.LastScreen(output.ToString()));
			game.Human traveler = null;
			// Steps up to 400 frames until a visible traveller stands on a road chip. humans_[1]
			// is read from its backing array up to elementCount.
			for (int i = 0; i < 400 && traveler == null; i++) {
				game.Command("wait 1");
				for (int h = 0; h < App().humans_[1].elementCount; h++) {
					game.Human t = (game.Human)App().humans_[1].elementData[h];
					if (t.Visible() && t.chip_.IsRoad()) traveler = t;
				}
			}
			// With the cursor on that traveller's chip, SELECT opens the traveller's info.
			App().frmGame_.SetCursor(traveler.chip_.GetDrawX() + 30, traveler.chip_.GetDrawY() + 15);
			game.Command("key SELECT");
			game.Command("screen");
			Assert.Contains("旅人の情報", Play.LastScreen(output.ToString()));
		}

		[Fact]
		public void ScriptNoticesShowWhatCame()
		{
			StringWriter output = new StringWriter();
			host.Host game = Game(output, "");
			// Queues an item script for item 6. The later SELECT moves its notice on, and the item
			// ends in stock.
			App().AddPopupScriptBuffer(new int[] { main.AppData.SCRIPT_ITEM, 6 }, -1, null);
			Play.Commands(game, "wait 2\nscreen\nwait 30\nkey SELECT\nwait 1\nscreen");
			string[] screens = output.ToString().Split("--- screen").Skip(1).ToArray();
			Assert.Contains("新しい装備", screens[0]);
			Assert.Contains("馬を", screens[1]);
			Assert.Equal(1, App().itemData_[6].stock_);
		}

		[Fact]
		public void HelpPagesAndTimedMessage()
		{
			StringWriter output = new StringWriter();
			host.Host game = Game(output, "");
			// The tab splits the help text into two pages: the first SELECT turns to page 2 and
			// the second closes help.
			App().ExecuteScript(new int[][] { new int[] { main.AppData.SCRIPT_HELP } }, true, "建物を建てよう\t道をつなごう", null, 0);
			Play.Commands(game, "wait 1\nscreen\nkey SELECT\nwait 1\nscreen\nkey SELECT\nwait 1\nscreen");
			string[] screens = output.ToString().Split("--- screen").Skip(1).ToArray();
			Assert.Contains("ヘルプ 1/2", screens[0]);
			Assert.Contains("道をつなごう", screens[1]);
			Assert.DoesNotContain("ヘルプ", screens[2]);
			// The message shows one frame after it starts and is gone five frames later.
			App().ExecuteScript(new int[][] { new int[] { main.AppData.SCRIPT_MESSAGE, 5 } }, true, "準備が出来ました", null, 0);
			game.Command("wait 1");
			game.Command("screen");
			Assert.Contains("準備が出来ました", Play.LastScreen(output.ToString()));
			game.Command("wait 5");
			game.Command("screen");
			Assert.DoesNotContain("準備が出来ました", Play.LastScreen(output.ToString()));
		}

		[Fact]
		public void EquipmentForTheOtherGenderMoneyAndSortRules()
		{
			StringWriter output = new StringWriter();
			host.Host game = Game(output, "");
			// Item 5 in stock and a second villager at level 5 set up the gender refusal and a
			// two-entry list to sort.
			App().itemData_[5].stock_ = 1;
			App().characters_[2].ChangeState(2);
			App().characters_[2].level_ = 5;
			Play.Commands(game, Menu(1, 0) + "key SELECT\nwait 1\nkey DOWN\nkey SELECT\nwait 1\nkey SELECT\nwait 1\nscreen");
			Assert.Contains("この装備は女性専用です", Play.LastScreen(output.ToString()));
			Assert.Equal(-1, App().characters_[1].equip_[1]);
			Play.Commands(game, "key SOFT2\nkey SOFT2\nwait 1\nkey SOFT1\nwait 1");
			form.SubForm list = (form.SubForm)form.FormManager.GetInstance().GetForm(1);
			// list1_ holds character indices in display order; SELECT in the sort turns {1, 2}
			// into {2, 1}.
			Assert.Equal(new[] { 1, 2 }, list.list1_);
			game.Command("key SELECT");
			Assert.Equal(new[] { 2, 1 }, list.list1_);
			Play.Commands(game, "key LEFT\nkey SOFT2\nwait 1");
			// With money at 10, the shop purchase is refused.
			App().save_.lngs[0] = 10;
			Play.Commands(game, Menu(3) + "key SELECT\nwait 1\nscreen");
			Assert.Contains("お金が足りません", Play.LastScreen(output.ToString()));
		}
	}
}
