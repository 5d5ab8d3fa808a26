/*
 * Runs the title screen and its save-slot picker. Init loads title resources, applies the stored
 * sound levels, resets character and motion data, prepares the new-game naming dialog, and builds
 * a small parade of fighters. Update is called each frame: it animates the parade and scrolls the
 * camera with it, then handles input for whichever of the two states is active (menu or save slot)
 * and may hand control to the game form. Draw reads the same fields (state_, selMenu_,
 * selectSave_, selectSaveType_, camX_) to paint parallax scenery, the fighters, the menu and the
 * slot window, and GetTouchValue/SetTouchValue let touch input change the same selections. Init
 * must run before Update and Draw because it creates newGameDialog_, objects_ and viewFighters2_,
 * and Finish releases the title resource and the fighters.
 */
using bririlin.unity.ui;

namespace form
{
	public class TitleForm : MyFormBase
	{
		/// <summary>
		/// Menu labels used when ADMOB_ENABLE is off; the second entry depends on TRIAL_VERSION,
		/// and in the trial build selecting it opens a store page instead of RankForm.
		/// </summary>
		private string[] title = new string[2]
		{
			"スタート",
			(!cfg.MyConfig.TRIAL_VERSION) ? "ハイスコア" : "正式版へ"
		};

		/// <summary>
		/// Menu labels used when ADMOB_ENABLE is on; the third entry is handled in Update by the
		/// selMenu_ == 2 branch.
		/// </summary>
		private string[] title_ad = new string[3]
		{
			"スタート",
			(!cfg.MyConfig.TRIAL_VERSION) ? "ハイスコア" : "正式版へ",
			"去广告"
		};

		private const int STATE_MENU = 0;

		private const int STATE_SAVESLOT = 1;

		private const int MENU_START = 0;

		private const int MENU_RANKING = 1;

		private const int MENU_END = 2;

		private const int MENU_END_AD = 3;

		/// <summary>
		/// Either STATE_MENU or STATE_SAVESLOT; change it only through ChangeState so the soft
		/// labels stay in step.
		/// </summary>
		private int state_;

		/// <summary>
		/// Wraps within 0..1, or within 0..2 when ADMOB_ENABLE is on; touch can also set it through
		/// SetTouchValue.
		/// </summary>
		private int selMenu_;

		/// <summary>
		/// Counts consecutive frames the POUND key is held and drops back to 0 on the first frame
		/// it is up, so Update can tell a short tap from a long hold.
		/// </summary>
		private int POUND_PRESS_CNT;

		/// <summary>
		/// Set once the POUND key has been held for more than 40 frames, and never cleared while
		/// the form lives; Draw then shows a red star in the corner.
		/// </summary>
		private bool STAR;

		/// <summary>
		/// Row in the slot window: 0 is suspend data and 1 is save data, and it picks which
		/// sysSave_ entries and records are used.
		/// </summary>
		private int selectSaveType_;

		/// <summary>
		/// Slot number, 0 or 1, shown to the player as 1/2 or 2/2.
		/// </summary>
		private int selectSave_;

		private int currentSave_;

		private java.util.Vector objects_;

		internal int x_ = 60;

		internal int y_ = 60;

		internal int frame_;

		private int logoFrame_;

		/// <summary>
		/// Camera x in world units; it only grows, trailing the leading fighter by 120 units.
		/// </summary>
		private int camX_;

		/// <summary>
		/// Dialog that asks for the two names and the starting character; Update watches its
		/// result_ for 1 to start a new game.
		/// </summary>
		private SubForm newGameDialog_;

		/// <summary>
		/// Version text, built on the first debug draw and reused afterwards.
		/// </summary>
		private string ver_;

		/// <summary>
		/// One row per state, with indices into AppData.softLabels_: the menu shows labels 5 and 1,
		/// the slot screen 0 and 2, matching the IsPushSoftLabel checks in Update.
		/// </summary>
		private static readonly int[][] softLabels_ = new int[2][]
		{
			new int[2]
			{
				5,
				1
			},
			new int[2]
			{
				0,
				2
			}
		};

		internal static readonly int OBJP_TYPE = 0;

		internal static readonly int OBJP_X = 1;

		internal static readonly int OBJP_Y = 2;

		internal static readonly int OBJP_SEB = 3;

		internal static readonly int OBJP_FRAME = 4;

		internal static readonly int OBJP_INDEX = 5;

		internal static readonly int OBJP_WAIT = 6;

		internal static readonly int OBJP_COUNT = 7;

		internal static readonly int OBJP_END = 8;

		internal static readonly int OBJTYPE_TITLE = 0;

		internal long[] time_;

		public TitleForm()
			: base(1)
		{
		}

		public override string ToString()
		{
			return "TitleForm:" + state_;
		}

		public override bool Init()
		{
			base.Init();
			canvas_.SetBackground(bririlin.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
			// Loads record 2 of store 1 into a fresh resource manager kept in apdat_.resTitle_,
			// which Draw uses for the logo and menu plates and Finish disposes.
			apdat_.resTitle_ = new bririlin.unity.ui.ResourceManager(null, null, null, null, null, null, null).SetRecordNameBits(0);
			apdat_.resTitle_.Load(bririlin.unity.io.RecordStore.ReadRecord(1, 2), 3);
			ChangeState(STATE_MENU);
			selMenu_ = 0;
			// sysSave_.ints[10] holds the slot to preselect.
			selectSave_ = apdat_.sysSave_.ints[10];
			logoFrame_ = 0;
			currentSave_ = apdat_.sysSave_.ints[10];
			selectSaveType_ = 1;
			camX_ = 0;
			frame_ = 0;
			bririlin.unity.ui.SoundPlayer instance = bririlin.unity.ui.SoundPlayer.GetInstance();
			// Volume is the stored level times 51, so a level of 5 gives 255, and a level of 0
			// also mutes that channel.
			instance.SetVolume(0, apdat_.sysSave_.ints[3] * 51);
			instance.SetMute(0, apdat_.sysSave_.ints[3] == 0);
			instance.SetVolume(1, apdat_.sysSave_.ints[4] * 51);
			instance.SetMute(1, apdat_.sysSave_.ints[4] == 0);
			apdat_.PlayBgm(0);
			POUND_PRESS_CNT = 0;
			STAR = false;
			// Characters are reloaded from their source data and then reset for a new game, so
			// values changed in an earlier session don't carry over to the title screen.
			for (int i = 0; i < apdat_.characterSource_.Length; i++)
			{
				if (apdat_.characterSource_[i] != null)
				{
					apdat_.characters_[i].Load(apdat_.characterSource_[i]);
				}
			}
			for (int j = 0; j < apdat_.characters_.Length; j++)
			{
				apdat_.characters_[j].NewGame();
			}
			for (int k = 0; k < apdat_.motionSetData_.Length; k++)
			{
				if (apdat_.motionSetData_[k] != null)
				{
					apdat_.motionSetData_[k].NewGame();
				}
			}
			// The first character with flag 64 supplies the default player name and the
			// preselected entry in the character list.
			data.Character character = null;
			for (int l = 0; l < apdat_.characters_.Length; l++)
			{
				if (apdat_.characters_[l].Check(64))
				{
					character = apdat_.characters_[l];
					break;
				}
			}
			newGameDialog_ = new SubForm(35);
			newGameDialog_.textAry_ = new string[3]
			{
				form.MyFormBase.LT("雪隠れの里") + "\b",
				form.MyFormBase.LT("服部") + "\b",
				character.name_
			};
			// Only characters that are in takeCharas_ and are not of type 3 can be chosen as the
			// starting character.
			java.util.Vector charaIds = new java.util.Vector();
			for (int m = 0; m < apdat_.takeCharas_.Length; m++)
			{
				if (apdat_.takeCharas_[m] && apdat_.characters_[m].type_ != 3)
				{
					charaIds.AddElement(new java.lang.JInteger(m));
				}
			}
			newGameDialog_.list1_ = apdat_.IntegerVectorToIntAry(charaIds);
			if (charaIds.Size() > 0)
			{
				newGameDialog_.value1_ = main.AppData.Search(newGameDialog_.list1_, character.id_);
			}
			objects_ = new java.util.Vector();
			// Parade candidates are characters of type 0 with flag 2 or a seen mark in
			// sysSave_.bins[0], plus characters of type 3 with ratioValue_ <= 0 and that mark.
			java.util.Vector seenIds = new java.util.Vector();
			for (int n = 0; n < apdat_.characters_.Length; n++)
			{
				data.Character chara = apdat_.characters_[n];
				bool seen = false;
				if (chara.type_ == 0)
				{
					if (chara.Check(2) || apdat_.sysSave_.bins[0][n] == 1)
					{
						seen = true;
					}
				}
				else if (chara.type_ == 3 && chara.ratioValue_ <= 0 && apdat_.sysSave_.bins[0][n] == 1)
				{
					seen = true;
				}
				if (seen)
				{
					seenIds.AddElement(new java.lang.JInteger(n));
				}
			}
			int[] candidates = apdat_.IntegerVectorToIntAry(seenIds);
			// Swaps each position with a random one to shuffle the candidates, so the parade
			// differs between visits.
			for (int i = 0; i < candidates.Length; i++)
			{
				int j = main.AppData.Random(candidates.Length);
				main.AppData.ArrayChange(candidates, i, j);
			}
			// Takes the leading entries of the shuffled list, with the count given by ClampMax(3,
			// candidates.Length).
			int[] parade = new int[main.AppData.ClampMax(3, candidates.Length)];
			java.lang.JSystem.Arraycopy(candidates, 0, parade, 0, parade.Length);
			// Bubble sort by character type_ ascending, so lower types walk first in the parade.
			for (int i = 0; i < parade.Length - 1; i++)
			{
				for (int j = parade.Length - 1; j > i; j--)
				{
					if (apdat_.characters_[parade[j - 1]].type_ > apdat_.characters_[parade[j]].type_)
					{
						main.AppData.ArrayChange(parade, j - 1, j);
					}
				}
			}
			apdat_.viewFighters2_ = new bririlin.unity.util.FastVector();
			// Fighter 0 starts at x 60, z -8, fighter 1 at x 80, z -4 and fighter 2 at x 30, z 0;
			// the waits of 10, 13 and 16 frames make them appear one after another.
			for (int i = 0; i < parade.Length; i++)
			{
				battle.Fighter fighter = new battle.Fighter(0, parade[i]);
				apdat_.viewFighters2_.AddElement(fighter);
				fighter.x_ = 80f;
				fighter.z_ = -4f;
				if (i == 0)
				{
					fighter.z_ -= 4f;
					fighter.x_ -= 20f;
				}
				else if (i == 2)
				{
					fighter.z_ += 4f;
					fighter.x_ -= 50f;
				}
				fighter.ChangeState(2);
				fighter.AddCommandWait(10 + i * 3);
				fighter.AddCommandState(0);
				fighter.AddCommandAppear();
			}
			bririlin.unity.ui.IApplication currentApp = bririlin.unity.ui.IApplication.GetCurrentApp();
			// Linear filtering is turned on when either screen side is 480 pixels or less.
			canvas_.SetLinearFilterEnable(currentApp.GetWidth() <= 480 || currentApp.GetHeight() <= 480);
			// In the trial build with ADMOB_ENABLE on, a landscape screen moves the reported
			// orientation one step on, mod 4, so 3 becomes 0, and the result is stored in
			// sysSave_.ints[12].
			if (cfg.MyConfig.TRIAL_VERSION && GameDefines.ADMOB_ENABLE)
			{
				int orientation = app_.GetOrientation();
				if (app_.GetWidth() > app_.GetHeight())
				{
					orientation = (orientation + 1) % 4;
				}
				apdat_.sysSave_.ints[12] = orientation;
			}
			return true;
		}

		/// <summary>
		/// Runs one frame. A confirmed new-game dialog is handled first and can leave the form;
		/// otherwise the parade and camera advance, and then input is handled for the current
		/// state. Returns false on frames where a dialog was just handled or a banned word was
		/// found.
		/// </summary>
		public override bool Update()
		{
			base.Update();

			OfflinePay.PayForRemoveAD();
				
			// result_ is set back to -1 right away so the same confirmation isn't handled again on
			// the next frame.
			if (newGameDialog_.result_ == 1)
			{
				newGameDialog_.result_ = -1;
				data.StreamingData instance = data.StreamingData.GetInstance();
				// Each of the three entered texts is checked for banned words; the first hit shows
				// a message and stops the start, and the dialog keeps its text for another try.
				if (instance.CheckIfHaveBanWord(newGameDialog_.textAry_[0]))
				{
					Push(SubForm.MakeDialog("不可使用禁用词，请重试"));
					return false;
				}
				if (instance.CheckIfHaveBanWord(newGameDialog_.textAry_[1]))
				{
					Push(SubForm.MakeDialog("不可使用禁用词，请重试"));
					return false;
				}
				if (instance.CheckIfHaveBanWord(newGameDialog_.textAry_[2]))
				{
					Push(SubForm.MakeDialog("不可使用禁用词，请重试"));
					return false;
				}
				try
				{
					// Character data is reloaded again before NewGame so the new save starts from
					// the source values.
					for (int i = 0; i < apdat_.characterSource_.Length; i++)
					{
						if (apdat_.characterSource_[i] != null)
						{
							apdat_.characters_[i].Load(apdat_.characterSource_[i]);
						}
					}
					// -1 is passed when no character could be chosen, since list1_ is empty then.
					int characterId = -1;
					if (newGameDialog_.list1_.Length > 0)
					{
						characterId = newGameDialog_.list1_[newGameDialog_.value1_];
					}
					apdat_.NewGame(selectSave_, newGameDialog_.textAry_[0], newGameDialog_.textAry_[1], characterId, newGameDialog_.textAry_[2]);
				}
				catch (System.Exception ex)
				{
					apdat_.save_ = null;
					if (cfg.MyConfig.PRINT)
					{
						bririlin.unity.util.Log.Info(ex);
					}
					apdat_.save_ = null;
					return Push(SubForm.MakeDialog("ゲーム開始に失敗しました"));
				}
				apdat_.frmGame_ = new GameForm();
				return formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
			}
			// Keeps frame_ non-negative; the slot arrows use frame_ % 20 / 5 to wobble by 0 to 3
			// pixels.
			frame_ = (frame_ + 1) % int.MaxValue;
			logoFrame_ = main.AppData.ClampMax(logoFrame_ + 1, int.MaxValue - 1);
			// The count from before this frame is kept so a release can be detected: a count
			// between 1 and 19 here with 0 now means a short tap.
			int lastPoundPressCnt = POUND_PRESS_CNT;
			if (canvas_.CheckKeyState(Key.POUND))
			{
				POUND_PRESS_CNT++;
				if (POUND_PRESS_CNT > 40)
				{
					STAR = true;
				}
			}
			else
			{
				POUND_PRESS_CNT = 0;
			}
			// At frame 40 every fighter gets a top speed of 12 and a move order toward a very
			// large x at its own z, so the parade walks off to the right.
			if (frame_ == 40)
			{
				for (int j = 0; j < apdat_.viewFighters2_.elementCount; j++)
				{
					battle.Fighter fighter = (battle.Fighter)apdat_.viewFighters2_.elementData[j];
					fighter.maxSpeed_ = 12f;
					fighter.speed_ = 2f;
					fighter.flag_ |= 8;
					fighter.AddCommandMove(1073741823, (int)fighter.z_);
				}
			}
			// headX ends as the largest fighter x; with headX 250 and camX_ 100 the camera moves
			// to 130.
			int headX = int.MinValue;
			for (int k = 0; k < apdat_.viewFighters2_.elementCount; k++)
			{
				battle.Fighter fighter2 = (battle.Fighter)apdat_.viewFighters2_.elementData[k];
				fighter2.Update();
				fighter2.Move();
				if (headX < fighter2.x_)
				{
					headX = (int)fighter2.x_;
				}
			}
			if (camX_ + 120 < headX)
			{
				camX_ = headX - 120;
			}
			if (state_ == STATE_MENU)
			{
				// Debug-only reset on a short POUND tap: clears bit 1 of ints[1] and ints[2],
				// removes every record in store 1, saves the system data, and goes back to the
				// boot form.
				if (cfg.MyConfig.DEBUG_CMD_DEV && POUND_PRESS_CNT == 0 && 0 < lastPoundPressCnt && lastPoundPressCnt < 20 && !cfg.MyConfig.PTW)
				{
					apdat_.sysSave_.ints[1] = bririlin.unity.util.BitUtil.Off(apdat_.sysSave_.ints[1], 1);
					apdat_.sysSave_.ints[2] = 0;
					bririlin.unity.io.RecordStore recordStore = null;
					try
					{
						recordStore = bririlin.unity.io.RecordStore.OpenRecordStore(1);
						recordStore.RemoveAllRecord();
						apdat_.SaveSystem();
					}
					catch (System.Exception ex)
					{
						if (cfg.MyConfig.PRINT)
						{
							bririlin.unity.util.Log.Info(ex);
						}
					}
					finally
					{
						if (recordStore != null)
						{
							try
							{
								recordStore.CloseRecordStore();
							}
							catch (System.Exception)
							{
							}
						}
						recordStore = null;
					}
					return formMan_.ChangeCurrentForm(apdat_.frmBoot_, false);
				}
				// Advances the cursor animation that Draw uses in the slot window.
				apdat_.resCom_.seb[10].Frame();

				if (GameDefines.ADMOB_ENABLE)
				{
					// Adding the item count before the modulo keeps the value non-negative, so UP
					// from 0 wraps to the last item, 2 with three items.
					if (canvas_.CheckKeyRepeat(Key.UP))
					{
						selMenu_ = (selMenu_ - 1 + MENU_END_AD) % MENU_END_AD;
					}
					if (canvas_.CheckKeyRepeat(Key.DOWN))
					{
						selMenu_ = (selMenu_ + 1 + MENU_END_AD) % MENU_END_AD;
					}
				}
				else
				{
					if (canvas_.CheckKeyRepeat(Key.UP))
					{
						selMenu_ = (selMenu_ - 1 + MENU_END) % MENU_END;
					}
					if (canvas_.CheckKeyRepeat(Key.DOWN))
					{
						selMenu_ = (selMenu_ + 1 + MENU_END) % MENU_END;
					}
				}
				// value1_ tells which dialog this was: 0 is the exit question, where a result_ of
				// 0 closes every form, and 1 opens the site. dialog_ is cleared in every case.
				if (dialog_ != null)
				{
					if (dialog_.value1_ == 0 && dialog_.result_ == 0)
					{
						dialog_ = null;
						return formMan_.RemoveAllForms();
					}
					if (dialog_.value1_ == 1 && dialog_.result_ == 0)
					{
						dialog_ = null;
						bririlin.unity.ui.Canvas.OpenBrowser(GameDefines.URL_SITE);
					}
					dialog_ = null;
				}
				// The exit label either hands off to the SDK quit call when B_NeedCallSDKQuit is
				// set, or asks first with a yes/no dialog.
				if (apdat_.IsPushSoftLabel(1))
				{
					if (GameDefines.B_NeedCallSDKQuit)
					{
						TalkingDataGA.DoSDKCallQuit();
						return true;
					}

					dialog_ = SubForm.MakeDialog("ゲームを終了します", "はい\tいいえ", 1);
					dialog_.value1_ = 0;
					return formMan_.Push(dialog_);
				}
				if (apdat_.IsPushSoftLabel(5))
				{
					bririlin.unity.ui.Canvas.OpenBrowser(GameDefines.URL_SITE);
					return true;
				}
				if (canvas_.CheckKeyPulse(Key.SELECT))
				{
					// Pressing SELECT also moves logoFrame_ on to at least 32.
					if (logoFrame_ < 32)
					{
						logoFrame_ = 32;
					}

					if (selMenu_ == MENU_START)
					{
						ChangeState(STATE_SAVESLOT);
					}
					else if (selMenu_ == MENU_RANKING) {
					
						if (cfg.MyConfig.TRIAL_VERSION) {

							string packageName = bririlin.unity.ui.IApplication.GetCurrentApp().GetPackageName();
							// Drops the last character of the package name before building the
							// store address.
							packageName = java.lang.StringEx.SubstringJ(packageName, 0, java.lang.StringEx.Length(packageName) - 1);
							bririlin.unity.ui.Canvas.OpenBrowser("market://details?id=" + packageName);

						} else {
							return Push (new RankForm());
						}
					} else if (selMenu_ == 2) {
					
						Debug.LogWarning("点击了TitleForm界面的去广告按钮============");
						OfflinePay.ClickButton("offline_ad_off_case0");
					}
				}
			}
			else if (state_ == STATE_SAVESLOT)
			{
				apdat_.resCom_.seb[10].Frame();
				if (canvas_.CheckKeyRepeat(Key.LEFT))
				{
					// Both slot axes wrap over two values, so LEFT and RIGHT toggle the slot and
					// UP and DOWN toggle the row.
					selectSave_ = (selectSave_ - 1 + 2) % 2;
				}
				if (canvas_.CheckKeyRepeat(Key.RIGHT))
				{
					selectSave_ = (selectSave_ + 1 + 2) % 2;
				}
				if (canvas_.CheckKeyRepeat(Key.UP))
				{
					selectSaveType_ = (selectSaveType_ - 1 + 2) % 2;
				}
				if (canvas_.CheckKeyRepeat(Key.DOWN))
				{
					selectSaveType_ = (selectSaveType_ + 1 + 2) % 2;
				}
				// The option dialog reports 0 to continue, 1 to start a new game in this slot, or
				// 2 to delete the chosen data.
				if (dialog_ != null)
				{
					if (dialog_.result_ == 0)
					{
						ContinueGame();
					}
					else if (dialog_.result_ == 1)
					{
						NewGame();
					}
					else if (dialog_.result_ == 2)
					{
						// ints[8 + slot] holds suspend data and ints[6 + slot] save data, with -1
						// meaning empty; deleting marks the entry empty, saves the system data,
						// and then writes an empty record 3 + slot or 1 + slot.
						apdat_.sysSave_.ints[((selectSaveType_ != 0) ? 6 : 8) + selectSave_] = -1;
						try
						{
							apdat_.SaveSystem();
						}
						catch (System.Exception)
						{
						}
						// The record number follows the same choice, so save data in slot 0 is
						// record 1 and suspend data in slot 1 is record 4.
						bririlin.unity.io.RecordStore.WriteRecord(0, ((selectSaveType_ != 0) ? 1 : 3) + selectSave_, new byte[0]);
					}
					dialog_ = null;
					return false;
				}
				if (canvas_.CheckKeyPulse(Key.SELECT))
				{
					// Filled suspend data continues straight away, filled save data opens an
					// option dialog placed at y 105 + 47 × row, and an empty entry opens the
					// new-game dialog.
					if (apdat_.sysSave_.ints[((selectSaveType_ != 0) ? 6 : 8) + selectSave_] != -1)
					{
						if (selectSaveType_ == 0)
						{
							ContinueGame();
							return true;
						}
						dialog_ = new SubForm(16, 136, 105 + selectSaveType_ * 47);
						dialog_.value1_ = selectSave_;
						return Push(dialog_);
					}
					NewGame();
					return false;
				}
				if (apdat_.IsPushSoftLabel(2))
				{
					ChangeState(STATE_MENU);
				}
			}
			return true;
		}

		/// <summary>
		/// Loads the chosen data into apdat_ and switches to a new GameForm; the soft labels are
		/// cleared first. A failed load clears apdat_.save_ and shows an error, and an empty entry
		/// gets a message instead.
		/// </summary>
		private void ContinueGame()
		{
			if (apdat_.sysSave_.ints[((selectSaveType_ != 0) ? 6 : 8) + selectSave_] != -1)
			{
				try
				{
					canvas_.SetSoftLabel(string.Empty, string.Empty, null, null);
					canvas_.UpdateSoftLabel();
					apdat_.LoadGame(selectSave_, selectSaveType_ == 0);
					apdat_.frmGame_ = new GameForm();
					formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
				}
				catch (System.Exception ex)
				{
					apdat_.save_ = null;
					if (cfg.MyConfig.PRINT)
					{
						bririlin.unity.util.Log.Info(ex);
					}
					formMan_.Push(SubForm.MakeDialog("ロードに失敗しました"));
				}
			}
			else
			{
				formMan_.Push(SubForm.MakeDialog("セーブデータがありません"));
			}
		}

		/// <summary>
		/// Passes the slot to the naming dialog through arg1_; the game itself is started later in
		/// Update, once the dialog reports result_ 1.
		/// </summary>
		private void NewGame()
		{
			newGameDialog_.arg1_ = selectSave_;
			Push(newGameDialog_);
		}

		/// <summary>
		/// Draws the scenery, the z-sorted fighters, the logo, then either the connection overlay
		/// or the menu, and the save-slot window when it applies.
		/// </summary>
		public override void Draw(bririlin.unity.ui.Graphics g)
		{
			base.Draw(g);
			for (int i = 0; i < objects_.Size() - 1; i++)
			{
				for (int j = objects_.Size() - 1; j > i; j--)
				{
					int[] obj1 = (int[])objects_.ElementAt(j - 1);
					int[] obj2 = (int[])objects_.ElementAt(j);
					if (obj1[OBJP_Y] > obj2[OBJP_Y])
					{
						objects_.SetElementAt(obj1, j);
						objects_.SetElementAt(obj2, j - 1);
					}
				}
			}
			g.SetColor(79, 194, 249);
			g.FillRect(0f, 0f, view_.GetGameWidth(), view_.GetGameHeight());
			int gameWidth = view_.GetGameWidth();
			int gameHeight = view_.GetGameHeight();
			// The layout is built for a height of 240, and offsetY pushes ground items down on
			// taller screens.
			int offsetY = gameHeight - 240;
			// Parallax layers scroll at camX_ divided by 20, 12, 8 and 1; at camX_ 600 the far
			// layer moves 30 units. C# % keeps the start at zero or below, so tiles placed from
			// there cover the whole width.
			int layerX = (-camX_ / 20) % gameWidth;
			for (int x = layerX; x < gameWidth; x += 240)
			{
				apdat_.resStgObj_.DrawSeb(g, x, 144 + offsetY, 0, 0);
			}
			layerX = (-camX_ / 12) % gameWidth;
			for (int x = layerX; x < gameWidth; x += 240)
			{
				apdat_.resStgObj_.DrawSeb(g, x, 140 + offsetY, 0, 4);
			}
			layerX = (-camX_ / 8) % 30;
			for (int x = layerX; x < gameWidth; x += 30)
			{
				apdat_.resStgObj_.DrawSeb(g, x, 186 + offsetY, 0, 5);
			}
			layerX = (-camX_ / 1) % gameWidth;
			for (int x = layerX; x < gameWidth; x += 240)
			{
				apdat_.resStgObj_.DrawSeb(g, x, 246 + offsetY, 0, 59);
			}
			layerX = (-camX_ / 1) % (gameWidth + 60);
			for (int x = layerX; x < gameWidth + 60; x += 100)
			{
				apdat_.resStgObj_.DrawSeb(g, x, 185 + offsetY, 0, 105);
			}
			// Paint entries from every fighter go into z-sort list 0 and are drawn in sorted
			// order; a paint entry whose second field is -1 is given 3000 plus the fighter index.
			apdat_.ClearZSortObjects(0);
			for (int i = 0; i < apdat_.viewFighters2_.elementCount; i++)
			{
				battle.Fighter fighter = (battle.Fighter)apdat_.viewFighters2_.elementData[i];
				fighter.UpdatePaintInfo(-camX_, 200 + offsetY);
				for (int j = 0; j < fighter.paintNum_; j++)
				{
					int[] paint = fighter.paintInfo_[j];
					if (paint[1] == -1)
					{
						paint[1] = 3000 + i;
					}
					apdat_.InsertGameObject(0, paint[0], paint[1], paint[2], paint[3], paint[4], paint[5], paint[6], 0, paint[8]);
				}
			}
			apdat_.Zsort(0);
			apdat_.DrawZSortObjects(g, 0);
			// The logo sits at half of offsetY, so it stays between the top of the screen and the
			// ground.
			apdat_.resTitle_.DrawSeb(g, 0f, 5 + offsetY / 2, 1);


			int groundX = (-camX_ / 1) % gameWidth;
			for (int x = groundX; x < gameWidth; x += 40)
			{
				apdat_.resStgObj_.DrawSeb(g, x, 230 + offsetY, 0, 50);
			}
			groundX = (-camX_ / 1) % gameWidth;
			for (int x = groundX; x < gameWidth; x += 40)
			{
				apdat_.resStgObj_.DrawSeb(g, x, 240 + offsetY, 0, 51);
			}
			// While PAYSTATE is above 0 the connection overlay replaces the menu and everything
			// after it.
			if (GameDefines.PAYSTATE > 0) {
			
				system.form.ConnectForm.DrawConnect(g);
				return;
			}
			if (GameDefines.cancleConnecting) {
			
				GameDefines.cancleConnecting = false;
			}
			if (state_ == STATE_MENU)
			{
				string[] items;
				if (GameDefines.ADMOB_ENABLE)
				{
					items = title_ad;
				}
				else
				{
					items = title;
				}
				for (int i = 0; i < items.Length; i++)
				{
					int x;
					int y;

					// With three items the list starts 28 units higher, so the last item ends at y
					// 221 either way (165 + 56 or 193 + 28).
					if (GameDefines.ADMOB_ENABLE)
					{
						x = 190;
						y = 165 + offsetY + i * 28;
					}
					else
					{
						x = 190;
						y = 193 + offsetY + i * 28;
					}

					apdat_.resTitle_.DrawSeb(g, x, y, 0, (i != selMenu_) ? 0 : 1);
					if (i == selMenu_)
					{
						g.SetColor(apdat_.COLOR_SELECT_TEXT);
						g.DrawString(LF(",-1"), items[i], x, y + 1, 34);
					}
					else
					{
						g.SetColor(0, 0, 0);
						g.DrawString(LF(",-1"), items[i], x, y + 1, 34);
					}
					// Touch index i on type 0 is what lets a tap select menu item i.
					surface.GameView.AddTouch(g, 0, x - 40, y - 13, 80, 26, i);
				}
				if (cfg.MyConfig.DEBUG && cfg.MyConfig.SHOW_DEBUG) {
					if (!cfg.MyConfig.PTW)
					{
						if (!formMan_.IsPause())
						{
							if (ver_ == null)
							{
								// APPLI_VERSION 123 is shown as 1.23, and 105 as 1.05 because the
								// remainder is zero-padded to two digits.
								ver_ = "ver [" + main.AppData.APPLI_VERSION / 100 + "." + bririlin.unity.util.StringUtil.FormatString(java.lang.JString.ValueOf(main.AppData.APPLI_VERSION % 100), 2, '0') + "]";
							}
							g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(255, 0, 0));
							g.DrawString(ver_, 2f, 2f);
							g.DrawString("DEBUG MODE", view_.GetGameWidth() - 2, 2f, 4);
						}
					}
				}
			}
			if (STAR)
			{
				g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(255, 0, 0));
				g.DrawString("☆", 2f, 1f);
			}
			// The window is also shown when a menu SubForm, id 5, is on top, so it stays visible
			// behind the option dialog.
			if (state_ == STATE_SAVESLOT && (apdat_.IsTopForm(this) || (formMan_.GetTopForm().GetId() == 5 && ((SubForm)formMan_.GetTopForm()).IsMenu())))
			{
				int top = offsetY / 2;
				apdat_.DrawWindow(g, 198, 146, top, "セーブスロット " + (selectSave_ + 1) + "/2");
				if (Active())
				{
					surface.GameView.AddTouch(g, 1, 34 - frame_ % 20 / 5, 54 + top, apdat_.resCom_.seb[1], 3, 16);
					surface.GameView.AddTouch(g, 1, 203 + frame_ % 20 / 5, 54 + top, apdat_.resCom_.seb[1], 1, 18);
				}
				int y = top + 74 + 6;
				g.SetColor(60, 100, 200);
				apdat_.DrawHuman(g, 48, y + 14, 4, 0, 38);
				apdat_.DrawResident(g, 192, y + 14, 0, 0, apdat_.characters_[0].talk_);
				if (selectSaveType_ == 0)
				{
					g.DrawString("中断データから再開", 120f, y - 11, 2);
				}
				else
				{
					g.DrawString("セーブデータを読込", 120f, y - 11, 2);
				}
				int boxX = 29;
				int boxW = 181;
				int boxH = 41;
				y += 4;
				// Row 0 is suspend data and row 1 is save data; rows are 47 units apart, which
				// matches the option dialog position chosen in Update.
				for (int saveType = 0; saveType < 2; saveType++)
				{
					apdat_.DrawBox(g, boxX, y, boxX + boxW, y + boxH);
					// A filled entry holds an encoded week value, which is decoded further down.
					int date = apdat_.sysSave_.ints[((saveType != 0) ? 6 : 8) + selectSave_];
					if (date == -1 && saveType == 0)
					{
						apdat_.resCom_.DrawSeb(g, boxX + 10, y + 15f, 78, 1);
						g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
						g.DrawString("中断データなし", 7 + boxX + boxW / 2, y + 15f, 2);
						g.SetRenderMode(1, 128);
						g.SetColor(0, 0, 0);
						g.FillRect(boxX, y, boxW, boxH);
						g.SetRenderMode();
						if (selectSaveType_ == saveType && apdat_.IsTopForm(this))
						{
							apdat_.resCom_.seb[10].Draw(g, 7 + boxX + boxW - 40, y + 21f, apdat_.resCom_.img, -1);
						}
					}
					else if (date == -1 && saveType == 1)
					{
						if (selectSaveType_ == saveType)
						{
							g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(200, 200, 255));
							g.FillRect(7 + boxX + boxW / 2 - 36 - 5, y + 15f - 1f, 82f, 14f);
						}
						surface.GameView.AddTouch(g, 3, 0, y - 5, 240, boxH + 10, 131072 | saveType);
						apdat_.resCom_.DrawSeb(g, boxX + 10, y + 15f, 78, 0);
						g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
						g.DrawString("空きスロット", 7 + boxX + boxW / 2, y + 15f, 2);
						if (selectSaveType_ == saveType && apdat_.IsTopForm(this))
						{
							apdat_.resCom_.seb[10].Draw(g, 7 + boxX + boxW - 40, y + 21f, apdat_.resCom_.img, -1);
						}
					}
					else
					{
						if (selectSaveType_ == saveType)
						{
							g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(200, 200, 255));
							g.FillRect(7 + boxX + 90 - 42 - 5, y + 7f - 1f, 94f, 14f);
						}
						surface.GameView.AddTouch(g, 3, 0, y - 5, 240, boxH + 10, 131072 | saveType);
						apdat_.resCom_.DrawSeb(g, boxX + 10, y + 6, 78, (saveType != 0) ? 0 : 1);
						g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
						bririlin.unity.ui.TextLayout.Draw(g, apdat_.sysSave_.strs[((saveType != 0) ? 3 : 7) + selectSave_], 7 + boxX + 90 - 42, y + 7, 84f, 12f, bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30), 0, 34);
						// For example, 1020003 gives year 1, month 2 and week 3, shown as 2, 3 and
						// 4 because each is displayed plus one.
						int year = date / 1000000;
						int month = date % 1000000 / 10000;
						int week = date % 10000;
						g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
						g.DrawString(LF("10,,+2"), MyFormBase.LT("<0>年<1>月<2>週", bririlin.unity.util.StringUtil.FormatString(java.lang.JString.ValueOf(year + 1), 2, ' ') + "\t" + bririlin.unity.util.StringUtil.FormatString(java.lang.JString.ValueOf(month + 1), 2, ' ', false) + "\t" + java.lang.JString.ValueOf(week + 1)), 7 + boxX + 70f - 72f, y + 24f);
						// The money is read as a long from strs[9 + slot] for suspend data or
						// strs[5 + slot] for save data; the name comes from strs[7 + slot] or
						// strs[3 + slot].
						g.DrawString(MyFormBase.YEN(java.lang.JLong.ParseLong(apdat_.sysSave_.strs[((saveType != 0) ? 5 : 9) + selectSave_])), boxX + 172, y + 24, 4);
						if (selectSaveType_ == saveType && apdat_.IsTopForm(this))
						{
							apdat_.resCom_.seb[10].Draw(g, 7 + boxX + 145, y + 12f, apdat_.resCom_.img, -1);
						}
					}
					y += 47;
				}
				y -= 2;
				g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(125, 158, 116));
				g.DrawString("データを選択してください", 120f, y, 2);
			}
			if (cfg.MyConfig.TRIAL_VERSION) {
			
				g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
				g.DrawStringBold("Lite版", 235f, 5f, bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 0), 4);
			}

			// Unless NoLanguageFrom is set, a language button is drawn; pressing it returns to the
			// boot form.
			if (!GameDefines.NoLanguageFrom)
			{
				system.form.LanguageForm.DrawButton(g, delegate
				{
					formMan_.ChangeCurrentForm(apdat_.frmBoot_, false);
				}, 20);
			}
		}

		public override bool Resume()
		{
			base.Resume();
			return true;
		}

		/// <summary>
		/// Disposes the title resource and every parade fighter and sets both apdat_ fields to
		/// null, so a later Init builds them again.
		/// </summary>
		public override bool Finish()
		{
			base.Finish();
			if (apdat_.resTitle_ != null)
			{
				apdat_.resTitle_.Dispose();
			}
			apdat_.resTitle_ = null;
			if (apdat_.viewFighters2_ != null)
			{
				for (int i = 0; i < apdat_.viewFighters2_.elementCount; i++)
				{
					battle.Fighter fighter = (battle.Fighter)apdat_.viewFighters2_.elementData[i];
					fighter.Dispose();
				}
				apdat_.viewFighters2_.RemoveAllElements();
			}
			apdat_.viewFighters2_ = null;
			surface.GamePad.versionVisible_ = false;
			return true;
		}

		/// <summary>
		/// Sets the two soft labels from the state's row in softLabels_, then stores the state.
		/// </summary>
		private void ChangeState(int state)
		{
			int[] labels = softLabels_[state];
			if (labels != null)
			{
				SetSoftLabel(main.AppData.softLabels_[labels[0]], main.AppData.softLabels_[labels[1]], null, null);
			}
			state_ = state;
		}

		private int[] AddTitleObj(int type, int x, int y, int seb, int frame, int index, int wait, int count)
		{
			int[] obj = new int[OBJP_END];
			obj[OBJP_TYPE] = type;
			obj[OBJP_X] = x;
			obj[OBJP_Y] = y;
			obj[OBJP_SEB] = seb;
			obj[OBJP_FRAME] = frame;
			obj[OBJP_INDEX] = index;
			obj[OBJP_WAIT] = wait;
			obj[OBJP_COUNT] = count;
			return obj;
		}

		public override int GetTouchValue(int type, int index)
		{
			// Only the upper 16 bits select the value: 0x20001 masks to 0x20000 (131072), which is
			// selectSaveType_, while 0x30000 (196608) is selMenu_. Any other type goes to the base
			// form.
			type = (int)(type & 4294901760L);
			switch (type)
			{
			case 196608:
				return selMenu_;
			case 131072:
				return selectSaveType_;
			default:
				return base.GetTouchValue(type, index);
			}
		}

		public override void SetTouchValue(int type, int value)
		{
			// Uses the same mask as GetTouchValue, so a touch on a slot row tagged 131072 | row
			// sets selectSaveType_ to that row.
			type = (int)(type & 4294901760L);
			switch (type)
			{
			case 196608:
				selMenu_ = value;
				break;
			case 131072:
				selectSaveType_ = value;
				break;
			default:
				base.SetTouchValue(type, value);
				break;
			}
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		/// <summary>
		/// Passes the touch to the language button and returns its result.
		/// </summary>
		public override bool OnTouchEvent(bririlin.unity.surface.TouchEvent e)
		{
			if (!system.form.LanguageForm.OnTouchEvent(e))
			{
				return false;
			}
			return true;
		}
	}
}
