using System;
using bririlin.unity.form;
using kfw;
using kfw.panel;
using bririlin.unity;
using main;
using surface;
using game;
using data;
using bririlin.unity.ui;
using java.util;
using java.lang;

namespace form
{
	public partial class SubForm : MyFormBase
	{
		private bool UpdateVillageWindows()
		{
			if (type_ == 33) {
				LordData lordData = apdat_.lordData_ [0];
				if (mode_ == 0) {
					frame_++;
					if (canvas_.CheckKeyRepeat (131072)) {
						select_ = (select_ - 1 + list1_.Length) % list1_.Length;
					}
					else if (canvas_.CheckKeyRepeat (524288)) {
						select_ = (select_ + 1 + list1_.Length) % list1_.Length;
					}
					if (canvas_.CheckKeyPulse (1048576)) {
						if (apdat_.save_.ints [28 + list1_ [select_]] == 1 && lordData.GetSoldierPowerMax (list1_ [select_]) < lordData.GetSoldierPowerMaxLimit ()) {
							int num = lordData.GetSoldierUpCost (list1_ [select_]);
							if (!apdat_.CheckMoney (num)) {
								return Push (MakeDialog ("お金が足りません"));
							}
							apdat_.SubMoney (num, 1);
							frame_ = 0;
							mode_ = 1;
							for (int i = 0; i < 4; i++) {
								apdat_.save_.ints [42 + i] = 0;
							}
							if (apdat_.eventNum_ [171] == 0) {
								apdat_.eventNum_ [171] = 1;
							}
						}
					}
					else if (apdat_.IsPushSoftLabel (2)) {
						for (int i = 0; i < 4; i++) {
							apdat_.save_.ints [42 + i] = 0;
						}
						return Pop ();
					}
					else if (apdat_.IsPushSoftLabel (15)) {
						apdat_.ExecEvent (141 + list1_ [select_]);
					}
				}
				else if (mode_ == 1) {
					frame_++;
					if (frame_ >= 80) {
						mode_ = 2;
						frame_ = 0;
						value1_ = 20;
						apdat_.PlaySe (7);
					}
				}
				else if (mode_ == 2) {
					int num = list1_ [select_];
					frame_++;
					if (frame_ >= 30 && value1_ > 0) {
						value1_--;
						lordData.soldierAddition_ [num]++;
					}
					if (value1_ <= 0 && canvas_.CheckKeyPulse (1048576)) {
						mode_ = 0;
						frame_ = 0;
						lordData.soldierUpCount_ [num]++;
						if (apdat_.frmGame_.CheckWorldMode ()) {
							apdat_.frmGame_.ResetOffscreenWorld ();
							formMan_.DrawAllForms ();
						}
					}
				}
			}
			else if (type_ == 34) {
				if (mode_ == 0) {
				}
				else if (mode_ == 1) {
					frame_++;
					if (frame_ >= 80) {
						mode_ = 2;
						frame_ = 0;
						apdat_.PlaySe (7);
					}
				}
				else if (mode_ == 2) {
					frame_++;
					if (value1_ == 0 && frame_ >= 30) {
						bool flag = true;
						for (int i = 0; i < qlist1_.Length; i++) {
							if (qlist1_ [i] [1] > 0) {
								int num = AppData.ClampMin (qlist1_ [i] [1] / 5, 1);
								qlist1_ [i] [1] -= num;
								qlist1_ [i] [0] += num;
								flag = false;
							}
						}
						if (flag) {
							value1_ = 1;
							frame_ = 0;
							chara_.level_++;
						}
					}
					if (value1_ == 1) {
						frame_++;
						if (frame_ >= 12) {
							value1_ = 2;
							frame_ = 0;
							apdat_.resCom_.seb [48].SetCurFrame (0);
						}
					}
					if (value1_ == 2 && canvas_.CheckKeyPulse (1048576)) {
						for (int j = 0; j < qlist1_.Length; j++) {
							chara_.status_ [Character.MAIN_STATUS [j]] += qlist1_ [j] [3];
						}
						if (skillData_ != null) {
							chara_.skill_ = skillData_.id_;
						}
						return Pop ();
					}
				}
			}
			else if (type_ == 35) {
				if (dialog_ != null) {
					if (dialog_.result_ != -1) {
						Character character = apdat_.characters_ [list1_ [value1_]];
						value1_ = dialog_.result_;
						Character character2 = apdat_.characters_ [list1_ [value1_]];
						if (character != character2 && textAry_ [2].Equals (character.name_)) {
							textAry_ [2] = character2.name_;
						}
						dialog_ = null;
					}
					dialog_ = null;
				}
				int num2 = 0;
				int num3 = 1;
				int num4 = 2;
				int num5 = -1;
				int num6 = -1;
				int num7 = 3;
				if (list1_.Length > 0) {
					num5 = 2;
					num6 = 3;
					num4 = 4;
					num7 = 5;
				}
				if (canvas_.CheckKeyRepeat (131072)) {
					select_ = (select_ - 1 + num7) % num7;
				}
				else if (canvas_.CheckKeyRepeat (524288)) {
					select_ = (select_ + 1 + num7) % num7;
				}
				if (canvas_.CheckKeyPulse (1048576)) {
					if (select_ == num2 || select_ == num3 || select_ == num5) {
						SetSoftLabel ("", "", null, null);
						canvas_.UpdateSoftLabel ();
						int initialCharNum = 14;
						int num8 = 0;
						string s = "里の名前";
						if (select_ == num3) {
							num8 = 1;
							s = "家の苗字";
						}
						if (select_ == num5) {
							num8 = 2;
							s = "村人の名前";
							initialCharNum = 12;
						}
						try {
							MainPanel mainPanel = new MainPanel (LT (s), textAry_ [num8], initialCharNum);
							mainPanel.Show (canvas_, delegate(string name) {
								if (name != null) {
									StreamingData instance = StreamingData.GetInstance ();
									if (instance.CheckIfHaveBanWord (name)) {
										Push (MakeDialog ("不可使用禁用词，请重试"));
										return;
									}
									textAry_ [num8] = name;
								}
							});
						} finally {
							SetSoftlabel ();
							formMan_.DrawAllForms ();
						}
						return true;
					}
					if (select_ == num6) {
						dialog_ = new SubForm (TYPE_TAKECHARA);
						dialog_.list1_ = list1_;
						dialog_.select_ = value1_;
						return Push (dialog_);
					}
					if (select_ == num4) {
						return Pop (1);
					}
				}
				if (apdat_.IsPushSoftLabel (2)) {
					return Pop ();
				}
			}
			else if (type_ == 36) {
				if (canvas_.CheckKeyRepeat (131072)) {
					select_ = (select_ - 1 + list1_.Length) % list1_.Length;
				}
				else if (canvas_.CheckKeyRepeat (524288)) {
					select_ = (select_ + 1 + list1_.Length) % list1_.Length;
				}
				int num9 = list1_ [select_];
				if (canvas_.CheckKeyRepeat (65536) || canvas_.CheckKeyRepeat (262144) || canvas_.CheckKeyPulse (1048576)) {
					apdat_.save_.ints [35 + num9] = (apdat_.save_.ints [35 + num9] + 1) % 2;
				}
				if (apdat_.IsPushSoftLabel (2)) {
					return Pop ();
				}
			}
			else if (type_ == TYPE_FORMATION) {
				int num10 = 0;
				if (canvas_.CheckKeyRepeat (131072)) {
					num10 = -1;
				}
				else if (canvas_.CheckKeyRepeat (524288)) {
					num10 = 1;
				}
				if (num10 != 0) {
					for (;;) {
						select_ = (select_ + num10 + list1_.Length) % list1_.Length;
						if (list1_ [select_] < 1000) {
							break;
						}
					}
					ScrollUpdate (list1_.Length, 7);
					if (num10 == 1 && select_ == 1) {
						scrollValue_ = 0;
					}
				}
				if (select_ < list1_.Length) {
					if (list1_ [select_] < 1000) {
						Character character3 = apdat_.characters_ [list1_ [select_]];
						if (canvas_.CheckKeyRepeat (65536)) {
							character3.formation_ = (character3.formation_ - 1 + 3) % 3;
						}
						else if (canvas_.CheckKeyRepeat (262144)) {
							character3.formation_ = (character3.formation_ + 1 + 3) % 3;
						}
					}
				}
				else if (canvas_.CheckKeyPulse (1048576)) {
					return Pop ();
				}
				if (apdat_.IsPushSoftLabel (2)) {
					return Pop ();
				}
			}
			else if (type_ == TYPE_EQUIP) {
				if (dialog_ != null) {
					if (dialog_.type_ == TYPE_ANIMAL) {
						int num11 = dialog_.list1_ [dialog_.page_];
						for (int k = 0; k < qlist1_ [page_].Length; k++) {
							ItemData itemData = apdat_.itemData_ [qlist1_ [page_] [k]];
							if (itemData.category_ == 4 && itemData.equipSpecial_ [0] == 1 && itemData.equipSpecial_ [1] == num11) {
								select_ = k;
								ScrollUpdate (qlist1_ [page_].Length, 6);
								break;
							}
						}
					}
					else if (dialog_.result_ == 0) {
						int id = qlist1_ [page_] [select_];
						ItemData itemData2 = apdat_.itemData_ [id];
						itemData2.buyNum_++;
						itemData2.stock_++;
						apdat_.SubMoney (itemData2.price_, 3);
						itemData2.RaisePrice ();
						chara_.SetEquip (page_, itemData2.id_);
						return Pop ();
					}
					dialog_ = null;
				}
				int num12 = select_;
				ScrollControl (qlist1_ [page_].Length, 6);
				if (num12 != select_) {
					text_ = null;
				}
				if (text_ != null) {
					if ((value1_ = value1_ + 1) >= 20) {
						text_ = null;
					}
				}
				int num13 = page_;
				if (canvas_.CheckKeyRepeat (65536)) {
					page_ = (page_ - 1 + qlist1_.Length) % qlist1_.Length;
				}
				else if (canvas_.CheckKeyRepeat (262144)) {
					page_ = (page_ + 1 + qlist1_.Length) % qlist1_.Length;
				}
				if (num13 != page_) {
					select_ = (scrollValue_ = 0);
					for (int l = 0; l < qlist1_ [page_].Length; l++) {
						if (chara_.equip_ [page_] == qlist1_ [page_] [l]) {
							select_ = l;
							ScrollUpdate (qlist1_ [page_].Length, 6);
							break;
						}
					}
					text_ = null;
				}
				if (canvas_.CheckKeyPulse (1048576)) {
					text_ = null;
					value1_ = 0;
					if (qlist1_ [page_].Length == 0) {
						return Pop ();
					}
					if (qlist1_ [page_].Length > 0) {
						int num14 = qlist1_ [page_] [select_];
						if (num14 != -1) {
							ItemData itemData3 = apdat_.itemData_ [num14];
							if (chara_.gender_ == 0 && !itemData3.CheckEquipTerm (4)) {
								text_ = "この装備は女性専用です";
							}
							if (chara_.gender_ == 1 && !itemData3.CheckEquipTerm (8)) {
								text_ = "この装備は男性専用です";
							}
							if (text_ != null) {
								return true;
							}
						}
						if (chara_.equip_ [page_] == num14) {
							chara_.SetEquip (page_, -1);
						} else {
							if (num14 == -1 || apdat_.itemData_ [num14].stock_ > 0) {
								chara_.SetEquip (page_, num14);
								return Pop ();
							}
							if (num14 != -1 && apdat_.itemData_ [num14].stock_ == 0) {
								ItemData itemData2 = apdat_.itemData_ [num14];
								if (itemData2.state_ == 3 && itemData2.Check (8) && (itemData2.saleNum_ > 0 || itemData2.infinitySale_)) {
									if (!apdat_.CheckMoney (itemData2.price_)) {
										return Push ("お金が足りません");
									}
									return Push (MyFormBase.LT ("<0>を<br>購入して装備します", itemData2.name_), BUTTONSTR_HAI_IIE);
								}
								int num15 = 0;
								for (int l = 0; l < apdat_.characters_.Length; l++) {
									if (apdat_.characters_ [l].CheckVillage () && apdat_.characters_ [l].equip_ [page_] == num14) {
										num15++;
									}
								}
							}
						}
					}
				}
				else {
					if (apdat_.IsPushSoftLabel (2)) {
						return Pop ();
					}
					if (apdat_.IsPushSoftLabel (7)) {
						int num16 = qlist1_ [page_] [select_];
						if (num16 != -1) {
							ItemData itemData4 = apdat_.itemData_ [num16];
							if (itemData4.category_ == 4 && itemData4.equipSpecial_ [0] == 1) {
								dialog_ = new SubForm (TYPE_ANIMAL);
								dialog_.arg1_ = 1;
								dialog_.arg2_ = itemData4.equipSpecial_ [1];
								return Push (dialog_);
							}
						}
					}
				}
			}
			else if (type_ == TYPE_VILLAGE) {
				if (canvas_.CheckKeyRepeat (65536)) {
					page_ = (page_ - 1 + 1) % 1;
				}
				else if (canvas_.CheckKeyRepeat (262144)) {
					page_ = (page_ + 1 + 1) % 1;
				}
				if (canvas_.CheckKeyPulse (1048576)) {
					SubForm form = new SubForm (TYPE_UPKEEP);
					return Push (form);
				}
				else if (apdat_.IsPushSoftLabel (2)) {
					return Pop ();
				}
			}
			else if (type_ == TYPE_REPORT) {
				frame_ = (frame_ + 1) % 20;
				if (canvas_.CheckKeyRepeat (65536)) {
					page_ = (page_ - 1 + 2) % 2;
				}
				if (canvas_.CheckKeyRepeat (262144)) {
					page_ = (page_ + 1) % 2;
				}
				if (apdat_.IsPushSoftLabel (2)) {
					return Pop ();
				}
			}
			else if (type_ == TYPE_FACILITY_GROUP_LIST) {
				if (dialog_ != null) {
					if (dialog_.result_ == 1) {
						return Pop ();
					}
					dialog_ = null;
				}
				frame_ = (frame_ + 1) % 20;

				ScrollControl (list1_.Length, 7);
				if (canvas_.CheckKeyPulse (1048576)) {
					if (list1_.Length > 0) {
						dialog_ = new SubForm (TYPE_FACILITY_LIST);
						dialog_.chipModel_ = null;
						if (list1_ [select_] != -1) {
							dialog_.chipModel_ = apdat_.chipModels_ [list1_ [select_]];
						}
						return Push (dialog_);
					}
				}
				else if (apdat_.IsPushSoftLabel (2)) {
					return Pop ();
				}
			}
			else if (type_ == TYPE_FACILITY_LIST) {
				frame_ = (frame_ + 1) % 20;
				ScrollControl (ary1_.Size (), 7);
				if (canvas_.CheckKeyRepeat (65536)) {
					page_ = (page_ - 1 + 2) % 2;
				}
				if (canvas_.CheckKeyRepeat (262144)) {
					page_ = (page_ + 1 + 2) % 2;
				}
				if (canvas_.CheckKeyPulse (1048576)) {
					Building building = (Building)ary1_.ElementAt (select_);
					apdat_.frmGame_.StartCatch (apdat_.map_.mapchips_ [(int)building.mapchip_.yi_] [(int)building.mapchip_.xi_]);
					result_ = 1;
					return Pop ();
				}
				else if (apdat_.IsPushSoftLabel (2)) {
					return Pop ();
				}
			}
			else if (type_ == TYPE_UPKEEP) {
				frame_ = (frame_ + 1) % 20;
				if (canvas_.CheckKeyRepeat (131072)) {
					scrollValue_ = AppData.Clamp (scrollValue_ - 1, 0, ary1_.Size () - 7);
				}
				else if (canvas_.CheckKeyRepeat (524288)) {
					scrollValue_ = AppData.Clamp (scrollValue_ + 1, 0, ary1_.Size () - 7);
				}
				else if (apdat_.IsPushSoftLabel (2)) {
					return Pop ();
				}
			}
			else if (type_ == TYPE_SORT_MENU) {
				int[] array = FrameMenu ();
				if (array != null) {
					int num19 = array [0];
					int num20 = array [1];
					int num22 = 0;
					if (num19 == 26) {
						num22 = 0;
					}
					else if (num19 == 27) {
						num22 = 1;
					}
					else if (num19 == 28) {
						num22 = 2;
					}
					else if (num19 == 29) {
						num22 = 3;
					}
					else if (num19 == 30) {
						num22 = 4;
					}
					else if (num19 == 31) {
						num22 = 5;
					}
					else if (num19 == 32) {
						num22 = 6;
					}
					else if (num19 == 33) {
						num22 = 7;
					}
					else if (num19 == 34) {
						num22 = 8;
					}
					for (int num23 = 0; num23 < list1_.Length - 1; num23++) {
						for (int num24 = list1_.Length - 1; num24 > num23; num24--) {
							Character character4 = apdat_.characters_ [list1_ [num24 - 1]];
							Character character5 = apdat_.characters_ [list1_ [num24]];
							int num25 = 0;
							int num26 = 0;
							if (num22 == 0) {
								num25 = character4.level_;
								num26 = character5.level_;
							}
							else if (num22 == 1) {
								num25 = character4.GetStatus (4);
								num26 = character5.GetStatus (4);
							}
							else if (num22 == 2) {
								num25 = character4.GetStatus (5);
								num26 = character5.GetStatus (5);
							}
							else if (num22 == 3) {
								num25 = character4.GetStatus (0);
								num26 = character5.GetStatus (0);
							}
							else if (num22 == 4) {
								num25 = character4.GetStatus (1);
								num26 = character5.GetStatus (1);
							}
							else if (num22 == 5) {
								num25 = character4.GetStatus (2);
								num26 = character5.GetStatus (2);
							}
							else if (num22 == 6) {
								num25 = character4.GetStatus (3);
								num26 = character5.GetStatus (3);
							}
							else if (num22 == 7) {
								num25 = character4.GetSoldierType ();
								num26 = character5.GetSoldierType ();
							}
							else if (num22 == 8) {
								SkillData skill = character4.GetSkill ();
								SkillData skill2 = character5.GetSkill ();
								num25 = ((skill != null) ? skill.id_ : 1000);
								num26 = ((skill2 != null) ? skill2.id_ : 1000);
							}
							if ((list2_ [num22] == 0 && num25 < num26) || (list2_ [num22] == 1 && num25 > num26)) {
								AppData.ArrayChange (list1_, num24 - 1, num24);
								if (selectList_ != null) {
									AppData.ArrayChange (selectList_, num24 - 1, num24);
								}
							}
						}
					}
					for (int num27 = 0; num27 < list2_.Length; num27++) {
						if (num27 == num22) {
							list2_ [num27] = (list2_ [num22] + 1) % 2;
						}
						else {
							list2_ [num27] = 0;
						}
					}
					formMan_.DrawAllForms ();
				}
				else if (canvas_.CheckKeyPulse (65536) || canvas_.CheckKeyPulse (262144)) {
					return Pop ();
				}
			}
			else if (type_ == TYPE_ANIMAL) {
				if (canvas_.CheckKeyRepeat (65536)) {
					page_ = (page_ - 1 + list1_.Length) % list1_.Length;
				}
				else if (canvas_.CheckKeyRepeat (262144)) {
					page_ = (page_ + 1 + list1_.Length) % list1_.Length;
				}
				if (canvas_.CheckKeyPulse (1048576)) {
					return Pop ();
				}
				if (apdat_.IsPushSoftLabel (2)) {
					return Pop ();
				}
			}
			else if (type_ == TYPE_TRAVELER) {
				if (canvas_.CheckKeyPulse (1048576)) {
					return Pop ();
				}
				if (apdat_.IsPushSoftLabel (2)) {
					return Pop ();
				}
			}
			SetSoftlabel();
			return true;
		}

		private void ScrollControl(int num, int showMax)
		{
			this.select_ = this.ScrollControl(num, showMax, this.select_);
		}

		private int ScrollControl(int num, int showMax, int value)
		{
			if (num <= 0)
			{
				return 0;
			}
			if (this.canvas_.CheckKeyRepeat(131072))
			{
				value = (value - 1 + num) % num;
			}
			else if (this.canvas_.CheckKeyRepeat(524288))
			{
				value = (value + 1) % num;
			}
			this.ScrollUpdate(num, showMax, value);
			return value;
		}

		public void ScrollUpdate(int num, int showMax)
		{
			this.ScrollUpdate(num, showMax, this.select_);
		}

		public void ScrollUpdate(int num, int showMax, int value)
		{
			if (num <= 0)
			{
				return;
			}
			if (value >= this.scrollValue_ + showMax)
			{
				this.scrollValue_ = value - (showMax - 1);
			}
			if (value < this.scrollValue_)
			{
				this.scrollValue_ = value;
			}
			while (this.scrollValue_ > 0 && num < this.scrollValue_ + showMax)
			{
				this.scrollValue_--;
			}
		}

		private void ScrollControlTable(int num, int showMax)
		{
			if (num <= 0)
			{
				this.select_ = 0;
			}
			else
			{
				int num2 = (num + showMax - 1) / showMax * showMax;
				int num3 = this.select_ % showMax;
				if (this.canvas_.CheckKeyRepeat(131072))
				{
					num3 = (num3 - 1 + showMax) % showMax;
				}
				else if (this.canvas_.CheckKeyRepeat(524288))
				{
					num3 = (num3 + 1) % showMax;
				}
				else if (this.canvas_.CheckKeyRepeat(65536))
				{
					this.select_ = (this.select_ - showMax + num2) % num2;
				}
				else if (this.canvas_.CheckKeyRepeat(262144))
				{
					this.select_ = (this.select_ + showMax) % num2;
				}
				this.select_ = this.select_ / showMax * showMax + num3;
			}
			this.ScrollUpdateTable(num, showMax);
		}

		public void ScrollUpdateTable(int num, int showMax)
		{
			if (num <= 0)
			{
				this.page_ = 0;
				return;
			}
			this.page_ = this.select_ / showMax;
		}

		private void DrawScroll(Graphics g, int[] wnd, int num, int showMax, int expand, int selectValueType)
		{
			surface.GameView.AddTouch(g, 12, wnd[MyFormBase.WNDRET_BOX_RIGHT] + 2, wnd[MyFormBase.WNDRET_BOX_TOP] + 1, 3, wnd[MyFormBase.WNDRET_BOX_BOTTOM] - wnd[MyFormBase.WNDRET_BOX_TOP] - 2 + expand, 262144, bririlin.unity.surface.TouchOption.Create(new int[]
			{
				num,
				showMax,
				selectValueType
			}));
		}

		private void DrawScroll(Graphics g, int[] wnd, int num, int showMax, int expand, int value, int selectValueType)
		{
			surface.GameView.AddTouch(g, 12, wnd[MyFormBase.WNDRET_BOX_RIGHT] + 2, wnd[MyFormBase.WNDRET_BOX_TOP] + 1, 3, wnd[MyFormBase.WNDRET_BOX_BOTTOM] - wnd[MyFormBase.WNDRET_BOX_TOP] - 2 + expand, 262144, bririlin.unity.surface.TouchOption.Create(new int[]
			{
				num,
				showMax,
				selectValueType
			}));
		}
		private void AddMenu(int menuId, int state)
		{
			if (this.menus_ == null)
			{
				this.menus_ = new int[0][];
			}
			int[][] array = new int[this.menus_.Length + 1][];
			if (this.menus_.Length > 0)
			{
				JSystem.Arraycopy(this.menus_, 0, array, 0, this.menus_.Length);
			}
			array[array.Length - 1] = new int[]
			{

				menuId,
				state
			};
			this.menus_ = array;
		}
		private void DrawMenu(Graphics g, int type)
		{
			this.DrawMenu(g, type, true);
		}
		
		private void DrawMenu(Graphics g, int type, bool cursor)
		{
			int num = this.menuHeight_ - 1;
			int num2 = num * this.menus_.Length + 3;
			int num3 = SubForm.MENU_WIDTH[type];
			int num4 = 0;
			int num5 = 0;
			if (g.GetOriginX() + num3 > this.view_.GetGameWidth())
			{
				num4 = this.view_.GetGameWidth() - num3 - g.GetOriginX();
			}
			if (g.GetOriginY() + num2 > this.view_.GetGameHeight())
			{
				num5 = this.view_.GetGameHeight() - num2 - g.GetOriginY();
			}
			g.SetColor(Graphics.GetColorOfRGB(32, 32, 32));
			g.DrawRect((float)num4, (float)num5, (float)(num3 * this.frame_ / 3), (float)(num2 * this.frame_ / 3));
			g.SetColor(Graphics.GetColorOfRGB(149, 76, 11));
			g.DrawRect((float)num4, (float)num5, (float)((num3 - 1) * this.frame_ / 3), (float)((num2 - 1) * this.frame_ / 3));
			g.SetColor(Graphics.GetColorOfRGB(87, 44, 23));
			g.DrawRect((float)num4, (float)num5, (float)((num3 - 1) * this.frame_ / 3), 0f);
			for (int i = 0; i < this.menus_.Length; i++)
			{
				int[] array = this.menus_[i];
				int num6 = 1000 * this.frame_ / 3;
				int num7 = type * 2;
				if (i == this.select_)
				{
					num7++;
				}
				this.apdat_.DrawSeb(g, num4 + 1, num5 + 1 + num * i, this.apdat_.resCom_.seb[26], this.apdat_.resCom_.img, num7, num6, num6, -1, this.menuHeight_);
				int num8 = num4 + 10;
				if (type == 0)
				{
					num8 += 10;
				}
				int num9 = num5 + 5 + num * i;
				if (this.menuHeight_ == 24)
				{
					num9--;
				}
				int num10 = 0;
				int sy = num9 + 3;
				string text = LT(SubForm.MENU_STR[array[0]]).Trim();
				if (this.type_ == 2)
				{
					int num11 = 0;
					int num12 = array[0];
					if (num12 == 10)
					{
						num11 = 1;
					}
					if (num12 == 0)
					{
						num11 = 5;
					}
					if (num12 == 11)
					{
						num11 = 0;
					}
					if (num12 == 12)
					{
						num11 = 2;
					}
					if (num12 == 18)
					{
						num11 = 4;
					}
					if (num12 == 19)
					{
						num11 = 3;
					}
					if (num12 == 25)
					{
						num11 = 6;
					}
					if (GameDefines.ADMOB_ENABLE && num12 == 36)
					{
						num11 = 7;
					}
					if (this.menuHeight_ == 26)
					{
						g.DrawScaledImage(this.apdat_.resCom_.img[21], num8 - 16, num9, 19f, 19f, num11 * 16, 0, 16, 16);
					}
					else
					{
						g.DrawScaledImage(this.apdat_.resCom_.img[21], num8 - 16, num9, 17f, 17f, num11 * 16, 0, 16, 16);
					}
					num10 = num4 + num3 / 2 + 9;
					surface.GameView.AddTouch(g, 8, num4, num5 + num * i, num3, num, 131072 | i);
				}
				else
				{
					if (this.type_ == 16)
					{
						num10 = num8 - 4;
					}
					else
					{
						num10 = num8;
					}
					if (!MyFormBase.Jp())
					{
						num10 -= 3;
					}
					if (!MyFormBase.Jp() && this.type_ == 16)
					{
						num10 += 3;
					}
					surface.GameView.AddTouch(g, 9, num4, num5 + num * i, num3, num, 131072 | i);
				}
				if (i == this.select_)
				{
					sy--;
				}
				if (array[1] == 0)
				{
					g.SetColor(Graphics.GetColorOfRGB(128, 128, 128));
				}
				else if (i != this.select_)
				{
					g.SetColor(Graphics.GetColorOfRGB(182, 196, 170));
				}
				else
				{
					g.SetColor(Graphics.GetColorOfRGB(6, 11, 22));
				}
				if (this.type_ == 2)
				{
					g.DrawString(text, (float)num10, (float)sy, 2);
				}
				else
				{
					g.DrawString(text, (float)num10, (float)sy);
				}
				int num13 = array[0];
				bool flag = false;
				if (num13 == 11)
				{
					for (int j = 0; j < this.apdat_.chipModels_.Length; j++)
					{
						if (this.apdat_.chipModels_[j] != null && this.apdat_.chipModels_[j].new_)
						{
							flag = true;
							break;
						}
					}
				}
				if (num13 == 19)
				{
					for (int k = 0; k < this.apdat_.itemData_.Length; k++)
					{
						ItemData itemData = this.apdat_.itemData_[k];
						if (itemData != null && itemData.state_ == 1)
						{
							if (itemData.labTimeMax_ != -1)
							{
								if (this.apdat_.itemData_[k].new_)
								{
									flag = true;
									break;
								}
							}
						}
					}
				}
				if (num13 == 18)
				{
					for (int l = 0; l < this.apdat_.itemData_.Length; l++)
					{
						ItemData itemData = this.apdat_.itemData_[l];
						if (itemData != null && itemData.state_ == 3 && itemData.Check(8))
						{
							if (itemData.saleNum_ > 0 || itemData.infinitySale_)
							{
								if (this.apdat_.itemData_[l].new_)
								{
									flag = true;
									break;
								}
							}
						}
					}
				}
				if (num13 == 25)
				{
					for (int m = 0; m < 4; m++)
					{
						if (apdat_.save_.ints[42 + m] == 1)
						{
							flag = true;
							break;
						}
					}
				}
				if (flag)
				{
					this.apdat_.resCom_.DrawSeb(g, (float)(num8 - 18), (float)(num9 - 1), 28);
				}
				if (i == this.select_)
				{
					if (cursor && this.apdat_.IsTopForm(this))
					{
						int num14 = 0;
						if (type == 2)
						{
							num14 = 3;
						}
						if (num4 < 120)
						{
							this.apdat_.resCom_.seb[10].Draw(g, (float)(num4 + 1 + num3 + 1 + num14), (float)(num5 + 5 + num * i + 8), this.apdat_.resCom_.img, -1);
						}
						else
						{
							this.apdat_.resCom_.seb[11].Draw(g, (float)(num4 - 2), (float)(num5 + 5 + num * i + 8), this.apdat_.resCom_.img, -1);
						}
					}
				}
			}
		}
		private int[] FrameMenu()
		{
			return this.FrameMenu(-1);
		}
		private int[] FrameMenu(int backResult)
		{
			this.menuFrameDecimal_ += 20f / this.formMan_.GetFps();
			this.frame_ += AppData.ClampMin((int)this.menuFrameDecimal_, 1);
			this.menuFrameDecimal_ -= (float)((int)this.menuFrameDecimal_);
			if (this.frame_ > 3)
			{
				this.frame_ = 3;
			}
			this.formMan_.DrawAllForms();
			if (this.canvas_.CheckKeyRepeat(131072))
			{
				this.select_ = (this.select_ + this.menus_.Length - 1) % this.menus_.Length;
			}
			if (this.canvas_.CheckKeyRepeat(524288))
			{
				this.select_ = (this.select_ + 1) % this.menus_.Length;
			}
			bool flag = false;
			if (this.type_ == 2)
			{
				flag = true;
			}
			else
			{
				int formIndex = this.formMan_.GetFormIndex(this);
				if (formIndex > 0)
				{
					FormBase form = this.formMan_.GetForm(formIndex - 1);
					if (form.GetId() == 5 && ((SubForm)form).type_ == 2)
					{
						flag = true;
					}
				}
			}
			if (this.canvas_.CheckKeyPulse(1048576) || (flag && this.canvas_.CheckKeyPulse(262144)))
			{
				this.frame_ = 3;
                this.formMan_.DrawAllForms();
                return this.menus_[this.select_];
			}
			if (this.apdat_.IsPushSoftLabel(2) || (flag && this.canvas_.CheckKeyPulse(65536)))
			{
				this.result_ = backResult;
				this.Pop();
			}
			else if (apdat_.IsPushSoftLabel(5))
			{
				Canvas.OpenBrowser(GameDefines.URL_SITE);
			}
			return null;
		}
	}
}
