/*
 * Runs the village screen and the world map as one form driven by the integer state_. ChangeState
 * sets the state, resets its frame and soft labels, and prepares what the state needs, such as the
 * build permission grids or the glide after a won war. Each displayed frame, Update runs one or
 * two steps, and the input methods Key, WorldKey and OnTouchEvent move the cursor, open info forms
 * or act on the map through BuildAtCursor. The cursor's map pixel lives in save ints 9 and 10 and
 * the date in ints 5 to 8, while the camera is recentred from the cursor on every move.
 * ProgressTime advances the clock, and a finished march queues a fade and a form change in
 * script_, which Script takes out one command at a time.
 */
using bririlin.unity.ui;
using bririlin.unity.util;
using game;

namespace form
{
	// GameForm: the village and the world map.
	public partial class GameForm : MyFormBase
	{
		//	状態
		public const int STATE_NORMAL = 0;
		public const int STATE_BUILD = 1;
		public const int STATE_ROAD = 2;
		public const int STATE_DESTRUCT = 3;
		public const int STATE_REPLACE = 4;
		public const int STATE_CATCH = 5;
		public const int STATE_TERRITORY = 6;
		public const int STATE_WORLD = 7;
		public const int STATE_WORLD_CONQUEST = 8;
		public const int STATE_WORLD_OPEN = 9;
		public const int STATE_WORLD_ANIMAL = 10;
		public const int STATE_CAPTURE = 11;
		public const int STATE_TERRITORY_ENABLE = 12;
		public const int STATE_CASKET = 13;
		public const int STATE_JOIN = 14;

		public const int DLGID_TESTLIMIT = 100;
		public const int FADE_NONE = -1;

		/// <summary>
		/// Holds one of the STATE_ constants; ChangeState sets it together with frame_, the cursor
		/// delay and the soft labels.
		/// </summary>
		public int state_;
		public int initState_ = -1;		//	戻ってきた時の状態
		/// <summary>
		/// Frames spent in the current state; ChangeState zeroes it, and the chest and world result
		/// steps and AppearTraveler compare it.
		/// </summary>
		public int frame_;
		public int loopCounter_;
		public int errLine_;
		public bool sceneMode_;
		/// <summary>
		/// FADE_NONE, or the value of the last fade command that Script took from script_.
		/// </summary>
		public int fadeType_ = FADE_NONE;

		//	表示範囲
		public int VIEW_X = 0;
		/// <summary>
		/// VIEW_X to VIEW_H are replaced in Init, so the view starts below the BAR_H date bar and
		/// fills the rest of the game screen.
		/// </summary>
		public int VIEW_Y = 0;
		public int VIEW_W = 240;
		public int VIEW_H = 240;
		public int offX;
		public int offY;
		/// <summary>
		/// Zoom in percent. SetScale stores it as given, and SCALE_MIN and SCALE_MAX are only
		/// reported through their getters.
		/// </summary>
		public int scale_ = 100;
		public int camX_;
		public int camY_;
		public int[] i4_ = new int[4];
		/// <summary>
		/// Set by ResetOffscreen and ResetOffscreenWorld to ask for the offscreen to be redrawn.
		/// </summary>
		public bool resetOffscreen_;
		public MapChip[] drawMapChips_ = new MapChip[4096];
		public int drawMapChipCount_;
		public TouchSpeed touchCameraSpeed_ = new TouchSpeed();

		//	カーソルと注目
		public Human focus_;
		public bool trackingFocus_;
		public bool isBuildTrack_;
		public Human catchHuman_;
		public MapChip catchMapChip_;
		public int catchStartCursorX_;
		public int catchStartCursorY_;
		public int catchFrame_;
		public int cursorHideWait_;

		//	建設
		public int buildNo_ = -1;
		public int buildFrame_;
		public int buildEffectWait_;
		public int buildTouchFrame_;
		public int constructBlinkWait_;
		public bool[][] buildAreaPermissions_;
		public bool[][] buildPermissions_;
		/// <summary>
		/// -1 while STATE_REPLACE is still picking a building; otherwise the column of the building
		/// to move, whose row is kept in buildRoadStartY_.
		/// </summary>
		public int replaceFromX_ = -1;
		/// <summary>
		/// -1 until the first SELECT in STATE_ROAD fixes the road's start cell; GetBuildRoadList
		/// then reads both start fields.
		/// </summary>
		public int buildRoadStartX_ = -1;
		public int buildRoadStartY_ = -1;

		//	領地、宝箱
		public data.TerritoryData captureTerritory_;
		public data.TerritoryData territory_;
		public MapChip casket_;
		public int casketMode_;

		//	天下
		public int worldCamX_;
		public int worldCamY_;
		public int worldCursorX_;
		public int worldCursorY_;
		/// <summary>
		/// -1 until the world cursor is first placed; ChangeState and StartWorldResult then put it
		/// on the village lord's position.
		/// </summary>
		public int worldCursorXi_ = -1;
		public int worldCursorYi_ = -1;
		/// <summary>
		/// Copies of the world camera and cursor, taken by ResetOffscreenWorld.
		/// </summary>
		public int qWorldCamX_;
		public int qWorldCamY_;
		public int qWorldCursorX_;
		public int qWorldCursorY_;
		public int qGameWidth;
		public int worldMarkLord_ = -1;
		public int worldFocusId_ = -1;
		public int worldFocusFrame_;
		public int worldFreeChara_ = -1;
		public data.LordData openLord_;
		public int[] worldBeginCursor_ = new int[2];
		public int[] worldEndCursor_ = new int[2];
		public int[][] worldOpenCasket_ = new int[0][];
		public int worldOpenMode_;
		public int worldOpenCasketIndex_;

		//	スクリプト（フェード、フォーム切り替え）
		public FastVector script_ = new FastVector();

		public const int SOFT_MENU = 10;		//	softLabels_ 「メニュー」
		public const int BAR_H = 20;			//	日付と資金の帯

		public GameForm()
			: base(2)
		{
		}

		public int GetGameWidth()
		{
			return view_.GetGameWidth();
		}

		public int GetGameHeight()
		{
			return view_.GetGameHeight();
		}

		public override bool Init()
		{
			base.Init();
			// The view sits under the date bar, so on a 240 by 320 game screen it becomes 0, 20,
			// 240, 300.
			VIEW_Y = BAR_H;
			VIEW_W = GetGameWidth() - VIEW_X;
			VIEW_H = GetGameHeight() - VIEW_Y;
			// Any previous offscreen is disposed before a new one is created, and GameScreenLayout
			// is handed over to give the new one its place on screen.
			if (apdat_.offGameScreen_ != null) apdat_.offGameScreen_.Dispose();
			apdat_.offGameScreen_ = bririlin.unity.graphics.Offscreen.CreateOffscreen(RenderGameScreen, null, GameScreenLayout, 0);
			// The cursor starts on the entrance, or on the chip of the first human in list 0 when
			// that list is not empty, centred in the chip.
			MapChip start = apdat_.map_.GetEntrance();
			if (apdat_.humans_[0].elementCount > 0) start = ((Human)apdat_.humans_[0].elementData[0]).chip_;
			SetCursor(start.GetDrawX() + MapChip.W / 2, start.GetDrawY() + MapChip.H / 2);
			// initState_ is used once: a state set before entering wins over STATE_NORMAL, and
			// then it is cleared.
			ChangeState(initState_ == -1 ? STATE_NORMAL : initState_);
			initState_ = -1;
			ResetOffscreen();
			apdat_.PlayBgm(1);
			return true;
		}

		public override bool Resume()
		{
			base.Resume();
			// This is the same one-shot initState_ as in Init; without one, the form keeps the
			// state it had when it was left.
			if (initState_ != -1) {
				ChangeState(initState_);
				initState_ = -1;
			}
			ResetOffscreen();
			return true;
		}

		// The offscreen's place on the screen: {x, y, w, h}.
		public int[] GameScreenLayout()
		{
			return new int[] { VIEW_X, VIEW_Y, VIEW_W, VIEW_H };
		}

		// One displayed frame: a step of the village, or several at the fast speed.
		public override bool Update()
		{
			base.Update();
			OfflinePay.PayForRemoveAD();
			// Any open dialog is dropped here. Only DLGID_TESTLIMIT has an effect: it opens the
			// site in the browser and returns to the title form.
			if (dialog_ != null) {
				if (dialog_.dialogId_ == DLGID_TESTLIMIT) {
					dialog_ = null;
					bririlin.unity.ui.Canvas.OpenBrowser(GameDefines.URL_SITE);
					return formMan_.ChangeCurrentForm(apdat_.frmTitle_, false);
				}
				dialog_ = null;
			}
			loopCounter_++;
			// Two steps a frame when save ints[4] is 1 and ints[3] is 0, otherwise one.
			int steps = apdat_.save_.ints[4] == 1 && apdat_.save_.ints[3] == 0 ? 2 : 1;
			bool ret = true;
			for (int i = 0; i < steps; i++) {
				// The second argument is true for every step except the last; the loop stops at
				// the first step that returns false and passes that result on.
				ret = UpdateStep(i, i < steps - 1);
				if (!ret) break;
			}
			return ret;
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);
			apdat_.offGameScreen_.Draw(g);
			// In the world's states only the world bar is drawn over the offscreen, and sceneMode_
			// hides the village bar altogether.
			if (CheckWorldMode()) {
				DrawWorldBar(g);
				return;
			}
			if (sceneMode_) return;
			g.SetColor(0, 0, 0);
			g.FillRect(0, 0, GetGameWidth(), BAR_H);
			g.SetColor(255, 255, 255);
			int[] d = apdat_.save_.ints;
			// The stored year, month and week count from zero, so ints 5, 6 and 7 holding 0, 2 and
			// 3 show as year 1, month 3, week 4.
			g.DrawString(LF("10,,+1"), LT("<0>年<1>月<2>週", (d[5] + 1) + "\t" + (d[6] + 1) + "\t" + (d[7] + 1)), 4, 4);
			g.DrawString(LF("10,,+1"), YEN(apdat_.save_.lngs[0]), GetGameWidth() - 4, 4, Graphics.HALIGN_RIGHT);
			apdat_.DrawPopupMessage(g, BAR_H + 4);
		}

		// The world's bar: the lord under the cursor, and what it is to the village.
		private void DrawWorldBar(Graphics g)
		{
			g.SetColor(0, 0, 0);
			g.FillRect(0, 0, GetGameWidth(), BAR_H);
			g.SetColor(255, 255, 255);
			g.DrawString(LF("10,,+1"), "天下", 4, 4);
			// Nothing more is drawn without a focused lord, or for a lord whose state_ is 0.
			if (worldFocusId_ == -1) return;
			data.LordData lord = apdat_.lordData_[worldFocusId_];
			if (lord.state_ == 0) return;	//	not yet seen
			string[] states = { "", "攻略可能", "攻略済み" };
			// A lord's state_ of 1 or 2 selects the suffix, and a lord of type_ 0 shows its name
			// alone.
			g.DrawString(LF("10,,+1"), lord.type_ == 0 ? lord.fname_ : lord.fname_ + " " + states[lord.state_], GetGameWidth() - 4, 4, Graphics.HALIGN_RIGHT);
		}

		public void ChangeState(int state)
		{
			state_ = state;
			frame_ = 0;
			// The cursor stays shown for 40 Key calls after any state change.
			cursorHideWait_ = 40;
			// These states remember the cursor pixel where they began and restart their own frame
			// count.
			if (state == STATE_CATCH || state == STATE_CAPTURE || state == STATE_TERRITORY_ENABLE || state == STATE_JOIN) {
				catchStartCursorX_ = apdat_.save_.ints[9];
				catchStartCursorY_ = apdat_.save_.ints[10];
				catchFrame_ = 0;
			}
			switch (state) {
			case STATE_NORMAL:
				// Going back to normal clears the build model, the replace pick and the road
				// start, so the next build state starts fresh.
				buildNo_ = -1;
				replaceFromX_ = -1;
				buildRoadStartX_ = -1;
				SetSoftLabel(main.AppData.softLabels_[0], main.AppData.softLabels_[SOFT_MENU]);
				break;
			case STATE_WORLD:
				// The first entry to the world centres the cursor on the village; later entries
				// keep the last world cursor.
				if (worldCursorXi_ == -1) SetWorldCursor(apdat_.lordVillage_.position_[0], apdat_.lordVillage_.position_[1]);
				ResetOffscreenWorld();
				SetSoftLabel(main.AppData.softLabels_[0], main.AppData.softLabels_[2]);
				break;
			case STATE_WORLD_CONQUEST:
			case STATE_WORLD_OPEN:
			case STATE_WORLD_ANIMAL:
				StartWorldResult();
				SetSoftLabel(main.AppData.softLabels_[0], main.AppData.softLabels_[0]);
				break;
			case STATE_BUILD:
			case STATE_ROAD:
			case STATE_DESTRUCT:
			case STATE_REPLACE:
				// MakeBuildPermissions reads state_, buildNo_ and replaceFromX_, so callers set
				// those before calling ChangeState, as BuildMode and ReplaceMode do.
				MakeBuildPermissions();
				SetSoftLabel(main.AppData.softLabels_[0], main.AppData.softLabels_[2]);
				break;
			default:
				SetSoftLabel(main.AppData.softLabels_[0], main.AppData.softLabels_[0]);
				break;
			}
		}

		// The world map's states.
		public bool CheckWorldMode()
		{
			// States 7 to 10 count as the world; STATE_CAPTURE and the states after it are village
			// states.
			return STATE_WORLD <= state_ && state_ <= STATE_WORLD_ANIMAL;
		}

		public void ResetOffscreen()
		{
			resetOffscreen_ = true;
		}

		public void ResetOffscreenWorld()
		{
			qWorldCamX_ = worldCamX_;
			qWorldCamY_ = worldCamY_;
			qWorldCursorX_ = worldCursorX_;
			qWorldCursorY_ = worldCursorY_;
			resetOffscreen_ = true;
		}

		public const int SCALE_MIN = 60;
		public const int SCALE_MAX = 140;

		public int GetScaleMin()
		{
			return SCALE_MIN;
		}

		public int GetScaleMax()
		{
			return SCALE_MAX;
		}

		public void SetScale(int scale)
		{
			scale_ = scale;
		}

		//------------------------------------------------------------------
		//	カーソル
		// The cursor at the map pixel (x, y), or the world's in the world's states; the camera keeps it in the view.
		public void SetCursor(int x, int y)
		{
			// In the world's states only the world cursor and camera change, with the camera
			// centred using WORLDVIEW_W and WORLDVIEW_H.
			if (CheckWorldMode()) {
				worldCursorX_ = x;
				worldCursorY_ = y;
				worldCamX_ = x - main.AppData.WORLDVIEW_W / 2;
				worldCamY_ = y - main.AppData.WORLDVIEW_H / 2;
				return;
			}
			// The village cursor is stored in the save. The camera centres on it without clamping:
			// x 400 with VIEW_W 240 gives camX_ 280.
			apdat_.save_.ints[9] = x;
			apdat_.save_.ints[10] = y;
			camX_ = x - VIEW_W / 2;
			camY_ = y - VIEW_H / 2;
		}

		// The chip under the cursor, null outside the map.
		public MapChip GetCursorChip()
		{
			int[] cell = GetCurCellLocation();
			// mapchips_ is indexed row first, as [yi][xi].
			return apdat_.map_.CheckDataRange(cell[0], cell[1]) ? apdat_.map_.mapchips_[cell[1]][cell[0]] : null;
		}

		public int[] GetCurCellLocation()
		{
			return apdat_.map_.GetCellLocation(apdat_.save_.ints[9], apdat_.save_.ints[10]);
		}

		private void MoveCursor(int dxi, int dyi)
		{
			// Arrow keys reach here in every state, so world mode is filtered out.
			if (CheckWorldMode()) return;
			int[] cell = GetCurCellLocation();
			// Moves are clamped to the map: going left from column 0 stays on column 0, and a long
			// tap jump stops at the last column.
			int xi = main.AppData.Clamp(cell[0] + dxi, 0, apdat_.map_.width_ - 1);
			int yi = main.AppData.Clamp(cell[1] + dyi, 0, apdat_.map_.height_ - 1);
			MapChip chip = apdat_.map_.mapchips_[yi][xi];
			// The cursor snaps to the centre of the target chip.
			SetCursor(chip.GetDrawX() + MapChip.W / 2, chip.GetDrawY() + MapChip.H / 2);
			cursorHideWait_ = 40;
		}

		// The world cursor on the cell (xi, yi); the world camera keeps it in the view.
		public void SetWorldCursor(int xi, int yi)
		{
			// The number of rows in worldMap_ gives the height, and the length of its first row
			// gives the width.
			worldCursorXi_ = main.AppData.Clamp(xi, 0, apdat_.worldMap_[0].Length - 1);
			worldCursorYi_ = main.AppData.Clamp(yi, 0, apdat_.worldMap_.Length - 1);
			int[] p = apdat_.GetIsometric(worldCursorXi_, worldCursorYi_, STATE_WORLD_ANIMAL, 5);
			worldCursorX_ = p[0];
			worldCursorY_ = p[1];
			worldCamX_ = worldCursorX_ - main.AppData.WORLDVIEW_W / 2;
			worldCamY_ = worldCursorY_ - main.AppData.WORLDVIEW_H / 2;
			// worldMapLord_ gives the lord on this cell; WorldKey and DrawWorldBar treat -1 as no
			// lord.
			worldFocusId_ = apdat_.worldMapLord_[worldCursorYi_][worldCursorXi_];
		}

		// Back from a war that was won: the cursor glides to the lord, its chests wait to be opened.
		private void StartWorldResult()
		{
			if (worldCursorXi_ == -1) SetWorldCursor(apdat_.lordVillage_.position_[0], apdat_.lordVillage_.position_[1]);
			// warResultLord_ picks the lord just fought; the cursor will glide from its current
			// pixel to that lord's pixel.
			openLord_ = apdat_.lordData_[apdat_.warResultLord_];
			worldBeginCursor_ = new int[] { worldCursorX_, worldCursorY_ };
			int[] end = apdat_.GetIsometric(openLord_.position_[0], openLord_.position_[1], STATE_WORLD_ANIMAL, 5);
			worldEndCursor_ = new int[] { end[0], end[1] };
			// There is one entry per win item: the item's first value, followed by two values that
			// start at 0.
			worldOpenCasket_ = new int[openLord_.winItems_.Length][];
			for (int i = 0; i < worldOpenCasket_.Length; i++) {
				worldOpenCasket_[i] = new int[] { openLord_.winItems_[i][0], 0, 0 };
			}
			worldOpenMode_ = 0;
			worldOpenCasketIndex_ = 0;
			worldFreeChara_ = -1;
			// The argument of the last SCRIPT_ANIMAL command in the win script is kept, or -1 if
			// there is none.
			foreach (int[] c in openLord_.GetWinScript()) {
				if (c[0] == main.AppData.SCRIPT_ANIMAL) worldFreeChara_ = c[1];
			}
		}

		// The world: the cursor by cells; SELECT on a lord opens the forces' info; back returns to the village.
		private bool WorldKey()
		{
			if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Key.LEFT)) SetWorldCursor(worldCursorXi_ - 1, worldCursorYi_);
			if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Key.RIGHT)) SetWorldCursor(worldCursorXi_ + 1, worldCursorYi_);
			if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Key.UP)) SetWorldCursor(worldCursorXi_, worldCursorYi_ - 1);
			if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Key.DOWN)) SetWorldCursor(worldCursorXi_, worldCursorYi_ + 1);
			// Soft label 2 is the back label that ChangeState sets for STATE_WORLD.
			if (apdat_.IsPushSoftLabel(2)) {
				ChangeState(STATE_NORMAL);
				return true;
			}
			if (canvas_.CheckKeyPulse(bririlin.unity.ui.Key.SELECT) && worldFocusId_ != -1) {
				int[] lords = apdat_.GetWorldLords();
				// The info form pages through all world lords, starting at the focused one; a lord
				// missing from that list opens nothing.
				int page = main.AppData.Search(lords, worldFocusId_);
				if (page == -1) return true;
				SubForm info = new SubForm(27);
				info.list1_ = lords;
				info.page_ = page;
				return Push(info);
			}
			return true;
		}

		// A tap on the view: the cursor goes there; a tap on the chip under the cursor selects it.
		public override bool OnTouchEvent(bririlin.unity.surface.TouchEvent e)
		{
			// Taps in the world or on the bar are passed over with true; taps off the map return
			// false without moving the cursor.
			if (CheckWorldMode() || e.y_ < VIEW_Y) return true;
			// Screen to map pixel: a tap at (100, 50) with VIEW_Y 20 and the camera at (280, 10)
			// lands on map pixel (380, 40).
			int x = e.x_ - VIEW_X + camX_;
			int y = e.y_ - VIEW_Y + camY_;
			int[] cell = apdat_.map_.GetCellLocation(x, y);
			if (!apdat_.map_.CheckDataRange(cell[0], cell[1])) return false;
			int[] cur = GetCurCellLocation();
			// A tap on the cursor's own cell becomes a SELECT key, so Key handles it as a key
			// press; a tap elsewhere moves the cursor by the cell difference, clamped in
			// MoveCursor.
			if (cell[0] == cur[0] && cell[1] == cur[1]) {
				canvas_.InjectKey(bririlin.unity.ui.Key.SELECT);
			} else {
				MoveCursor(cell[0] - cur[0], cell[1] - cur[1]);
			}
			return false;
		}

		public MapChip GetBuildRoadLast()
		{
			return GetCursorChip();
		}

		// The cells of the road being laid: {xi, yi} from where it started to the cursor, straight.
		public java.util.Vector GetBuildRoadList()
		{
			java.util.Vector list = new java.util.Vector();
			MapChip last = GetCursorChip();
			if (last == null) return list;
			// Without a start, the list is just the cursor's cell; both coordinates are chosen by
			// testing buildRoadStartX_.
			int x0 = buildRoadStartX_ == -1 ? last.xi_ : buildRoadStartX_;
			int y0 = buildRoadStartX_ == -1 ? last.yi_ : buildRoadStartY_;
			// The road follows the longer axis, with ties going along x, and the other coordinate
			// keeps the start's value. From (2, 3) to a cursor on (6, 4) it runs along x with n 4,
			// giving (2, 3) to (6, 3).
			bool alongX = System.Math.Abs(last.xi_ - x0) >= System.Math.Abs(last.yi_ - y0);
			int n = alongX ? System.Math.Abs(last.xi_ - x0) : System.Math.Abs(last.yi_ - y0);
			int sx = alongX ? System.Math.Sign(last.xi_ - x0) : 0;
			int sy = alongX ? 0 : System.Math.Sign(last.yi_ - y0);
			for (int i = 0; i <= n; i++) list.AddElement(new int[] { x0 + sx * i, y0 + sy * i });
			return list;
		}

		//------------------------------------------------------------------
		//	建設
		// Where the action of the state may act: build on empty land, demolish or move a building.
		private void MakeBuildPermissions()
		{
			game.Map map = apdat_.map_;
			buildPermissions_ = new bool[map.height_][];
			buildAreaPermissions_ = new bool[map.height_][];
			for (int yi = 0; yi < map.height_; yi++) {
				buildPermissions_[yi] = new bool[map.width_];
				buildAreaPermissions_[yi] = new bool[map.width_];
				for (int xi = 0; xi < map.width_; xi++) {
					MapChip chip = map.mapchips_[yi][xi];
					bool ok;
					// Demolishing needs an owned chip with a building or a road.
					if (state_ == STATE_DESTRUCT) {
						ok = chip.IsOwned() && (chip.GetBuilding() != null || chip.IsRoad());
					} else if (state_ == STATE_REPLACE && replaceFromX_ == -1) {
						ok = chip.IsOwned() && chip.GetBuilding() != null;
					} else {
						ok = map.CheckBuild(buildNo_, xi, yi);
					}
					// Both grids get the same value here.
					buildPermissions_[yi][xi] = ok;
					buildAreaPermissions_[yi][xi] = ok;
				}
			}
		}

		// Placing the model: the road model lays roads (state 2), any other a building (state 1).
		public bool BuildMode(int modelId, bool fromMenu)
		{
			// buildNo_ is set before ChangeState because MakeBuildPermissions reads it.
			buildNo_ = modelId;
			buildFrame_ = 0;
			buildRoadStartX_ = -1;
			ChangeState(apdat_.chipModels_[modelId].type_ == data.ChipModel.TYPE_ROAD ? STATE_ROAD : STATE_BUILD);
			return true;
		}

		public bool DestructMode()
		{
			buildNo_ = -1;
			ChangeState(STATE_DESTRUCT);
			return true;
		}

		// Moving a building: first pick it, then where it goes.
		public bool ReplaceMode(Building building)
		{
			replaceFromX_ = -1;
			// A null building starts the pick step. A building gives its column, its row (kept in
			// buildRoadStartY_) and its model, whose build check then marks where it may go.
			if (building != null) {
				replaceFromX_ = building.mapchip_.xi_;
				buildRoadStartY_ = building.mapchip_.yi_;
				buildNo_ = building.model_.id_;
			}
			ChangeState(STATE_REPLACE);
			return true;
		}

		// SELECT in a build state: the action at the cursor, if the chip allows it.
		private bool BuildAtCursor()
		{
			MapChip chip = GetCursorChip();
			game.Map map = apdat_.map_;
			// A chip outside the map or one not allowed plays sound 3 and leaves the state as it
			// is.
			if (chip == null || !buildPermissions_[chip.yi_][chip.xi_]) {
				apdat_.PlaySe(3);
				return true;
			}
			switch (state_) {
			case STATE_BUILD:
				data.ChipModel model = apdat_.chipModels_[buildNo_];
				// When money is short, a dialog is pushed and the state stays STATE_BUILD.
				if (!apdat_.CheckMoney(model.price_)) return Push(SubForm.MakeDialog("資金が足りません"));
				apdat_.SubMoney(model.price_, 7);
				map.Build(buildNo_, chip.xi_, chip.yi_, false);
				// buildEffectWait_ counts down once per Key call.
				buildEffectWait_ = 10;
				ChangeState(STATE_NORMAL);
				break;
			case STATE_ROAD:
				// The first SELECT only fixes the start cell; the second SELECT lays the road.
				if (buildRoadStartX_ == -1) {
					buildRoadStartX_ = chip.xi_;
					buildRoadStartY_ = chip.yi_;
					return true;
				}
				java.util.Vector cells = GetBuildRoadList();
				int price = apdat_.chipModels_[buildNo_].price_;
				for (int i = 0; i < cells.Size(); i++) {
					int[] c = (int[])cells.ElementAt(i);
					// Cells that fail CheckLot are skipped at no cost. The loop stops when money
					// runs out, so a road may be laid only part of the way.
					if (!map.CheckLot(c[0], c[1])) continue;
					if (!apdat_.CheckMoney(price)) break;
					apdat_.SubMoney(price, 7);
					map.Build(buildNo_, c[0], c[1], true);
				}
				ChangeState(STATE_NORMAL);
				break;
			case STATE_DESTRUCT:
				map.Destruct(chip);
				ChangeState(STATE_NORMAL);
				break;
			case STATE_REPLACE:
				if (replaceFromX_ == -1) {
					ReplaceMode(chip.GetBuilding());
					return true;
				}
				// The source building is read before Destruct so that its data can be carried over
				// to the new one.
				MapChip from = map.mapchips_[buildRoadStartY_][replaceFromX_];
				Building moved = from.GetBuilding();
				map.Destruct(from);
				// buildNo_ is the moved building's model, set by ReplaceMode.
				map.Build(buildNo_, chip.xi_, chip.yi_, true);
				Building placed = chip.GetBuilding();
				// The new building takes over the old one's name, resident, counts, profits, log,
				// goods and production time.
				placed.name_ = moved.name_;
				placed.human_ = moved.human_;
				placed.visitorNum_ = moved.visitorNum_;
				placed.monthProfit_ = moved.monthProfit_;
				placed.lastMonthProfit_ = moved.lastMonthProfit_;
				placed.log_ = moved.log_;
				placed.saleItem_ = moved.saleItem_;
				placed.stock_ = moved.stock_;
				placed.productTime_ = moved.productTime_;
				// A resident whose house was the old building is pointed at the new one.
				if (placed.human_ != null && placed.human_.house_ == moved) placed.human_.house_ = placed;
				ChangeState(STATE_NORMAL);
				break;
			}
			// The early returns above (road start, replace pick, lacking money) skip this redraw
			// request.
			ResetOffscreen();
			return true;
		}

		//------------------------------------------------------------------
		//	スクリプト（フェード、フォーム切り替え）
		public void AddCommandFade(int fade)
		{
			// Commands are {0, fade} or {1, form}, and both kinds queue in order in script_.
			script_.AddElement(new int[] { 0, fade });
		}

		public void AddCommandChangeForm(int formId)
		{
			script_.AddElement(new int[] { 1, formId });
		}

		// The queued commands: a fade, then the change to another form (3 = the battle).
		private bool Script()
		{
			// This takes the oldest command without checking that one exists, so it runs only
			// while script_ holds a command.
			int[] command = (int[])script_.elementData[0];
			script_.RemoveElementAt(0);
			if (command[0] == 0) {
				// A fade command only records the fade and returns.
				fadeType_ = command[1];
				return true;
			}
			fadeType_ = FADE_NONE;
			// A change command clears the fade; form 3 goes to frmAction_, and any other id goes
			// to the title form.
			if (command[1] == 3) {
				return formMan_.ChangeCurrentForm(apdat_.frmAction_, false);
			}
			return formMan_.ChangeCurrentForm(apdat_.frmTitle_, false);
		}

		// The player's input on the village: the cursor, SELECT on a chip, the menu, the build states.
		private bool Key()
		{
			// Both countdowns advance once per call, before any input is read.
			if (cursorHideWait_ > 0) cursorHideWait_--;
			if (buildEffectWait_ > 0) buildEffectWait_--;
			if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Key.LEFT)) MoveCursor(-1, 0);
			if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Key.RIGHT)) MoveCursor(1, 0);
			if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Key.UP)) MoveCursor(0, -1);
			if (canvas_.CheckKeyRepeat(bririlin.unity.ui.Key.DOWN)) MoveCursor(0, 1);
			if (state_ == STATE_WORLD) return WorldKey();
			if (CheckWorldMode()) {
				// In the world result states, with worldOpenMode_ 3 and at least 17 frames in,
				// SELECT skips frame_ ahead to 19; other input is ignored.
				if (worldOpenMode_ == 3 && frame_ >= 17 && canvas_.CheckKeyPulse(bririlin.unity.ui.Key.SELECT)) frame_ = 19;
				return true;
			}
			switch (state_) {
			case STATE_NORMAL:
				// A capturable territory takes priority over the menu and over SELECT in the
				// normal state.
				data.TerritoryData capturable = FindCapturable();
				if (capturable != null) {
					captureTerritory_ = capturable;
					ChangeState(STATE_CAPTURE);
					return true;
				}
				if (apdat_.IsPushSoftLabel(SOFT_MENU)) {
					return Push(new SubForm(2, 10, 30));
				}
				if (canvas_.CheckKeyPulse(bririlin.unity.ui.Key.SELECT)) {
					return SelectChip(GetCursorChip());
				}
				break;
			case STATE_BUILD:
			case STATE_ROAD:
			case STATE_DESTRUCT:
			case STATE_REPLACE:
				if (apdat_.IsPushSoftLabel(2)) {
					ChangeState(STATE_NORMAL);
					return true;
				}
				if (canvas_.CheckKeyPulse(bririlin.unity.ui.Key.SELECT)) {
					return BuildAtCursor();
				}
				break;
			case STATE_CASKET:
				// The chest in casketMode_ 1 gets the same skip ahead to frame 19.
				if (casketMode_ == 1 && frame_ >= 17 && canvas_.CheckKeyPulse(bririlin.unity.ui.Key.SELECT)) frame_ = 19;
				break;
			}
			return true;
		}

		// A territory that a war must take, whose lord has been conquered: it may be captured now.
		private data.TerritoryData FindCapturable()
		{
			foreach (data.TerritoryData t in apdat_.territoryData_) {
				// A territory qualifies with flag 32 set, state_ 1, not yet captured, and its lord
				// at state_ 2; the first match in territoryData_ order is returned.
				if (t.Check(32) && t.state_ == 1 && !t.capture_ && apdat_.lordData_[t.lord_].state_ == 2) return t;
			}
			return null;
		}

		// SELECT on a chip: a building's info, or the info of a territory not yet the village's.
		private bool SelectChip(MapChip chip)
		{
			if (chip == null) return true;
			Building b = chip.GetBuilding();
			// For an owned chest chip, its parent chip becomes casket_, the chest's item stock
			// rises by one at once, and a popup reports it.
			if (b != null && chip.GetModelType() == data.ChipModel.TYPE_CASKET && chip.IsOwned()) {
				casket_ = chip.GetParent();
				casketMode_ = 0;
				ChangeState(STATE_CASKET);
				data.ItemData item = apdat_.itemData_[casket_.GetModel().execItem_];
				item.stock_++;
				apdat_.AddPopupMessage(0, LT("<0>を手に入れました", item.name_));
				return true;
			}
			// The order of priority is the chest, then building info, then a visible traveller on
			// the chip, then the territory info if its state_ is 1.
			if (b != null) {
				SubForm info = new SubForm(18);
				info.building_ = b;
				info.chipModel_ = b.model_;
				info.mapchip_ = chip.GetParent();
				return Push(info);
			}
			for (int i = 0; i < apdat_.humans_[1].elementCount; i++) {
				Human traveler = (Human)apdat_.humans_[1].elementData[i];
				if (traveler.chip_ == chip && traveler.Visible()) {
					SubForm info = new SubForm(SubForm.TYPE_TRAVELER);
					info.human_ = traveler;
					return Push(info);
				}
			}
			if (chip.GetTerritoryData().state_ == 1) {
				SubForm info = new SubForm(20);
				info.territoryData_ = chip.GetTerritoryData();
				return Push(info);
			}
			return true;
		}

		//------------------------------------------------------------------
		//	時間
		// The clock: seconds of the day (ints[8]), the week (ints[7]), the month (ints[6]) and the year (ints[5]).
		// At each new month the upkeep is paid and the month's profits are counted.
		private void ProgressTime(int seconds, int frameCount)
		{
			int[] d = apdat_.save_.ints;
			// Research and the march advance on every call, even when no week passes.
			d[8] += seconds;
			apdat_.ProgressResearch(1);
			ProgressMarch();
			// Each 86400 seconds make one week step, and one call advances at most one step, with
			// the rest staying in ints[8]. For example, 86300 plus 200 becomes 100 and ints[7]
			// rises.
			if (d[8] < 86400) return;
			d[8] -= 86400;
			System.Array.Clear(apdat_.checkScriptIndex_);	// a new week: each condition is looked at again
			// Four weeks make a month and twelve months a year; each rollover calls NewMonth or
			// NewYear once.
			if (++d[7] < 4) return;
			d[7] = 0;
			apdat_.NewMonth();
			if (++d[6] < 12) return;
			d[6] = 0;
			d[5]++;
			apdat_.NewYear();
		}

		// The army marching on a lord: when it arrives, the war begins.
		private void ProgressMarch()
		{
			if (!apdat_.warMarching_) return;
			data.LordData lord = apdat_.lordData_[apdat_.warLord_];
			// The march length is computed once, from the route length times MARCH_STEP, with -1
			// marking it as not yet known.
			if (apdat_.warMarchTimeMax_ == -1) apdat_.warMarchTimeMax_ = apdat_.worldMapMarchRoute_[lord.id_].Length * main.AppData.MARCH_STEP;
			// Each call counts one tick. On arrival the march ends, the lord is handed to the
			// action form, and a fade and a change to form 3 are queued for Script.
			if (++apdat_.warMarchTime_ < apdat_.warMarchTimeMax_) return;
			apdat_.warMarching_ = false;
			apdat_.frmAction_.lord_ = lord;
			AddCommandFade(1);
			AddCommandChangeForm(3);
		}

		// Travellers come in from the entrance while the village has somewhere to visit.
		private void AppearTraveler()
		{
			// A traveller is tried every 60 frames (frame 0 included) while fewer than 4
			// travellers are out.
			if (frame_ % 60 != 0 || apdat_.humans_[1].elementCount >= 4) return;
			// No traveller comes when nothing can be chosen to visit from the entrance.
			if (apdat_.map_.ChooseVisit(apdat_.map_.GetEntrance()) == null) return;
			java.util.Vector travelers = new java.util.Vector();
			for (int i = 0; i < apdat_.characters_.Length; i++) {
				// Only characters of type_ 2 can arrive, and one of them is picked at random.
				if (apdat_.characters_[i].type_ == 2) travelers.AddElement(new java.lang.JInteger(i));
			}
			if (travelers.Size() == 0) return;
			int chara = ((java.lang.JInteger)travelers.ElementAt(main.AppData.Random(travelers.Size()))).IntValue();
			Human human = new Human(chara, Human.KIND_TRAVELER);
			human.PlaceAt(apdat_.map_.GetEntrance());
			// The traveller goes into both allHumans_ and list 1, which SelectChip and the cap
			// above read.
			apdat_.allHumans_.AddElement(human);
			apdat_.humans_[1].AddElement(human);
		}

		public void OpenTerritory(int territoryId)
		{
			territory_ = apdat_.territoryData_[territoryId];
			// state_ 2 marks the territory opened, so SelectChip no longer offers its info; the
			// map then recomputes its territory data.
			territory_.state_ = 2;
			apdat_.map_.UpdateFindTerritory();
			ChangeState(STATE_TERRITORY);
		}

		// A new villager walks in from the entrance to its house (STATE_JOIN until it is home).
		public void AppearNewVillager(data.Character chara)
		{
			apdat_.JoinVillage(chara, true);
			ChangeState(STATE_JOIN);
		}

		public void StartCatch(Human human)
		{
			// Exactly one target is set and the other is cleared.
			catchHuman_ = human;
			catchMapChip_ = null;
			StartCatch();
		}

		public void StartCatch(MapChip chip)
		{
			catchHuman_ = null;
			catchMapChip_ = chip;
			StartCatch();
		}

		private void StartCatch()
		{
			catchStartCursorX_ = apdat_.save_.ints[9];
			catchStartCursorY_ = apdat_.save_.ints[10];
			catchFrame_ = 0;
			ChangeState(STATE_CATCH);
		}

		// The people in the z-lists.
		private void MakeZObjects(int[] rect)
		{
			for (int i = 0; i < apdat_.allHumans_.elementCount; i++) {
				Human human = (Human)apdat_.allHumans_.elementData[i];
				// Each human refreshes its paint entries, and each entry becomes one z-list 0
				// object whose id is 2000 plus the human's index in allHumans_.
				human.UpdatePaintInfo(0, 0);
				for (int p = 0; p < human.paintNum_; p++) {
					int[] a = human.paintInfo_[p];
					apdat_.InsertGameObject(0, a[0], 2000 + i, a[2], a[3], a[4], a[5], a[6], 0, a[8]);
				}
			}
		}

		public void InsertGameObject(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y, int flag, int alpha)
		{
			// Layer -1 is passed for objects that have no layer.
			InsertGameObjectLayer(zlistBits, type, id, depth, seb, frame, x, y, flag, -1, alpha);
		}

		// The goods piled at a building: one sprite a unit, up to a few.
		private void InsertStockObject(MapChip mc, int x, int y, int count, int[] frontClips, int alpha)
		{
			// At most 4 sprites are drawn whatever the count, each 4 pixels right and 3 up from
			// the last. A count of 6 draws at (x+10, y+20), (x+14, y+17), (x+18, y+14) and (x+22,
			// y+11), with depths GetDepth(2) to GetDepth(5).
			for (int i = 0; i < System.Math.Min(count, 4); i++) {
				InsertGameObject(1, 3, -1, mc.GetDepth(2 + i), 30, 0, x + 10 + i * 4, y + 20 - i * 3, 0, alpha);
			}
		}

		private void DrawLayout(MapChip chip, ResourceManager res, int zlistBits, int x, int y, int seb, int frame, int flag, int layer, int alpha)
		{
			// This inserts object type 2 with the id xi + yi * 100, so the chip (5, 3) gets 305.
			InsertGameObjectLayer(zlistBits, 2, chip.xi_ + chip.yi_ * 100, chip.GetDepth(), seb, frame, x, y, flag, layer, alpha);
		}
	}

	// The speed of a fling of the camera.
	public class TouchSpeed
	{
		/// <summary>
		/// Speeds along x and z, read through the getters.
		/// </summary>
		public float x_;
		public float z_;

		public float GetX()
		{
			return x_;
		}

		public float GetZ()
		{
			return z_;
		}
	}
}
