namespace form
{
	public class TitleForm : MyFormBase
	{
		private string[] title = new string[2]
		{
			"スタート",
			(!cfg.MyConfig.TRIAL_VERSION) ? "ハイスコア" : "正式版へ"
		};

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

		private int state_;

		private int selMenu_;

		private int POUND_PRESS_CNT;

		private bool STAR;

		private int selectSaveType_;

		private int selectSave_;

		private int currentSave_;

		private java.util.Vector objects_;

		internal int x_ = 60;

		internal int y_ = 60;

		internal int frame_;

		private int logoFrame_;

		private int camX_;

		private SubForm newGameDialog_;

		private string ver_;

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
			apdat_.resTitle_ = new bririlin.unity.ui.ResourceManager(null, null, null, null, null, null, null).SetRecordNameBits(0);
			apdat_.resTitle_.Load(bririlin.unity.io.RecordStore.ReadRecord(1, 2), 3);
			ChangeState(0);
			selMenu_ = 0;
			selectSave_ = apdat_.sysSave_.ints[10];
			logoFrame_ = 0;
			currentSave_ = apdat_.sysSave_.ints[10];
			selectSaveType_ = 1;
			camX_ = 0;
			frame_ = 0;
			bririlin.unity.ui.SoundPlayer instance = bririlin.unity.ui.SoundPlayer.GetInstance();
			instance.SetVolume(0, apdat_.sysSave_.ints[3] * 51);
			instance.SetMute(0, apdat_.sysSave_.ints[3] == 0);
			instance.SetVolume(1, apdat_.sysSave_.ints[4] * 51);
			instance.SetMute(1, apdat_.sysSave_.ints[4] == 0);
			apdat_.PlayBgm(0);
			POUND_PRESS_CNT = 0;
			STAR = false;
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
			java.util.Vector vector = new java.util.Vector();
			for (int m = 0; m < apdat_.takeCharas_.Length; m++)
			{
				if (apdat_.takeCharas_[m] && apdat_.characters_[m].type_ != 3)
				{
					vector.AddElement(new java.lang.JInteger(m));
				}
			}
			newGameDialog_.list1_ = apdat_.IntegerVectorToIntAry(vector);
			if (vector.Size() > 0)
			{
				newGameDialog_.value1_ = main.AppData.Search(newGameDialog_.list1_, character.id_);
			}
			objects_ = new java.util.Vector();
			java.util.Vector vector2 = new java.util.Vector();
			for (int n = 0; n < apdat_.characters_.Length; n++)
			{
				data.Character character2 = apdat_.characters_[n];
				bool flag = false;
				if (character2.type_ == 0)
				{
					if (character2.Check(2) || apdat_.sysSave_.bins[0][n] == 1)
					{
						flag = true;
					}
				}
				else if (character2.type_ == 3 && character2.ratioValue_ <= 0 && apdat_.sysSave_.bins[0][n] == 1)
				{
					flag = true;
				}
				if (flag)
				{
					vector2.AddElement(new java.lang.JInteger(n));
				}
			}
			int[] array = apdat_.IntegerVectorToIntAry(vector2);
			for (int num = 0; num < array.Length; num++)
			{
				int num2 = main.AppData.Random(array.Length);
				main.AppData.ArrayChange(array, num, num2);
			}
			int[] array2 = new int[main.AppData.ClampMax(3, array.Length)];
			java.lang.JSystem.Arraycopy(array, 0, array2, 0, array2.Length);
			for (int num3 = 0; num3 < array2.Length - 1; num3++)
			{
				for (int num4 = array2.Length - 1; num4 > num3; num4--)
				{
					if (apdat_.characters_[array2[num4 - 1]].type_ > apdat_.characters_[array2[num4]].type_)
					{
						main.AppData.ArrayChange(array2, num4 - 1, num4);
					}
				}
			}
			apdat_.viewFighters2_ = new bririlin.unity.util.FastVector();
			for (int num5 = 0; num5 < array2.Length; num5++)
			{
				battle.Fighter fighter = new battle.Fighter(0, array2[num5]);
				apdat_.viewFighters2_.AddElement(fighter);
				fighter.x_ = 80f;
				fighter.z_ = -4f;
				if (num5 == 0)
				{
					fighter.z_ -= 4f;
					fighter.x_ -= 20f;
				}
				else if (num5 == 2)
				{
					fighter.z_ += 4f;
					fighter.x_ -= 50f;
				}
				fighter.ChangeState(2);
				fighter.AddCommandWait(10 + num5 * 3);
				fighter.AddCommandState(0);
				fighter.AddCommandAppear();
			}
			bririlin.unity.ui.IApplication currentApp = bririlin.unity.ui.IApplication.GetCurrentApp();
			canvas_.SetLinearFilterEnable((currentApp.GetWidth() <= 480 || currentApp.GetHeight() <= 480) ? true : false);
			if (cfg.MyConfig.TRIAL_VERSION && GameDefines.ADMOB_ENABLE)
			{
				int num6 = app_.GetOrientation();
				if (app_.GetWidth() > app_.GetHeight())
				{
					num6 = (num6 + 1) % 4;
				}
				apdat_.sysSave_.ints[12] = num6;
			}
			return true;
		}

		public override bool Update()
		{
			base.Update();

			OfflinePay.PayForRemoveAD();
				
			if (newGameDialog_.result_ == 1)
			{
				newGameDialog_.result_ = -1;
				data.StreamingData instance = data.StreamingData.GetInstance();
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
					for (int i = 0; i < apdat_.characterSource_.Length; i++)
					{
						if (apdat_.characterSource_[i] != null)
						{
							apdat_.characters_[i].Load(apdat_.characterSource_[i]);
						}
					}
					int characterId = -1;
					if (newGameDialog_.list1_.Length > 0)
					{
						characterId = newGameDialog_.list1_[newGameDialog_.value1_];
					}
					apdat_.NewGame(selectSave_, newGameDialog_.textAry_[0], newGameDialog_.textAry_[1], characterId, newGameDialog_.textAry_[2]);
				}
				catch (System.Exception ex2)
				{
					apdat_.save_ = null;
					if (cfg.MyConfig.PRINT)
					{
						bririlin.unity.util.Log.Info(ex2);
					}
					apdat_.save_ = null;
					return Push(SubForm.MakeDialog("ゲーム開始に失敗しました"));
				}
				apdat_.frmGame_ = new GameForm();
				return formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
			}
			frame_ = (frame_ + 1) % 2147483647;
			logoFrame_ = main.AppData.ClampMax(logoFrame_ + 1, 2147483646);
			int pOUND_PRESS_CNT = POUND_PRESS_CNT;
			if (canvas_.CheckKeyState(2048))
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
			int num = int.MinValue;
			for (int k = 0; k < apdat_.viewFighters2_.elementCount; k++)
			{
				battle.Fighter fighter2 = (battle.Fighter)apdat_.viewFighters2_.elementData[k];
				fighter2.Update();
				fighter2.Move();
				if (num < fighter2.x_)
				{
					num = (int)fighter2.x_;
				}
			}
			if (camX_ + 120 < num)
			{
				camX_ = num - 120;
			}
			if (state_ == 0)
			{
				if (cfg.MyConfig.DEBUG_CMD_DEV && POUND_PRESS_CNT == 0 && 0 < pOUND_PRESS_CNT && pOUND_PRESS_CNT < 20 && !cfg.MyConfig.PTW)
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
					catch (System.Exception ex3)
					{
						if (cfg.MyConfig.PRINT)
						{
							bririlin.unity.util.Log.Info(ex3);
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
				apdat_.resCom_.seb[10].Frame();

				if (GameDefines.ADMOB_ENABLE)
				{
					if (canvas_.CheckKeyRepeat(131072))
					{
						selMenu_ = (selMenu_ - 1 + 3) % 3;
					}
					if (canvas_.CheckKeyRepeat(524288))
					{
						selMenu_ = (selMenu_ + 1 + 3) % 3;
					}
				}
				else
				{
					if (canvas_.CheckKeyRepeat(131072))
					{
						selMenu_ = (selMenu_ - 1 + 2) % 2;
					}
					if (canvas_.CheckKeyRepeat(524288))
					{
						selMenu_ = (selMenu_ + 1 + 2) % 2;
					}
				}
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
				if (canvas_.CheckKeyPulse(1048576))
				{
					if (logoFrame_ < 32)
					{
						logoFrame_ = 32;
					}

					if (selMenu_ == 0)
					{
						ChangeState(1);
					}
					else if (selMenu_ == 1) {
					
						if (cfg.MyConfig.TRIAL_VERSION) {

							string packageName = bririlin.unity.ui.IApplication.GetCurrentApp().GetPackageName();
							packageName = java.lang.StringEx.SubstringJ(packageName, 0, java.lang.StringEx.Length(packageName) - 1);
							bririlin.unity.ui.Canvas.OpenBrowser("market://details?id=" + packageName);

						} else {
							return Push (new RankForm());
						}
					} else if (selMenu_ == 2) {
					
						Debug.LogWarning (new object[]{ "点击了TitleForm界面的去广告按钮============" });
						OfflinePay.ClickButton("offline_ad_off_case0");
					}
				}
			}
			else if (state_ == 1)
			{
				apdat_.resCom_.seb[10].Frame();
				if (canvas_.CheckKeyRepeat(65536))
				{
					selectSave_ = (selectSave_ - 1 + 2) % 2;
				}
				if (canvas_.CheckKeyRepeat(262144))
				{
					selectSave_ = (selectSave_ + 1 + 2) % 2;
				}
				if (canvas_.CheckKeyRepeat(131072))
				{
					selectSaveType_ = (selectSaveType_ - 1 + 2) % 2;
				}
				if (canvas_.CheckKeyRepeat(524288))
				{
					selectSaveType_ = (selectSaveType_ + 1 + 2) % 2;
				}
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
						apdat_.sysSave_.ints[((selectSaveType_ != 0) ? 6 : 8) + selectSave_] = -1;
						try
						{
							apdat_.SaveSystem();
						}
						catch (System.Exception)
						{
						}
						bririlin.unity.io.RecordStore.WriteRecord(0, ((selectSaveType_ != 0) ? 1 : 3) + selectSave_, new byte[0]);
					}
					dialog_ = null;
					return false;
				}
				if (canvas_.CheckKeyPulse(1048576))
				{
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
					ChangeState(0);
				}
			}
			return true;
		}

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
				catch (System.Exception ex2)
				{
					apdat_.save_ = null;
					if (cfg.MyConfig.PRINT)
					{
						bririlin.unity.util.Log.Info(ex2);
					}
					formMan_.Push(SubForm.MakeDialog("ロードに失敗しました"));
				}
			}
			else
			{
				formMan_.Push(SubForm.MakeDialog("セーブデータがありません"));
			}
		}

		private void NewGame()
		{
			newGameDialog_.arg1_ = selectSave_;
			Push(newGameDialog_);
		}

		public override void Draw(bririlin.unity.ui.Graphics g)
		{
			base.Draw(g);
			for (int i = 0; i < objects_.Size() - 1; i++)
			{
				for (int num = objects_.Size() - 1; num > i; num--)
				{
					int[] array = (int[])objects_.ElementAt(num - 1);
					int[] array2 = (int[])objects_.ElementAt(num);
					int num2 = array[OBJP_Y];
					int num3 = array2[OBJP_Y];
					if (num2 > num3)
					{
						objects_.SetElementAt(array, num);
						objects_.SetElementAt(array2, num - 1);
					}
				}
			}
			g.SetColor(79, 194, 249);
			g.FillRect(0f, 0f, view_.GetGameWidth(), view_.GetGameHeight());
			int gameWidth = view_.GetGameWidth();
			int gameHeight = view_.GetGameHeight();
			int num4 = gameHeight - 240;
			int num5 = (-camX_ / 20) % gameWidth;
			for (int j = num5; j < gameWidth; j += 240)
			{
				apdat_.resStgObj_.DrawSeb(g, (float)j, 144 + num4, 0, 0);
			}
			num5 = (-camX_ / 12) % gameWidth;
			for (int k = num5; k < gameWidth; k += 240)
			{
				apdat_.resStgObj_.DrawSeb(g, (float)k, 140 + num4, 0, 4);
			}
			num5 = (-camX_ / 8) % 30;
			for (int l = num5; l < gameWidth; l += 30)
			{
				apdat_.resStgObj_.DrawSeb(g, (float)l, 186 + num4, 0, 5);
			}
			num5 = (-camX_ / 1) % gameWidth;
			for (int m = num5; m < gameWidth; m += 240)
			{
				apdat_.resStgObj_.DrawSeb(g, (float)m, 246 + num4, 0, 59);
			}
			num5 = (-camX_ / 1) % (gameWidth + 60);
			for (int n = num5; n < gameWidth + 60; n += 100)
			{
				apdat_.resStgObj_.DrawSeb(g, (float)n, 185 + num4, 0, 105);
			}
			apdat_.ClearZSortObjects(0);
			for (int num6 = 0; num6 < apdat_.viewFighters2_.elementCount; num6++)
			{
				battle.Fighter fighter = (battle.Fighter)apdat_.viewFighters2_.elementData[num6];
				fighter.UpdatePaintInfo(-camX_, 200 + num4);
				for (int num7 = 0; num7 < fighter.paintNum_; num7++)
				{
					int[] array3 = fighter.paintInfo_[num7];
					if (array3[1] == -1)
					{
						array3[1] = 3000 + num6;
					}
					apdat_.InsertGameObject(0, array3[0], array3[1], array3[2], array3[3], array3[4], array3[5], array3[6], 0, array3[8]);
				}
			}
			apdat_.Zsort(0);
			apdat_.DrawZSortObjects(g, 0);
			apdat_.resTitle_.DrawSeb(g, 0f, (float)(5 + num4 / 2), 1);


			int num8 = (-camX_ / 1) % gameWidth;
			for (int num9 = num8; num9 < gameWidth; num9 += 40)
			{
				apdat_.resStgObj_.DrawSeb(g, (float)num9, 230 + num4, 0, 50);
			}
			num8 = (-camX_ / 1) % gameWidth;
			for (int num10 = num8; num10 < gameWidth; num10 += 40)
			{
				apdat_.resStgObj_.DrawSeb(g, (float)num10, 240 + num4, 0, 51);
			}
			if (GameDefines.PAYSTATE > 0) {
			
				system.form.ConnectForm.DrawConnect(g);
				return;
			}
			if (GameDefines.cancleConnecting) {
			
				GameDefines.cancleConnecting = false;
			}
			if (state_ == 0)
			{
				if (state_ == 0)
				{
					string[] array4;
					if (GameDefines.ADMOB_ENABLE)
					{
						array4 = title_ad;
					}
					else
					{
						array4 = title;
					}
					for (int num11 = 0; num11 < array4.Length; num11++)
					{
						int num12;
						int num13;

						if (GameDefines.ADMOB_ENABLE)
						{
							num12 = 190;
							num13 = 165 + num4 + num11 * 28;
						}
						else
						{
							num12 = 190;
							num13 = 193 + num4 + num11 * 28;
						}

						apdat_.resTitle_.DrawSeb(g, num12, num13, 0, (num11 != selMenu_) ? 0 : 1);
						if (num11 == selMenu_)
						{
							g.SetColor(apdat_.COLOR_SELECT_TEXT);
							g.DrawString(LF(",-1"), array4[num11], num12, num13 + 1, 34);
						}
						else
						{
							g.SetColor(0, 0, 0);
							g.DrawString(LF(",-1"), array4[num11], num12, num13 + 1, 34);
						}
						surface.GameView.AddTouch(g, 0, num12 - 40, num13 - 13, 80, 26, num11);
					}
				}
				if (cfg.MyConfig.DEBUG && cfg.MyConfig.SHOW_DEBUG) {
					if (!cfg.MyConfig.PTW)
					{
						if (!formMan_.IsPause())
						{
							if (ver_ == null)
							{
								ver_ = "ver [" + main.AppData.APPLI_VERSION / 100 + "." + bririlin.unity.util.StringUtil.FormatString(java.lang.JString.ValueOf(main.AppData.APPLI_VERSION % 100), 2, '0') + "]";
							}
							g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(255, 0, 0));
							g.DrawString(ver_, 2f, 2f);
							g.DrawString("DEBUG MODE", (float)(view_.GetGameWidth() - 2), 2f, 4);
						}
					}
				}
			}
			if (STAR)
			{
				g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(255, 0, 0));
				g.DrawString("☆", 2f, 1f);
			}
			if (state_ == 1 && (apdat_.IsTopForm(this) || (formMan_.GetTopForm().GetId() == 5 && ((SubForm)formMan_.GetTopForm()).IsMenu())))
			{
				int num14 = num4 / 2;
				apdat_.DrawWindow(g, 198, 146, num14, "セーブスロット " + (selectSave_ + 1) + "/2");
				if (Active())
				{
					surface.GameView.AddTouch(g, 1, 34 - frame_ % 20 / 5, 54 + num14, apdat_.resCom_.seb[1], 3, 16);
					surface.GameView.AddTouch(g, 1, 203 + frame_ % 20 / 5, 54 + num14, apdat_.resCom_.seb[1], 1, 18);
				}
				int num15 = num14 + 74 + 6;
				g.SetColor(60, 100, 200);
				apdat_.DrawHuman(g, 48, num15 + 14, 4, 0, 38);
				apdat_.DrawResident(g, 192, num15 + 14, 0, 0, apdat_.characters_[0].talk_);
				if (selectSaveType_ == 0)
				{
					g.DrawString("中断データから再開", 120f, num15 - 11, 2);
				}
				else
				{
					g.DrawString("セーブデータを読込", 120f, num15 - 11, 2);
				}
				int num16 = 29;
				int num17 = 181;
				int num18 = 41;
				num15 += 4;
				for (int num19 = 0; num19 < 2; num19++)
				{
					apdat_.DrawBox(g, num16, num15, num16 + num17, num15 + num18);
					int num20 = apdat_.sysSave_.ints[((num19 != 0) ? 6 : 8) + selectSave_];
					if (num20 == -1 && num19 == 0)
					{
						apdat_.resCom_.DrawSeb(g, num16 + 10, (float)num15 + 15f, 78, 1);
						g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
						g.DrawString("中断データなし", (float)(7 + num16 + num17 / 2), (float)num15 + 15f, 2);
						g.SetRenderMode(1, 128);
						g.SetColor(0, 0, 0);
						g.FillRect(num16, num15, num17, num18);
						g.SetRenderMode();
						if (selectSaveType_ == num19 && apdat_.IsTopForm(this))
						{
							apdat_.resCom_.seb[10].Draw(g, (float)(7 + num16 + num17 - 40), (float)num15 + 21f, apdat_.resCom_.img, -1);
						}
					}
					else if (num20 == -1 && num19 == 1)
					{
						if (selectSaveType_ == num19)
						{
							g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(200, 200, 255));
							g.FillRect(7 + num16 + num17 / 2 - 36 - 5, (float)num15 + 15f - 1f, 82f, 14f);
						}
						surface.GameView.AddTouch(g, 3, 0, num15 - 5, 240, num18 + 10, 131072 | num19);
						apdat_.resCom_.DrawSeb(g, num16 + 10, (float)num15 + 15f, 78, 0);
						g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
						g.DrawString("空きスロット", (float)(7 + num16 + num17 / 2), (float)num15 + 15f, 2);
						if (selectSaveType_ == num19 && apdat_.IsTopForm(this))
						{
							apdat_.resCom_.seb[10].Draw(g, (float)(7 + num16 + num17 - 40), (float)num15 + 21f, apdat_.resCom_.img, -1);
						}
					}
					else
					{
						if (selectSaveType_ == num19)
						{
							g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(200, 200, 255));
							g.FillRect(7 + num16 + 90 - 42 - 5, (float)num15 + 7f - 1f, 94f, 14f);
						}
						surface.GameView.AddTouch(g, 3, 0, num15 - 5, 240, num18 + 10, 131072 | num19);
						apdat_.resCom_.DrawSeb(g, num16 + 10, num15 + 6, 78, (num19 != 0) ? 0 : 1);
						g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
						bririlin.unity.ui.TextLayout.Draw(g, apdat_.sysSave_.strs[((num19 != 0) ? 3 : 7) + selectSave_], 7 + num16 + 90 - 42, num15 + 7, 84f, 12f, bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30), 0, 34);
						int num21 = num20 / 1000000;
						int num22 = num20 % 1000000 / 10000;
						int num23 = num20 % 10000;
						g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
						g.DrawString(LF("10,,+2"), MyFormBase.LT("<0>年<1>月<2>週", bririlin.unity.util.StringUtil.FormatString(java.lang.JString.ValueOf(num21 + 1), 2, ' ') + "\t" + bririlin.unity.util.StringUtil.FormatString(java.lang.JString.ValueOf(num22 + 1), 2, ' ', false) + "\t" + java.lang.JString.ValueOf(num23 + 1)), (float)(7 + num16) + 70f - 72f, (float)num15 + 24f);
						g.DrawString(MyFormBase.YEN(java.lang.JLong.ParseLong(apdat_.sysSave_.strs[((num19 != 0) ? 5 : 9) + selectSave_])), num16 + 172, num15 + 24, 4);
						if (selectSaveType_ == num19 && apdat_.IsTopForm(this))
						{
							apdat_.resCom_.seb[10].Draw(g, (float)(7 + num16 + 145), (float)num15 + 12f, apdat_.resCom_.img, -1);
						}
					}
					num15 += 47;
				}
				num15 -= 2;
				g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(125, 158, 116));
				g.DrawString("データを選択してください", 120f, num15, 2);
			}
			if (cfg.MyConfig.TRIAL_VERSION) {
			
				g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
				g.DrawStringBold("Lite版", 235f, 5f, bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 0), 4);
			}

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

		private void ChangeState(int state)
		{
			int[] array = softLabels_[state];
			if (array != null)
			{
				SetSoftLabel(main.AppData.softLabels_[array[0]], main.AppData.softLabels_[array[1]], null, null);
			}
			state_ = state;
		}

		private int[] AddTitleObj(int type, int x, int y, int seb, int frame, int index, int wait, int count)
		{
			int[] array = new int[OBJP_END];
			array[OBJP_TYPE] = type;
			array[OBJP_X] = x;
			array[OBJP_Y] = y;
			array[OBJP_SEB] = seb;
			array[OBJP_FRAME] = frame;
			array[OBJP_INDEX] = index;
			array[OBJP_WAIT] = wait;
			array[OBJP_COUNT] = count;
			return array;
		}

		public override int GetTouchValue(int type, int index)
		{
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
