/*
 * Works as one form class whose behaviour is chosen by the integer type_ given at construction:
 * dialogs, talks, menus, settings, save, the ending tally, the build list, facility info and other
 * info windows. Factory methods set the fields a type needs. Init then resets frame_ and result_,
 * prepares the talk layout for type 0, fills the menu items, runs InitType and sets the soft
 * labels. Draw dispatches on type_ to one drawing routine. Each routine draws through apdat_
 * windows and registers touch areas whose tags (kind in the high 16 bits, index in the low bits)
 * GetTouchValue and SetTouchValue map onto select_, scrollValue_, tab_, page_ and a few saved
 * values. A result goes back through result_ when Pop(int) closes the form.
 */
using bririlin.unity.form;
using bririlin.unity.ui;
using bririlin.unity.util;

namespace form
{
	// SubForm: the dialogs and menus that stand over the other forms.
	public partial class SubForm : MyFormBase
	{
		/// <summary>
		/// Two tab-separated labels for Push(message, buttons), which splits them into buttons 0
		/// and 1 and starts the cursor on button 1, the second label.
		/// </summary>
		public const string BUTTONSTR_HAI_IIE = "はい\tいいえ";

		/// <summary>
		/// Types 37–49 continue the plain numbers used in Draw and InitMenu (0 talk, 1 dialog, 8
		/// settings and so on); every type also indexes configData_, whose 50 entries cover types
		/// 0–49 only.
		/// </summary>
		public const int TYPE_TAKECHARA = 37;			//	コピーする村人を選択
		public const int TYPE_FORMATION = 38;			//	部隊配置
		public const int TYPE_EQUIP = 39;				//	装備の変更
		public const int TYPE_UPKEEP = 40;				//	維持費の詳細
		public const int TYPE_VILLAGE = 41;				//	里の情報
		public const int TYPE_FACILITY_LIST = 42;		//	施設の一覧（種類別）
		public const int TYPE_REPORT = 43;				//	収支報告
		public const int TYPE_FACILITY_GROUP_LIST = 44;	//	施設の種類
		public const int TYPE_REMOVE_AD = 45;			//	去广告
		public const int TYPE_SORT_MENU = 46;			//	並び替え
		public const int TYPE_ANIMAL = 47;				//	動物の情報
		public const int TYPE_TRAVELER = 48;			//	旅人の情報
		public const int TYPE_DIALOG2 = 49;				//	ボタンの会話

		public const int GAMEMIN = 60;					//	ゲーム内の1分（秒）

		//	メニューの項目（メニュー番号）
		public static readonly string[] MENU_STR = {
			"システム", "セーブ", "設定", "説明書", "ハイスコア", "ゲーム終了", "続きから", "上書きして始める", "削除", "タイトルへ",
			"情報", "建設", "村人", "村人の一覧", "装備の一覧", "能力の一覧", "地図", "人材の登用", "お店", "研究",
			"材料の販売", "里の情報", "退却", "施設の一覧", "収支報告", "兵力の増強", "レベル", "攻撃", "防御", "体力",
			"忍術", "体術", "知力", "兵種", "特技", "動物", "去广告",
		};
		/// <summary>
		/// Three widths; Draw passes DrawMenu a style of 0 (type 2), 2 (sort menu) or 1 (other
		/// menus).
		/// </summary>
		public static readonly int[] MENU_WIDTH = { 100, 100, 80 };

		//	設定
		public static readonly string[] CONFIG_NAMES = { "BGM", "効果音", "画面の向き", "ゲーム速度" };
		/// <summary>
		/// Touch tags 0x10000 apart, one per CONFIG_NAMES entry; on type 8 GetTouchValue and
		/// SetTouchValue route tags from 0x200000 up to the setting accessors, so these four
		/// parallel arrays must keep the same length and order.
		/// </summary>
		public static readonly int[] CONFIG_VALUES = { 0x200000, 0x210000, 0x220000, 0x230000 };
		public static readonly bool[] CONFIG_VALUE_REVERSE = { false, false, false, false };
		public static readonly int[] CONFIG_VALUE_MAX = { 6, 6, 2, 3 };
		/// <summary>
		/// Positions in the CONFIG_ arrays, so CONFIG_NAMES[2] is the orientation and
		/// CONFIG_NAMES[3] the speed.
		/// </summary>
		public const int CONFIG_ORIENTATION = 2;
		public const int CONFIG_SPEED = 3;

		//	エンディングの得点
		public static readonly int[] POINT_PAGE = { 5, 11 };
		/// <summary>
		/// Eleven values, one for each row of POINT_NAMES.
		/// </summary>
		public static readonly long[] POINT_ADD = { 1000, 100, 100, 100, 100, 100, 100, 100, 100, 100, 1000 };
		/// <summary>
		/// The row order must match the indexes MakeEndingPoints fills (0 funds, 1 villagers, 6
		/// animals, 10 total); POINT_PAGE splits the rows into page 0 (rows 0–4) and page 1 (rows
		/// 5–10).
		/// </summary>
		public static readonly string[] POINT_NAMES = { "資金", "村人", "施設", "領地", "攻略した勢力", "道具", "動物", "研究", "旅人", "年数", "合計" };

		//	ソフトキー（タイプ別、softLabels_の番号）
		public static readonly int[][] configData_ = MakeConfigData();

		/// <summary>
		/// Compared throughout Init, InitMenu, SetSoftlabel, IsMenu and Draw to decide what this
		/// form is.
		/// </summary>
		public int type_;
		public int x_;
		public int y_;
		public int frame_;
		public int frame2_;
		public int loopCounter_;
		public int mode_;
		/// <summary>
		/// Touch tag 0x170000; DrawFacility uses it as the tab position in tabs_, DrawEnding as the
		/// tally page.
		/// </summary>
		public int page_;
		public int pagesNum_;
		public int tab_;
		/// <summary>
		/// Maps a tab position to a tab kind: SetSoftlabel reads tabs_[tab_], DrawFacility reads
		/// tabs_[page_].
		/// </summary>
		public int[] tabs_;
		/// <summary>
		/// -1 means no choice yet; Init resets it and Pop(int) sets it just before closing.
		/// </summary>
		public int result_ = -1;
		/// <summary>
		/// The cursor; touch areas tagged 0x20000 | i write i here through SetTouchValue.
		/// </summary>
		public int select_;
		/// <summary>
		/// The first visible row (touch tag 0x40000); DrawBuildList counts it in rows of two
		/// entries.
		/// </summary>
		public int scrollValue_;
		public int value1_;
		public int value2_;
		public int arg1_;
		public int arg2_;
		public int dialogId_;
		/// <summary>
		/// -1 means no speaker; DrawTalk shows a name only for an index inside characters_.
		/// </summary>
		public int humanCharaIndex_ = -1;
		public int wait_;
		public int jingle_ = -1;
		public bool untilActiveHide_;
		public long touchInvalidTime_;
		public string message_;
		public string text_;
		/// <summary>
		/// Talk pages; Init lays out page 0, so a type 0 form must be made by MakeTalkForm or
		/// otherwise have this set before Init.
		/// </summary>
		public string[] textAry_;
		public int textIdx_;
		public TextLayout textLay_;
		public int talkType_;
		public string talkArg_;
		public int nextIndex_ = -1;
		public string[] selectButtons_;
		public int[] list1_;
		public int[] list2_;
		public bool[] selectList_;
		public int[][] qlist1_;
		public java.util.Vector[] qary1_;
		public java.util.Vector ary1_;
		public int saveState_;
		public int[] eventIds_;
		public ResourceManager[] resEvents_;
		/// <summary>
		/// edPoints_ holds the final rows from MakeEndingPoints; edEffectPoints_ starts at zero and
		/// is what DrawEnding prints.
		/// </summary>
		public long[] edPoints_;
		public long[] edEffectPoints_;
		/// <summary>
		/// Indexed [category][entry], each entry {kind, model id}; the category index follows
		/// BUILD_CATEGORIES.
		/// </summary>
		public int[][][] buildList_;
		public int buildCategory_;
		public int[][] menus_;
		/// <summary>
		/// Row height of a menu; type 2 raises it to 26, and MakeSubMenu uses it to place a child
		/// menu beside the chosen row.
		/// </summary>
		public int menuHeight_ = 24;
		public float menuFrameDecimal_;
		public game.Building building_;
		public game.MapChip mapchip_;
		public game.Human human_;
		public data.ChipModel chipModel_;
		public data.Character chara_;
		public data.ItemData itemData_;
		public data.LordData lordData_;
		public data.TerritoryData territoryData_;
		public data.SkillData skillData_;
		/// <summary>
		/// A single saved size, so PushFontSize and BackFontSize cannot nest: a second push
		/// overwrites the first saved size.
		/// </summary>
		private int fontSizeBak_;

		/// <summary>
		/// Only records the type; the setup that depends on it happens in Init.
		/// </summary>
		public SubForm(int type)
			: base(5)
		{
			type_ = type;
		}

		/// <summary>
		/// x_ and y_ become the drawing origin of a menu in Draw.
		/// </summary>
		public SubForm(int type, int x, int y)
			: this(type)
		{
			x_ = x;
			y_ = y;
		}

		/// <summary>
		/// Builds the soft-label table, one {left, right} pair of softLabels_ indexes per type
		/// 0–49; every type starts at {0, 2}, and the listed types override it (types 0, 1 and
		/// TYPE_REMOVE_AD get {0, 0}, TYPE_EQUIP gets {7, 2}).
		/// </summary>
		private static int[][] MakeConfigData()
		{
			int[][] data = new int[50][];
			for (int i = 0; i < data.Length; i++) {
				data[i] = new int[] { 0, 2 };
			}
			data[1] = new int[] { 0, 0 };
			data[0] = new int[] { 0, 0 };
			data[2] = new int[] { 0, 3 };
			data[4] = new int[] { 5, 2 };
			data[17] = new int[] { 0, 2 };
			data[18] = new int[] { 9, 2 };
			data[21] = new int[] { 6, 2 };
			data[22] = new int[] { 16, 2 };
			data[29] = new int[] { 11, 2 };
			data[31] = new int[] { 14, 2 };
			data[33] = new int[] { 15, 2 };
			data[TYPE_EQUIP] = new int[] { 7, 2 };
			data[TYPE_REMOVE_AD] = new int[] { 0, 0 };
			return data;
		}

		// A message with an OK button.
		public static SubForm MakeDialog(string message)
		{
			// One button, "OK", with the cursor on it.
			return MakeDialog(message, "OK", 0);
		}

		// A message with its buttons (tab-separated); select is the button chosen at first.
		public static SubForm MakeDialog(string message, string buttons, int select)
		{
			// Type 1 is the plain dialog drawn by DrawDialog; a button string with no tab gives a
			// single button.
			SubForm f = new SubForm(1);
			f.message_ = message;
			f.selectButtons_ = buttons.Split('\t');
			f.select_ = select;
			return f;
		}

		// A talk by the character (index into characters_): its pages split at tabs, <0>… filled from arg.
		public static SubForm MakeTalkForm(int charaIndex, string text, string arg)
		{
			SubForm f = new SubForm(0);
			f.humanCharaIndex_ = charaIndex;
			f.talkArg_ = arg;
			// The substitution runs only for a non-empty arg, so with null or "" any <0> markers
			// stay in the text.
			if (arg != null && arg.Length > 0) text = main.AppData.GetInstance().Replace(text, arg);
			// Each tab-separated piece becomes one page of the talk.
			f.textAry_ = text.Split('\t');
			return f;
		}

		// A menu of the kind beside its parent menu.
		public SubForm MakeSubMenu(int kind, int x, int y, int parentSelect)
		{
			// The child's y moves down one row per parent choice, rows overlapping by one pixel:
			// with menuHeight_ 24 and parentSelect 2 it is y + 46.
			return new SubForm(kind, x, y + parentSelect * (menuHeight_ - 1));
		}

		// A dialog with OK.
		public bool Push(string message)
		{
			// Unlike the two-argument form, this dialog is not stored in dialog_, so its result
			// cannot be read back there.
			return Push(MakeDialog(message));
		}

		// A dialog with its buttons; its result is read back through dialog_.
		public bool Push(string message, string buttons)
		{
			// The cursor starts on button 1; with BUTTONSTR_HAI_IIE that is いいえ.
			dialog_ = MakeDialog(message, buttons, 1);
			return Push(dialog_);
		}

		public bool Pop(int result)
		{
			// Set before Pop so the value is already in place when the form closes.
			result_ = result;
			return Pop();
		}

		public override bool Init()
		{
			// InitMenu and InitType run before SetSoftlabel, which for types 17 and 21 reads
			// buildList_, tabs_ and list1_, so those have to be filled by then.
			base.Init();
			frame_ = 0;
			result_ = -1;
			if (type_ == 0) {
				textLay_ = new TextLayout();
				textIdx_ = 0;
				textLay_.SetText(textAry_[0]);
			}
			InitMenu();
			InitType();
			SetSoftlabel();
			return true;
		}

		public override bool Resume()
		{
			base.Resume();
			SetSoftlabel();
			return true;
		}

		// The soft labels of the type; on a villager's worn equipment the left one takes it off.
		public void SetSoftlabel()
		{
			// Types from 50 up fall back to entry 0, {0, 0}.
			int[] labels = configData_[type_ < configData_.Length ? type_ : 0];
			int left = labels[0];
			// On tab kind 0 of type 21 the villager is list1_[page_]; the bounds check keeps
			// select_ past the equipment slots from indexing equip_, and -1 marks an empty slot.
			if (type_ == 21 && tabs_[tab_] == 0) {
				data.Character chara = apdat_.characters_[list1_[page_]];
				if (select_ < chara.equip_.Length && chara.equip_[select_] != -1) left = 8;
			}
			if (type_ == 18 && building_ == null) left = 0;	// 名前: a building's, not a model's
			// The bounds check keeps a cursor past the list from indexing it, and kind >= 0 keeps
			// the demolish and move entries (kinds -1, -2) from being looked up as models.
			if (type_ == 17 && select_ < buildList_[buildCategory_].Length && buildList_[buildCategory_][select_][0] >= 0 && apdat_.chipModels_[buildList_[buildCategory_][select_][1]].Check(64)) left = 7;	// 情報: on a cell that holds a model
			SetSoftLabel(main.AppData.softLabels_[left], main.AppData.softLabels_[labels[1]]);
		}

		// The items of the menu types.
		private void InitMenu()
		{
			// Cleared first so types without a case have no items; each number is a position in
			// MENU_STR, e.g. 11 is 建設 and 0 is システム.
			menus_ = null;
			switch (type_) {
			case 2:
				// With rows of 26, MakeSubMenu steps a child of this menu 25 pixels per parent
				// row.
				menuHeight_ = 26;
				AddMenu(11, 1);
				AddMenu(12, 1);
				AddMenu(16, 1);
				AddMenu(18, 1);
				AddMenu(19, 1);
				AddMenu(25, 1);
				AddMenu(10, 1);
				AddMenu(0, 1);
				// The remove-ad item (36) appears only when ADMOB_ENABLE is set.
				if (GameDefines.ADMOB_ENABLE) AddMenu(36, 1);
				break;
			case 3:
				AddMenu(21, 1);
				AddMenu(23, 1);
				AddMenu(24, 1);
				AddMenu(20, 1);
				AddMenu(35, 1);
				break;
			case 4:
				AddMenu(1, 1);
				AddMenu(2, 1);
				AddMenu(3, 1);
				AddMenu(4, 1);
				AddMenu(9, 1);
				AddMenu(5, 1);
				break;
			case 5:
				AddMenu(13, 1);
				AddMenu(14, 1);
				AddMenu(15, 1);
				AddMenu(17, 1);
				break;
			case 6:
				AddMenu(2, 1);
				AddMenu(3, 1);
				AddMenu(22, 1);
				break;
			case 16:
				AddMenu(6, 1);
				AddMenu(7, 1);
				AddMenu(8, 1);
				break;
			case TYPE_SORT_MENU:
				// Nine sort keys, MENU_STR 26 (レベル) through 34 (特技).
				for (int i = 26; i <= 34; i++) AddMenu(i, 1);
				break;
			}
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);
			if ((type_ == 27 || type_ == 30) && apdat_.viewFighters_ == null) return;	//	まだ更新されていない
			// Types 1, 15 and TYPE_DIALOG2 share the same message-and-buttons drawing.
			if (type_ == 1 || type_ == 15 || type_ == TYPE_DIALOG2) {
				DrawDialog(g);
			} else if (IsMenu()) {
				// The origin is reset to 0, 0 afterwards so later drawing is not shifted by the
				// menu's position.
				g.SetOrigin(x_, y_);
				DrawMenu(g, type_ == 2 ? 0 : (type_ == TYPE_SORT_MENU ? 2 : 1));
				g.SetOrigin(0, 0);
			} else if (type_ == 0) {
				DrawTalk(g);
			} else if (type_ == 8) {
				DrawConfig(g);
			} else if (type_ == 9) {
				DrawManual(g);
			} else if (type_ == 12) {
				DrawMessage(g);
			} else if (type_ == 7) {
				// The frame count stops at 17.
				if (frame_ < 17) frame_++;
				DrawPages(g, "お知らせ", eventIds_.Length);
			} else if (type_ == 11) {
				DrawPages(g, "ヘルプ", pagesNum_);
			} else if (type_ == 10) {
				DrawSave(g);
			} else if (type_ == 13) {
				DrawEnding(g);
			} else if (type_ == 17) {
				DrawBuildList(g);
			} else if (type_ == 18) {
				DrawFacility(g);
			} else if (type_ == 19) {
				DrawSaleItems(g);
			} else if (type_ == TYPE_REMOVE_AD) {
				DrawRemoveAd(g);
			} else if (type_ >= 20 && type_ != TYPE_DIALOG2) {
				DrawInfoWindows(g);
			}
		}

		// The message and its buttons, the chosen one highlighted.
		private void DrawDialog(Graphics g)
		{
			// <br> and real newlines both break lines.
			string[] lines = message_.Replace("<br>", "\n").Split('\n');
			// The height is 24 + 14 per line + 24, so a two-line message gives a 76-pixel window.
			int h = 24 + lines.Length * 14 + 24;
			int[] wnd = apdat_.DrawWindow(g, 200, h, 0, null);
			int y = wnd[WNDRET_BOX_TOP] + 10;
			g.SetColor(30, 30, 30);
			foreach (string line in lines) {
				// 120 is the horizontal centre used by all these windows, half of the 240-wide
				// area DrawTalk makes touchable.
				g.DrawString(LF("10,,+1"), line, 120, y, Graphics.HALIGN_CENTER);
				y += 14;
			}
			y += 8;
			// The 200-pixel width is shared out among the buttons: two buttons get 100 each,
			// centred at box left + 50 and + 150.
			int w = 200 / selectButtons_.Length;
			for (int i = 0; i < selectButtons_.Length; i++) {
				int cx = wnd[WNDRET_BOX_LEFT] + w * i + w / 2;
				if (i == select_) {
					g.SetColor(apdat_.COLOR_SELECT_TEXT);
				} else {
					g.SetColor(0, 0, 0);
				}
				g.DrawString(LF("10,,+1"), selectButtons_[i], cx, y, Graphics.HALIGN_CENTER);
				// Touching a button writes its index into select_ through tag 0x20000.
				surface.GameView.AddTouch(g, 2, cx - w / 2, y - 4, w, 20, 0x20000 | i);
			}
		}

		// The tally at the end of a game: rows 0–9 and their total (row 10).
		private void MakeEndingPoints()
		{
			// Eleven rows in POINT_NAMES order; rows 0–9 are filled below and row 10 is their sum.
			long[] p = new long[11];
			p[0] = apdat_.save_.lngs[0] / 10;
			foreach (data.Character c in apdat_.characters_) {
				// A character in the village scores 1000 + 100 per level (level 5 gives 1500), in
				// the animals row when its type_ is 3 and in the villagers row otherwise.
				if (c.CheckVillage()) p[c.type_ == 3 ? 6 : 1] += 1000 + c.level_ * 100;
			}
			// 500 for each building on the map.
			p[2] = apdat_.map_.buildings_.Size() * 500L;
			foreach (data.TerritoryData t in apdat_.territoryData_) {
				// 3000 for each territory in state 2.
				if (t.state_ == 2) p[3] += 3000;
			}
			foreach (data.LordData l in apdat_.lordData_) {
				if (l.state_ == 2 && l.type_ != 0) p[4] += 5000;	//	the player's own side is not conquered
			}
			foreach (data.ItemData item in apdat_.itemData_) {
				// Every item adds 10 per unit in stock; items in state 3 whose labTimeMax_ is not
				// -1 also add 1000 to the research row.
				p[5] += item.stock_ * 10L;
				if (item.state_ == 3 && item.labTimeMax_ != -1) p[7] += 1000;
			}
			p[8] = apdat_.recordReports_[1][0][0] / 10;
			// One thousand per year counted from ints[5] + 1, so ints[5] = 2 gives 3000.
			p[9] = (apdat_.save_.ints[5] + 1) * 1000L;
			// Only rows 0–9 are summed, so the total does not count itself.
			for (int i = 0; i < 10; i++) p[10] += p[i];
			edPoints_ = p;
			// The shown values start at zero, and page_ and select_ restart so the tally opens on
			// page 0 with only row 0 showing.
			edEffectPoints_ = new long[p.Length];
			page_ = 0;
			select_ = 0;
		}

		// The tally, row by row as it counts up.
		private void DrawEnding(Graphics g)
		{
			int[] wnd = apdat_.DrawWindow(g, 210, 200, 0, LT("<0>の記録", apdat_.save_.strs[0]));
			// Page 0 shows rows 0–4 and page 1 rows 5–10; pages past 1 reuse page 1's end.
			int from = page_ == 0 ? 0 : POINT_PAGE[0];
			int to = POINT_PAGE[System.Math.Min(page_, 1)];
			// Rows are also held back to select_ + 1, so raising select_ reveals them one by one.
			for (int i = from; i < to && i < select_ + 1 && i < edPoints_.Length; i++) {
				int y = wnd[WNDRET_BOX_TOP] + 24 + (i - from) * 22;
				g.SetColor(60, 100, 200);
				g.DrawString(LF("10,,+1"), POINT_NAMES[i], wnd[WNDRET_BOX_LEFT] + 14, y);
				g.SetColor(30, 30, 30);
				g.DrawString(LF("10,,+1"), LT("<0>点", main.AppData.CommaSeparate(edEffectPoints_[i])), wnd[WNDRET_BOX_RIGHT] - 14, y, Graphics.HALIGN_RIGHT);
			}
			// The whole window is one touch area.
			surface.GameView.AddTouch(g, 2, wnd[0], wnd[1], 210, 200);
		}

		/// <summary>
		/// The order matches buildList_: 0 facilities, 1 roads, 2 demolish and move.
		/// </summary>
		public static readonly string[] BUILD_CATEGORIES = { "施設", "道", "整備" };

		// What may be built, by category: {kind, model} (kind -1 demolish, -2 move).
		private void MakeBuildList()
		{
			// Models are left out when null, in state below 1 or priced at 0 or less; road models
			// go to category 1 and all others to 0.
			java.util.Vector[] lists = { new java.util.Vector(), new java.util.Vector(), new java.util.Vector() };
			foreach (data.ChipModel m in apdat_.chipModels_) {
				if (m == null || m.state_ < 1 || m.price_ <= 0) continue;
				lists[m.type_ == data.ChipModel.TYPE_ROAD ? 1 : 0].AddElement(new int[] { 0, m.id_ });
			}
			// The demolish and move entries carry model 0, which is never read, because drawing
			// and SetSoftlabel look up a model only for kind >= 0.
			lists[2].AddElement(new int[] { -1, 0 });
			lists[2].AddElement(new int[] { -2, 0 });
			buildList_ = new int[3][][];
			for (int c = 0; c < 3; c++) {
				buildList_[c] = new int[lists[c].Size()][];
				// The vectors are copied into plain arrays so later code indexes buildList_
				// directly.
				for (int i = 0; i < buildList_[c].Length; i++) buildList_[c][i] = (int[])lists[c].ElementAt(i);
			}
			buildCategory_ = 0;
		}

		// The build menu: two columns of what the category holds, with prices.
		private void DrawBuildList(Graphics g)
		{
			// The frame count stops at 3.
			if (frame_ < 3) frame_++;
			// The category is passed as the page, so the title reads e.g. "建設 1/3" and the page
			// arrows appear.
			int[] wnd = DrawWindow(g, 218, 150, "建設", 8, 24, 21, WNDFLAG_BOX, buildCategory_, BUILD_CATEGORIES.Length);
			g.SetColor(60, 100, 200);
			g.DrawString(LF("10,,+1"), BUILD_CATEGORIES[buildCategory_], 120, GetBoxHeaderY(wnd[WNDRET_BOX_TOP]), Graphics.HALIGN_CENTER);
			int[][] list = buildList_[buildCategory_];
			// Six entries in three rows of two: with scrollValue_ 1 entries 2–7 show.
			for (int i = scrollValue_ * 2; i < list.Length && i < scrollValue_ * 2 + 6; i++) {
				int x = wnd[WNDRET_BOX_LEFT] + 6 + (i % 2) * 101;
				int y = wnd[WNDRET_BOX_TOP] + 6 + (i / 2 - scrollValue_) * 36;
				string name = list[i][0] == -1 ? "撤去" : (list[i][0] == -2 ? "移動" : apdat_.chipModels_[list[i][1]].name_);
				g.SetColor(i == select_ ? apdat_.COLOR_SELECT_TEXT : apdat_.COLOR_FONT_BLACK);
				g.DrawString(LF("10,,+1"), name, x, y);
				if (list[i][0] >= 0) {
					int price = apdat_.chipModels_[list[i][1]].price_;
					// The price is drawn in red when CheckMoney says it cannot be paid.
					g.SetColor(apdat_.CheckMoney(price) ? apdat_.COLOR_FONT_BLACK : Graphics.GetColorOfRGB(200, 0, 0));
					g.DrawString(LF("10,,+1"), YEN(price), x + 95, y + 16, Graphics.HALIGN_RIGHT);
				}
				// Touching an entry writes its index into select_.
				surface.GameView.AddTouch(g, 2, x, y - 2, 100, 34, 0x20000 | i);
			}
			g.SetColor(60, 100, 200);
			g.DrawString(LF("10,,+1"), "←→で種類を切り替え", 120, GetBoxFooterY(wnd[WNDRET_BOX_BOTTOM]), Graphics.HALIGN_CENTER);
		}

		// A facility's info: its name, kind, visitors, profit and upkeep (tab 0), and who came (tab 1).
		private void DrawFacility(Graphics g)
		{
			// A facility not yet built (building_ null) shows the model's name, and its visitors
			// and profit show as "-".
			int[] wnd = DrawWindow(g, 218, 170, building_ == null ? chipModel_.name_ : building_.name_, 8, 24, 21, WNDFLAG_BOX, page_, tabs_.Length);
			int x = wnd[WNDRET_BOX_LEFT] + 10;
			int right = wnd[WNDRET_BOX_RIGHT] - 10;
			int y = wnd[WNDRET_BOX_TOP] + 8;
			if (tabs_[page_] == 1) {
				g.SetColor(60, 100, 200);
				g.DrawString("来た人", 120, GetBoxHeaderY(wnd[WNDRET_BOX_TOP]), Graphics.HALIGN_CENTER);
				g.SetColor(30, 30, 30);
				// Seven names from scrollValue_; an empty list instead shows the notice that
				// nobody has come yet.
				for (int i = scrollValue_; i < ary1_.Size() && i < scrollValue_ + 7; i++, y += 18) {
					g.DrawString(LF("10,,+1"), (string)ary1_.ElementAt(i), x, y);
				}
				if (ary1_.Size() == 0) g.DrawString(LF("10,,+1"), "まだ誰も来ていません", 120, y, Graphics.HALIGN_CENTER);
				return;
			}
			string[] names = { "種類", "値段", "来客", "先月の利益", "維持費" };
			string[] values = {
				chipModel_.name_,
				YEN(chipModel_.price_),
				building_ == null ? "-" : LT("<0>人", building_.GetVisitorNum()),
				building_ == null || building_.lastMonthProfit_ < 0 ? "-" : YEN(building_.lastMonthProfit_),
				LT("<0>/月", YEN(chipModel_.upkeep_)),
			};
			for (int i = 0; i < names.Length; i++, y += 18) {
				g.SetColor(60, 100, 200);
				g.DrawString(LF("10,,+1"), names[i], x, y);
				g.SetColor(30, 30, 30);
				g.DrawString(LF("10,,+1"), values[i], right, y, Graphics.HALIGN_RIGHT);
			}
			// The owner line appears only for a built house with a resident.
			if (building_ != null && building_.human_ != null && building_.model_.type_ == data.ChipModel.TYPE_HOUSE) {
				g.SetColor(60, 100, 200);
				g.DrawString(LF("10,,+1"), LT("<0>さんの家", building_.human_.GetCharacter().name_), 120, GetBoxFooterY(wnd[WNDRET_BOX_BOTTOM]), Graphics.HALIGN_CENTER);
			}
		}

		// The products a shop may sell.
		private void DrawSaleItems(Graphics g)
		{
			int[] wnd = DrawWindow(g, 200, 150, "販売する商品", 8, 24, 21, WNDFLAG_BOX);
			int y = wnd[WNDRET_BOX_TOP] + 8;
			// Six rows from scrollValue_; list1_ holds itemData_ indexes.
			for (int i = scrollValue_; i < list1_.Length && i < scrollValue_ + 6; i++, y += 18) {
				g.SetColor(i == select_ ? apdat_.COLOR_SELECT_TEXT : apdat_.COLOR_FONT_BLACK);
				g.DrawString(LF("10,,+1"), apdat_.itemData_[list1_[i]].name_, wnd[WNDRET_BOX_LEFT] + 10, y);
				surface.GameView.AddTouch(g, 11, wnd[WNDRET_BOX_LEFT], y - 2, 180, 16, 0x20000 | i);
			}
		}

		// The save: what it came to.
		private void DrawSave(Graphics g)
		{
			int[] wnd = apdat_.DrawWindow(g, 200, 60, 0, "セーブ");
			g.SetColor(30, 30, 30);
			// Until text_ is set, the "saving" text is shown.
			g.DrawString(LF("10,,+1"), text_ ?? "セーブしています…", 120, wnd[WNDRET_BOX_TOP] + 26, Graphics.HALIGN_CENTER);
			// The window becomes touchable only once saveState_ is 2.
			if (saveState_ == 2) surface.GameView.AddTouch(g, 2, wnd[0], wnd[1], 200, 60);
		}

		// The connecting overlay while the remove-ads purchase runs; it goes once the purchase has ended.
		private void DrawRemoveAd(Graphics g)
		{
			// While PAYSTATE is above zero the connect overlay is drawn; as soon as it drops, the
			// form clears the flag and removes itself from inside Draw.
			if (GameDefines.PAYSTATE > 0) {
				system.form.ConnectForm.DrawConnect(g);
				return;
			}
			GameDefines.cancleConnecting = false;
			formMan_.Remove(this);
		}

		// The talk window: the speaker's name and the page shown so far.
		private void DrawTalk(Graphics g)
		{
			// textLay_ was set up by Init from page 0, so this requires a type 0 form that has
			// been through Init.
			int[] wnd = apdat_.DrawWindow(g, 220, 70, 80, null);
			if (humanCharaIndex_ >= 0 && humanCharaIndex_ < apdat_.characters_.Length) {
				g.SetColor(60, 100, 200);
				g.DrawString(LF("10,,+1"), apdat_.characters_[humanCharaIndex_].name_, wnd[WNDRET_BOX_LEFT] + 8, wnd[WNDRET_BOX_TOP] + 4);
			}
			g.SetColor(30, 30, 30);
			textLay_.Draw(g, wnd[WNDRET_BOX_LEFT] + 8, wnd[WNDRET_BOX_TOP] + 20);
			// The touch area covers the whole 240 × 400 screen.
			surface.GameView.AddTouch(g, 1, 0, 0, 240, 400, 20);
		}

		// Menus and popups: forms that a menu's choice closes together.
		public bool IsMenu()
		{
			// The same seven types that InitMenu gives items.
			return type_ == 2 || type_ == 3 || type_ == 4 || type_ == 5 || type_ == 6 || type_ == 16 || type_ == TYPE_SORT_MENU;
		}

		//------------------------------------------------------------------
		//	窓
		public int[] DrawWindow(Graphics g, int w, int h, string title, int sidePad, int headerH, int footerH, int flags)
		{
			// A pageNum of 0 means no page number in the title and no arrows.
			return DrawWindow(g, w, h, title, sidePad, headerH, footerH, flags, -1, 0, 0);
		}

		public int[] DrawWindow(Graphics g, int w, int h, string title, int sidePad, int headerH, int footerH, int flags, int page, int pageNum)
		{
			// 0x100000 is the tab tag that GetTouchValue and SetTouchValue map to tab_.
			return DrawWindow(g, w, h, title, sidePad, headerH, footerH, flags, page, pageNum, 0x100000);
		}

		// A window with its title, a header line, the box and a footer line; with pages, the page and its arrows.
		public int[] DrawWindow(Graphics g, int w, int h, string title, int sidePad, int headerH, int footerH, int flags, int page, int pageNum, int touchType)
		{
			// Page 0 of 3 gives the title suffix " 1/3".
			if (pageNum > 1) title = title + " " + (page + 1) + "/" + pageNum;
			// outer is read as {left, top, right, bottom}; the box is inset by sidePad at both
			// sides, headerH from the top and footerH from the bottom, and ret's seven slots are
			// read through the WNDRET_ constants.
			int[] outer = apdat_.DrawWindow(g, w, h, 0, title);
			int[] ret = new int[7];
			ret[WNDRET_LEFT] = outer[0];
			ret[WNDRET_WIDTH] = w;
			ret[WNDRET_BOX_LEFT] = outer[0] + sidePad;
			ret[WNDRET_BOX_TOP] = outer[1] + headerH;
			ret[WNDRET_BOX_RIGHT] = outer[2] - sidePad;
			ret[WNDRET_BOX_BOTTOM] = outer[3] - footerH;
			ret[WNDRET_BOX_WIDTH] = ret[WNDRET_BOX_RIGHT] - ret[WNDRET_BOX_LEFT];
			if ((flags & WNDFLAG_BOX) != 0) {
				apdat_.DrawBox(g, ret[WNDRET_BOX_LEFT], ret[WNDRET_BOX_TOP], ret[WNDRET_BOX_RIGHT], ret[WNDRET_BOX_BOTTOM]);
			}
			if (pageNum > 1) {
				// Arrow touch areas 16 pixels square, centred on the top-left and top-right
				// corners, with values 16 and 18.
				surface.GameView.AddTouch(g, 1, outer[0] - 8, outer[1] - 8, 16, 16, 16);
				surface.GameView.AddTouch(g, 1, outer[2] - 8, outer[1] - 8, 16, 16, 18);
			}
			return ret;
		}

		public int GetBoxHeaderY(int boxTop)
		{
			// Header text sits 14 above the box, footer text 4 below its bottom.
			return boxTop - 14;
		}

		public int GetBoxFooterY(int boxBottom)
		{
			return boxBottom + 4;
		}

		// A button; returns its area {x, y, w, h}.
		public int[] DrawCommand(FontSpec font, Graphics g, string s, int x, int y, int anchor, bool selected, int pad, bool hilite)
		{
			// Width is the text plus pad on both sides; anchor picks the left edge, e.g. centre at
			// x 120 with width 40 gives left 100.
			int w = g.StringWidth(font, s) + pad * 2;
			int left = anchor == Graphics.HALIGN_CENTER ? x - w / 2 : (anchor == Graphics.HALIGN_RIGHT ? x - w : x);
			if (hilite) {
				g.SetColor(apdat_.COLOR_SELECT_BG);
				g.FillRect(left, y - 1, w, 14);
			}
			g.SetColor(selected ? apdat_.COLOR_SELECT_TEXT : apdat_.COLOR_FONT_BLACK);
			g.DrawString(font, s, left + w / 2, y, Graphics.HALIGN_CENTER);
			// The returned area starts 2 above y and is 16 high, a little taller than the 14-pixel
			// highlight.
			return new int[] { left, y - 2, w, 16 };
		}

		public int[] DrawCommand(FontSpec font, Graphics g, string s, int x, int y, int anchor, bool selected, bool hilite)
		{
			return DrawCommand(font, g, s, x, y, anchor, selected, 2, hilite);
		}

		public int[] DrawCommand(Graphics g, string s, int x, int y, int anchor, bool selected, int pad, bool hilite)
		{
			return DrawCommand(LF("10,,+1"), g, s, x, y, anchor, selected, pad, hilite);
		}

		public int[] DrawCommand(Graphics g, string s, int x, int y, int width, int anchor, bool selected, bool hilite)
		{
			// With centre anchoring, x is taken as the left edge of a width-wide slot and the
			// button is centred in it.
			int[] area = DrawCommand(LF("10,,+1"), g, s, x + (anchor == Graphics.HALIGN_CENTER ? width / 2 : 0), y, anchor, selected, 2, hilite);
			return area;
		}

		public void PushFontSize(Graphics g, int size, int mode)
		{
			// Only the size is kept; BackFontSize rebuilds the font as FontSpec(size, 0, 0).
			fontSizeBak_ = g.GetFont().size_;
			g.SetFont(new FontSpec(size, 0, 0));
		}

		public void BackFontSize(Graphics g)
		{
			g.SetFont(new FontSpec(fontSizeBak_, 0, 0));
		}

		private void DrawScroll(Graphics g, int[] wnd, int num, int showMax, int expand)
		{
			// Scroll touches default to the select tag 0x20000.
			DrawScroll(g, wnd, num, showMax, expand, 0x20000);
		}

		// An equipment's stats on one line.
		public void DrawEquipItemSpeck(Graphics g, int[] wnd, int y, data.ItemData item)
		{
			if (item == null) return;
			g.SetColor(30, 30, 30);
			string s = "";
			for (int i = 0; i < item.equipStatus_.Length; i++) {
				// Only non-zero stats are listed, as name + value with a space between entries;
				// Trim drops the last space.
				if (item.equipStatus_[i] != 0) s += data.Character.STATUSNAME_2CHARA[i] + "+" + item.equipStatus_[i] + " ";
			}
			g.DrawString(LF("10,,+1"), s.Trim(), 120, y, Graphics.HALIGN_CENTER);
		}

		// The scenery of a battle field in the z-list, for a preview in the rect (x, z, w, depth): the field's
		// first placements, repeated at their intervals, up to objMax objects.
		private void MakeZStageObject(data.StageData stage, int x, int z, int w, int depth, int objMax, int zlist)
		{
			// n counts objects over all layers, so objMax caps the total and not each layer.
			int n = 0;
			foreach (int[][] layer in stage.objects_) {
				// Only a layer's first placement is used; entries shorter than four or with object
				// -1 are skipped.
				int[] placement = layer[0];
				if (placement.Length < 4 || placement[0] == -1) continue;
				data.StageObjectData obj = apdat_.stageObjectData_[placement[0]];
				// Coordinates are divided by 4 for the preview; with no interval the step is w,
				// giving one object, and the loop never steps less than 8, e.g. start 40 and
				// interval 80 give px 10, 30, 50….
				int step = placement[3] > 0 ? placement[3] / 4 : w;
				for (int px = placement[1] / 4; px < w && n < objMax; px += System.Math.Max(step, 8), n++) {
					// A placement z of 0 takes the object's own coord_[1].
					int oz = placement[2] == 0 ? obj.coord_[1] : placement[2];
					// The fourth argument grows more negative with depth oz and with the object's
					// type.
					apdat_.InsertGameObject(zlist, 6, -1, -oz * 100 - 1000 * obj.type_, 0, obj.image_[0], x + px, z + depth - oz / 4);
				}
			}
		}

		// The picture of the page's event (a blank placeholder bank).
		public void SetEvent(int page)
		{
			int id = eventIds_[page];
			// Made at most once per event id; later pages with the same id reuse it.
			if (resEvents_[id] == null) resEvents_[id] = new ResourceManager(null, null, null, null, null, null, null);
		}

		// The war party is set: its members join, and against a daimyo or the Tokugawa the army marches on the world map.
		public void WarReady(data.LordData enemy, int[] charaIds)
		{
			apdat_.warBattleForce_ = charaIds;
			// All join flags are cleared before the party's are set, so only the listed characters
			// join; a repeated id does no harm.
			foreach (data.Character c in apdat_.characters_) c.join_ = false;
			foreach (int id in charaIds) apdat_.characters_[id].join_ = true;
			apdat_.warLord_ = enemy.id_;
			apdat_.warMarchTime_ = 0;
			apdat_.warMarchTimeMax_ = -1;
			// The march timer is reset and its maximum set to -1; only enemies of type 1 or 5
			// start a march.
			apdat_.warMarching_ = enemy.type_ == 1 || enemy.type_ == 5;
		}

		//------------------------------------------------------------------
		//	タッチ
		public override int GetTouchValue(int tag, int index)
		{
			// On the settings form, tags from 0x200000 up with zero low bits read the setting
			// value instead of a field.
			if (type_ == 8 && GetConfigValue(tag) != -1 && (tag & 0xFFFF) == 0 && tag >= 0x200000) return GetConfigValue(tag);
			// The high 16 bits pick the field, the low bits are ignored.
			switch (tag & unchecked((int)0xFFFF0000)) {
			case 0x20000:
				return select_;
			case 0x40000:
				return scrollValue_;
			case 0x100000:
				return tab_;
			case 0x170000:
				return page_;
			}
			return base.GetTouchValue(tag, index);
		}

		public override void SetTouchValue(int tag, int value)
		{
			// Here any settings tag from 0x200000 up writes the setting, whatever its low bits.
			if (type_ == 8 && tag >= 0x200000 && GetConfigValue(tag) != -1) {
				SetConfigValue(tag, value);
				return;
			}
			switch (tag & unchecked((int)0xFFFF0000)) {
			case 0x20000:
				select_ = value;
				return;
			case 0x40000:
				scrollValue_ = value;
				return;
			case 0x100000:
				tab_ = value;
				return;
			case 0x170000:
				page_ = value;
				return;
			case 0x110000:
			case 0x120000:
			case 0x130000:
				// Tags 0x11–0x13 write ints[35]–ints[37]: 0x120000 gives 35 + 0x12 − 0x11 = 36.
				apdat_.save_.ints[35 + (tag >> 16) - 0x11] = value;	//	a material's sale permit
				return;
			case 0x150000:
				// Character 3 with formation 2 arrives as 0x302.
				apdat_.characters_[value >> 8].formation_ = value & 0xFF;	//	a member's formation (id << 8 | formation)
				return;
			}
			base.SetTouchValue(tag, value);
		}
	}
}
