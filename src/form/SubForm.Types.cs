/*
 * Builds the lists, tabs and counters that each SubForm type reads before it is drawn, and draws
 * the config window, the manual, paged text, a timed message and the rows of a character list.
 * InitType switches on type_ and fills shared fields such as list1_, list2_, tabs_, qlist1_,
 * qary1_ and ary1_, handing the bigger cases to the Make helpers. Most filtering goes through Ids.
 * The drawing methods then read those fields together with select_, scrollValue_ and value1_.
 * Config values pass through GetConfigValue and SetConfigValue by tag, are kept in sysSave_ or
 * save_, and are pushed to SoundPlayer or the app's orientation.
 */
using System.Linq;
using bririlin.unity.ui;
using bririlin.unity.util;
using data;

namespace form
{
	// What each kind of SubForm builds before it is drawn, and the drawing of the small ones:
	// the config, the manual, the timed message.
	public partial class SubForm : MyFormBase
	{
		/// <summary>
		/// Indexed by the tab id that DrawCharaList receives (0–8), matching the cases of
		/// ListValue; tab 8 draws equipment columns instead of a value.
		/// </summary>
		public static readonly string[] LIST_TAB_NAMES = { "レベル", "体力", "攻撃力", "特技", "忍術", "体術", "知力", "兵種", "装備" };
		public static readonly int[] CONFIG_SPEED_FPS = { 0, 1, 2 };

		// The lists a type reads, from what its opener gave it.
		private void InitType()
		{
			// Several cases keep or read what the opener set first (list1_, building_, arg1_,
			// arg2_, chara_, human_, eventIds_), so those must be assigned before this runs; a
			// type with no case leaves every field as it was.
			switch (type_) {
			case 9:
				textLay_ = new TextLayout();
				// page_ must be a valid index into manualTexts_.
				textLay_.SetText(apdat_.manualTexts_[page_]);
				textLay_.Flush();
				break;
			case 13:
				MakeEndingPoints();
				break;
			case 17:
				MakeBuildList();
				break;
			case 18:
				// Without a building only tab 0 exists, and an empty Vector stands in for the log
				// so the drawing code still gets a list.
				tabs_ = building_ == null ? new int[] { 0 } : new int[] { 0, 1 };
				ary1_ = building_ == null ? new java.util.Vector() : building_.log_;
				break;
			case 19:
				list1_ = Ids(i => apdat_.itemData_[i].category_ == 7 && apdat_.itemData_[i].state_ == 3, apdat_.itemData_.Length);
				break;
			case 21:
				if (list1_ == null) list1_ = new int[] { human_.characterIndex_ };
				tabs_ = new int[] { 0, 2 };
				// tab_ indexes tabs_, so an arg2_ of 0 opens tab 2 and any other value opens tab
				// 0.
				tab_ = arg2_ == 0 ? 1 : 0;
				break;
			case 28:
				list1_ = Ids(i => apdat_.characters_[i].type_ == 0 && apdat_.characters_[i].state_ == 1, apdat_.characters_.Length);
				tabs_ = new int[] { 1 };
				break;
			case 22:
				list1_ = Villagers();
				// arg1_ 14 gives the single equipment tab 8, arg1_ 15 gives tabs 4–6, and anything
				// else gives 0–3 and 7; selectList_ matches list1_ in length because DrawCharaList
				// reads checks[row].
				tabs_ = arg1_ == 14 ? new int[] { 8 } : (arg1_ == 15 ? new int[] { 4, 5, 6 } : new int[] { 0, 1, 2, 3, 7 });
				selectList_ = new bool[list1_.Length];
				break;
			case TYPE_TAKECHARA:
				tabs_ = new int[] { 0 };
				break;
			case 29:
				MakeShop();
				break;
			case 32:
				list1_ = Ids(i => apdat_.itemData_[i].state_ == 1 && apdat_.itemData_[i].labTimeMax_ != -1, apdat_.itemData_.Length);
				list2_ = new int[apdat_.itemData_.Length];
				break;
			case 33:
				list1_ = new int[] { 0, 1, 2, 3 };
				break;
			case 34:
				MakeTraining();
				break;
			case 36:
				// Only item ids 0–2 can qualify; list2_ starts as a copy of every item's current
				// stock.
				list1_ = Ids(i => i < 3 && apdat_.itemData_[i].state_ == 3, apdat_.itemData_.Length);
				list2_ = new int[apdat_.itemData_.Length];
				for (int i = 0; i < list2_.Length; i++) list2_[i] = apdat_.itemData_[i].stock_;
				// A negative result from Search becomes 0, so the cursor always lands on a row.
				select_ = System.Math.Max(0, main.AppData.Search(list1_, select_));
				break;
			case TYPE_EQUIP:
				MakeEquipList();
				break;
			case TYPE_FACILITY_GROUP_LIST:
				java.util.Vector models = new java.util.Vector();
				// The leading -1 entry comes before the model ids; a model is listed only when the
				// map has at least one of it placed and it is not a casket.
				models.AddElement(new java.lang.JInteger(-1));
				foreach (ChipModel m in apdat_.chipModels_) {
					if (m != null && apdat_.map_.modelTable_[m.id_].Size() > 0 && m.type_ != ChipModel.TYPE_CASKET) models.AddElement(new java.lang.JInteger(m.id_));
				}
				list1_ = apdat_.IntegerVectorToIntAry(models);
				break;
			case TYPE_FACILITY_LIST:
				ary1_ = new java.util.Vector();
				for (int i = 0; i < apdat_.map_.buildings_.Size(); i++) {
					game.Building b = (game.Building)apdat_.map_.buildings_.ElementAt(i);
					// A null chipModel_ lists every building on the map.
					if (chipModel_ == null || b.model_ == chipModel_) ary1_.AddElement(b);
				}
				break;
			case TYPE_UPKEEP:
				MakeUpkeep();
				break;
			case TYPE_ANIMAL:
				list1_ = arg1_ == 1 ? new int[] { arg2_ } : Ids(i => apdat_.characters_[i].type_ == 3 && Owned(apdat_.characters_[i]), apdat_.characters_.Length);
				// When the village owns no animal, the list falls back to every character of type
				// 3 so it is never empty for that reason.
				if (list1_.Length == 0) list1_ = Ids(i => apdat_.characters_[i].type_ == 3, apdat_.characters_.Length);
				break;
			case TYPE_SORT_MENU:
				// Nine slots, one per entry of LIST_TAB_NAMES.
				list2_ = new int[9];
				break;
			case 27:
				if (list1_ == null) list1_ = apdat_.GetWorldLords();
				apdat_.viewFighters_ = null;
				break;
			case 30:
				list1_ = Ids(i => apdat_.characters_[i].join_ && apdat_.characters_[i].CheckVillage(), apdat_.characters_.Length);
				qlist1_ = new int[apdat_.GetBattleForceMax(lordData_)][];
				// Slots are laid out three per row: i%3-1 gives -1, 0, 1, so x is -30, 0 or 30,
				// and y grows by 15 every three slots; for example slot 4 is {0, 15}.
				for (int i = 0; i < qlist1_.Length; i++) qlist1_[i] = new int[] { (i % 3 - 1) * 30, i / 3 * 15 };
				apdat_.viewFighters_ = null;
				break;
			case 31:
				tabs_ = new int[] { 0, 1, 2, 3, 7 };
				break;
			case TYPE_FORMATION:
				MakeFormationList();
				break;
			case 7:
			case 23:
			case 24:
			case 25:
			case 26:
				// With no ids given, a single event 0 is used; resEvents_ holds one entry per
				// event and the first is set at once.
				if (eventIds_ == null) eventIds_ = new int[] { 0 };
				resEvents_ = new ResourceManager[eventIds_.Length];
				SetEvent(0);
				break;
			}
		}

		// The ids below n that the test passes.
		private int[] Ids(System.Func<int, bool> test, int n)
		{
			// Ids come out in ascending order; n of 0 gives an empty array.
			return Enumerable.Range(0, n).Where(test).ToArray();
		}

		// The village's people (not its animals).
		private int[] Villagers()
		{
			return Ids(i => apdat_.characters_[i].CheckVillage() && apdat_.characters_[i].type_ != 3, apdat_.characters_.Length);
		}

		// An animal the village has: in stock, or ridden by a villager.
		private bool Owned(Character animal)
		{
			foreach (ItemData item in apdat_.itemData_) {
				// A category-4 item counts when its equipSpecial_[1] names this animal and at
				// least one is in stock.
				if (item.category_ == 4 && item.equipSpecial_[1] == animal.id_ && item.stock_ > 0) return true;
			}
			foreach (Character c in apdat_.characters_) {
				if (c.CheckVillage() && c.GetPet() == animal) return true;
			}
			return false;
		}

		// The shop's tabs (all, each category, the rest) and what each sells.
		private void MakeShop()
		{
			// Tab -1 takes every item on sale and -2 takes those whose category is none of 0, 1,
			// 2, 4; IndexOf > 0 skips index 0 so -1 never counts as a known category. An item can
			// appear both in the first tab and in its own category's tab.
			int[] all = new int[] { -1, 0, 1, 2, 4, -2 };
			java.util.Vector[] lists = new java.util.Vector[all.Length];
			for (int t = 0; t < all.Length; t++) {
				lists[t] = new java.util.Vector();
				foreach (ItemData item in apdat_.itemData_) {
					if (item.state_ != 3 || !item.Check(8) || (item.saleNum_ <= 0 && !item.infinitySale_)) continue;
					bool known = System.Array.IndexOf(all, item.category_) > 0;
					if (all[t] == -1 || all[t] == item.category_ || (all[t] == -2 && !known)) lists[t].AddElement(new java.lang.JInteger(item.id_));
				}
			}
			// 全て, and only the tabs that have something on sale
			tabs_ = all.Where((tab, t) => t == 0 || lists[t].Size() > 0).ToArray();
			// Filtered with the same test as tabs_, so tabs_[k] and qary1_[k] stay paired.
			qary1_ = lists.Where((list, t) => t == 0 || list.Size() > 0).ToArray();
			list2_ = new int[apdat_.itemData_.Length];
		}

		// For each slot, what the character may wear there: what is in stock, worn, or on sale.
		private void MakeEquipList()
		{
			qlist1_ = new int[Character.EQUIP_MAX][];
			for (int slot = 0; slot < qlist1_.Length; slot++) {
				int s = slot;
				java.util.Vector v = new java.util.Vector();
				foreach (ItemData item in apdat_.itemData_) {
					// The item worn in this slot is offered even with a stock of 0.
					bool have = item.stock_ > 0 || chara_.equip_[s] == item.id_;
					bool sale = item.state_ == 3 && item.Check(8) && (item.saleNum_ > 0 || item.infinitySale_);
					if (item.GetEquipPosition() == s && (have || sale)) v.AddElement(new java.lang.JInteger(item.id_));
				}
				qlist1_[slot] = apdat_.IntegerVectorToIntAry(v);
			}
			// page_ is the slot shown; the cursor starts on the item worn there, or on row 0 when
			// it is not in the list.
			select_ = System.Math.Max(0, main.AppData.Search(qlist1_[page_], chara_.equip_[page_]));
		}

		// The members by soldier type, each type under its header (1000 + type).
		private void MakeFormationList()
		{
			java.util.Vector v = new java.util.Vector();
			// A header is added only before the first member of a type, so empty types get none.
			// For example, A of type 0 and B of type 2 give {1000, A, 1002, B}; a member whose
			// type is outside 0–3 is dropped.
			for (int type = 0; type < 4; type++) {
				bool header = false;
				foreach (int id in list1_) {
					if (apdat_.characters_[id].GetSoldierType() != type) continue;
					if (!header) v.AddElement(new java.lang.JInteger(1000 + type));
					header = true;
					v.AddElement(new java.lang.JInteger(id));
				}
			}
			list1_ = apdat_.IntegerVectorToIntAry(v);
			// Row 0 is a header whenever the list is not empty, so the cursor starts on the first
			// member.
			select_ = list1_.Length > 1 ? 1 : 0;
		}

		// The upkeep, row by row: {0 = facility / 1 = villager, id, count, monthly cost}.
		private void MakeUpkeep()
		{
			ary1_ = new java.util.Vector();
			// value1_ adds up the counts and value2_ the monthly cost. For example, 3 buildings of
			// a model with upkeep 10 add a row {0, id, 3, 30}, 3 to value1_ and 30 to value2_.
			value1_ = 0;
			value2_ = 0;
			foreach (ChipModel m in apdat_.chipModels_) {
				if (m == null || m.upkeep_ <= 0) continue;
				int n = apdat_.map_.modelTable_[m.id_].Size();
				if (n == 0) continue;
				ary1_.AddElement(new int[] { 0, m.id_, n, n * m.upkeep_ });
				value1_ += n;
				value2_ += n * m.upkeep_;
			}
			foreach (Character c in apdat_.characters_) {
				if (!c.CheckVillage()) continue;
				int cost = c.level_ * main.AppData.UPKEEP_LEVEL;
				ary1_.AddElement(new int[] { 1, c.id_, 1, cost });
				value1_++;
				value2_ += cost;
			}
		}

		// Training: each main status gains by the level; every fifth level a skill may be learnt.
		private void MakeTraining()
		{
			qlist1_ = new int[Character.MAIN_STATUS.Length][];
			for (int i = 0; i < qlist1_.Length; i++) {
				int s = Character.MAIN_STATUS[i];
				// The gain is 1, plus a tenth of the base status, plus Random(3); a base of 25
				// gives 3 plus the random part. Each row is {current status, gain, 0, gain}.
				int gain = 1 + chara_.baseStatus_[s] / 10 + main.AppData.Random(3);
				qlist1_[i] = new int[] { chara_.GetStatus(s), gain, 0, gain };
			}
			skillData_ = null;
			// A skill is offered only when the next level is a multiple of five (level 4 going to
			// 5, say), the character has none yet and skill data exists; otherwise skillData_
			// stays null.
			if ((chara_.level_ + 1) % 5 == 0 && chara_.skill_ == -1 && apdat_.skillData_.Length > 0) {
				skillData_ = apdat_.skillData_[main.AppData.Random(apdat_.skillData_.Length)];
			}
			mode_ = 1;
			value1_ = 0;
		}

		//------------------------------------------------------------------
		//	設定
		// A config's value: BGM and SE volume (0–5), the screen's orientation (-1 free), the game's speed.
		private int GetConfigValue(int tag)
		{
			// Tag 0x230000 reads the per-game save and gives 0 when none is loaded; the others
			// read sysSave_. An unknown tag gives -1.
			switch (tag) {
			case 0x200000:
				return apdat_.sysSave_.ints[3];
			case 0x210000:
				return apdat_.sysSave_.ints[4];
			case 0x220000:
				return apdat_.sysSave_.ints[12];
			case 0x230000:
				return apdat_.save_ == null ? 0 : apdat_.save_.ints[4];
			}
			return -1;
		}

		private void SetConfigValue(int tag, int value)
		{
			SoundPlayer sound = SoundPlayer.GetInstance();
			switch (tag) {
			case 0x200000:
				apdat_.sysSave_.ints[3] = value;
				// Levels 0–5 scale to 0–255 (3 gives 153), and 0 also mutes the channel.
				sound.SetVolume(0, value * 51);
				sound.SetMute(0, value == 0);
				break;
			case 0x210000:
				apdat_.sysSave_.ints[4] = value;
				sound.SetVolume(1, value * 51);
				sound.SetMute(1, value == 0);
				break;
			case 0x220000:
				apdat_.sysSave_.ints[12] = value;
				app_.SetOrientation(value);
				break;
			case 0x230000:
				// Without a loaded game save the speed change is dropped.
				if (apdat_.save_ != null) apdat_.save_.ints[4] = value;
				break;
			}
		}

		/// <summary>
		/// One row per config index, read by DrawConfig with the value clamped into the row's
		/// length.
		/// </summary>
		public static readonly string[][] CONFIG_LABELS = {
			new string[] { "OFF", "1", "2", "3", "4", "5" },
			new string[] { "OFF", "1", "2", "3", "4", "5" },
			new string[] { "自由", "固定" },
			new string[] { "普通", "速い", "とても速い" },
		};

		private void DrawConfig(Graphics g)
		{
			// The window grows by 22 for each config row.
			int[] wnd = DrawWindow(g, 200, 30 + CONFIG_NAMES.Length * 22, "設定", 8, 24, 8, WNDFLAG_BOX);
			for (int i = 0; i < CONFIG_NAMES.Length; i++) {
				int y = wnd[WNDRET_BOX_TOP] + 6 + i * 22;
				int value = GetConfigValue(CONFIG_VALUES[i]);
				// Orientation is stored as -1 when free; any other stored value shows the second
				// label.
				if (i == CONFIG_ORIENTATION) value = value == -1 ? 0 : 1;
				// The speed row shows "-" instead of a value while sysSave_.ints[11] is 0.
				bool locked = i == CONFIG_SPEED && apdat_.sysSave_.ints[11] == 0;
				g.SetColor(i == select_ ? apdat_.COLOR_SELECT_TEXT : apdat_.COLOR_FONT_BLACK);
				g.DrawString(LF("10,,+1"), CONFIG_NAMES[i], wnd[WNDRET_BOX_LEFT] + 10, y);
				g.DrawString(LF("10,,+1"), locked ? "-" : "< " + CONFIG_LABELS[i][main.AppData.Clamp(value, 0, CONFIG_LABELS[i].Length - 1)] + " >", wnd[WNDRET_BOX_RIGHT] - 10, y, Graphics.HALIGN_RIGHT);
				// The touch id carries the row index in its low bits, under 0x20000.
				surface.GameView.AddTouch(g, 2, wnd[WNDRET_BOX_LEFT], y - 2, wnd[WNDRET_BOX_WIDTH], 18, 0x20000 | i);
			}
		}

		private void DrawManual(Graphics g)
		{
			int[] wnd = DrawWindow(g, 218, 170, "説明書", 8, 24, 21, WNDFLAG_BOX, page_, apdat_.manualTexts_.Length);
			g.SetColor(30, 30, 30);
			textLay_.Draw(g, wnd[WNDRET_BOX_LEFT] + 8, wnd[WNDRET_BOX_TOP] + 8);
		}

		// The pages of a notice (7) or of help (11): the page's text, its number, and the next arrow.
		private void DrawPages(Graphics g, string title, int pages)
		{
			// The page number is capped at pages, so a page_ past the end shows pages/pages.
			int[] wnd = apdat_.DrawWindow(g, 200, 120, 0, title + " " + System.Math.Min(page_ + 1, pages) + "/" + pages);
			g.SetColor(30, 30, 30);
			// Text is drawn only when page_ is inside textAry_.
			if (textAry_ != null && page_ < textAry_.Length) g.DrawString2(LF("10,,+1"), textAry_[page_], 120, wnd[WNDRET_BOX_TOP] + 30, Graphics.HALIGN_CENTER);
			apdat_.resCom_.DrawSeb(g, wnd[2] - 12, wnd[3] - 12, 48);
			surface.GameView.AddTouch(g, 2, wnd[0], wnd[1], 200, 120);
		}

		// A message that goes by itself (value1_ frames).
		private void DrawMessage(Graphics g)
		{
			int[] wnd = apdat_.DrawWindow(g, 200, 40, 0, null);
			g.SetColor(30, 30, 30);
			// A null message draws an empty line.
			g.DrawString2(LF("10,,+1"), message_ ?? "", 120, wnd[WNDRET_BOX_TOP] + 14, Graphics.HALIGN_CENTER);
		}

		// The rows of a list of characters, a column for the tab; with check marks where checks is given.
		private void DrawCharaList(Graphics g, int[] wnd, int pageId, int[] list, int showMax, bool[] checks)
		{
			g.SetColor(60, 100, 200);
			g.DrawString(LF("10,,+1"), LIST_TAB_NAMES[pageId], wnd[WNDRET_BOX_RIGHT] - 10, GetBoxHeaderY(wnd[WNDRET_BOX_TOP]), Graphics.HALIGN_RIGHT);
			int left = wnd[WNDRET_BOX_LEFT] + 10;
			// Only showMax rows starting at scrollValue_ are drawn, 18 pixels apart.
			for (int row = scrollValue_; row < list.Length && row < scrollValue_ + showMax; row++) {
				int y = wnd[WNDRET_BOX_TOP] + 6 + (row - scrollValue_) * 18;
				Character c = apdat_.characters_[list[row]];
				if (row == select_) {
					g.SetColor(apdat_.COLOR_SELECT_BG);
					g.FillRect(left - 4, y - 2, wnd[WNDRET_BOX_RIGHT] - left, 16);
				}
				// checks is indexed by the absolute row, so it must be at least as long as list.
				if (checks != null && checks[row]) apdat_.resCom_.DrawSeb(g, left - 2, y, 29, 0);
				g.SetColor(row == select_ ? apdat_.COLOR_SELECT_TEXT : apdat_.COLOR_FONT_BLACK);
				g.DrawString(LF("10,,+1", g, c.name_, 72), c.name_, left + (checks != null ? 14 : 0), y);
				g.SetColor(apdat_.COLOR_FONT_BLACK);
				if (pageId == 8) {
					for (int e = 0; e < Character.EQUIP_MAX; e++) {
						ItemData item = c.GetEquip(e);
						int x = 100 + e * 30;
						// On the equipment tab, value1_ picks which slot column of the selected
						// row is highlighted; columns start at x 100 and sit 30 apart.
						if (row == select_ && e == value1_) g.SetColor(apdat_.COLOR_SELECT_TEXT);
						g.DrawString(LF("8,,+2"), item == null ? "-" : Character.EQUIPNAME_OMIT[e], x, y);
						g.SetColor(apdat_.COLOR_FONT_BLACK);
					}
				} else {
					g.DrawString(LF("10,,+1"), ListValue(c, pageId), wnd[WNDRET_BOX_RIGHT] - 10, y, Graphics.HALIGN_RIGHT);
				}
				// The touch id holds the absolute row, not the visible position.
				surface.GameView.AddTouch(g, 11, wnd[WNDRET_BOX_LEFT], y - 2, wnd[WNDRET_BOX_WIDTH], 16, 0x20000 | row);
			}
			if (list.Length == 0) {
				g.SetColor(apdat_.COLOR_FONT_BLACK);
				g.DrawString(LF("10,,+1"), "いません", 120, wnd[WNDRET_BOX_TOP] + 20, Graphics.HALIGN_CENTER);
			}
			DrawScroll(g, wnd, list.Length, showMax, 0, 0x20000);
		}

		private string ListValue(Character c, int tab)
		{
			switch (tab) {
			case 0:
				return "Lv" + c.level_;
			case 1:
				return c.GetStatus(0).ToString();
			case 2:
				return c.GetStatus(4).ToString();
			case 3:
				SkillData skill = c.GetSkill();
				return skill == null ? "-" : skill.name_;
			case 7:
				return LordData.SOLDIERTYPENAMES[c.GetSoldierType()];
			}
			// Tabs 4–6 show statuses 1–3; tab 1 shows status 0 and tab 2 status 4.
			return c.GetStatus(tab - 3).ToString();
		}
	}
}
