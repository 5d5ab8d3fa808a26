/*
 * Runs the per-update input and state logic for many SubForm window kinds, chosen by type_, and
 * holds the scrolling, table-paging and popup-menu helpers those windows share.
 * UpdateVillageWindows reads keys from canvas_ and soft labels from apdat_, advances per-window
 * state kept in mode_, frame_ and value1_, and edits game data such as characters, items and save_
 * ints. It returns the result of Push or Pop when it opens or closes a form; otherwise it
 * refreshes soft labels and returns true. ScrollControl and ScrollUpdate keep select_ and
 * scrollValue_ consistent so the cursor stays inside a visible window of showMax rows. AddMenu
 * builds menus_, FrameMenu animates and steers it each update, and DrawMenu renders it from the
 * same frame_ and select_.
 */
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
		/// <summary>
		/// Each type_ branch gives its own meaning to mode_, frame_, value1_, list1_ and qlist1_;
		/// any path that does not Push or Pop falls through to SetSoftlabel and returns true.
		/// </summary>
		private bool UpdateVillageWindows()
		{
			if (type_ == 33) {
				// Every change in this branch goes to the first lord record.
				LordData lordData = apdat_.lordData_ [0];
				if (mode_ == 0) {
					frame_++;
					if (canvas_.CheckKeyRepeat (Key.UP)) {
						// Adding list1_.Length before the modulo keeps the index non-negative, so
						// UP from 0 wraps to the last entry; e.g. with 4 entries, (0 - 1 + 4) % 4
						// = 3.
						select_ = (select_ - 1 + list1_.Length) % list1_.Length;
					}
					else if (canvas_.CheckKeyRepeat (Key.DOWN)) {
						select_ = (select_ + 1 + list1_.Length) % list1_.Length;
					}
					if (canvas_.CheckKeyPulse (Key.SELECT)) {
						// The upgrade runs only when the save_ int at 28 plus the selected type is
						// 1 and that type's max power is below the lord's limit; otherwise SELECT
						// does nothing.
						if (apdat_.save_.ints [28 + list1_ [select_]] == 1 && lordData.GetSoldierPowerMax (list1_ [select_]) < lordData.GetSoldierPowerMaxLimit ()) {
							int cost = lordData.GetSoldierUpCost (list1_ [select_]);
							// Money is checked before SubMoney, so a shortfall leaves every value
							// unchanged and only pushes a message dialog.
							if (!apdat_.CheckMoney (cost)) {
								return Push (MakeDialog ("お金が足りません"));
							}
							apdat_.SubMoney (cost, 1);
							frame_ = 0;
							mode_ = 1;
							// Clears the four save_ ints from 42 to 45; DrawMenu reads the same
							// range to decide whether menu 25 shows its marker.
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
						// Soft label 15 runs event 141 plus the selected entry's id.
						apdat_.ExecEvent (141 + list1_ [select_]);
					}
				}
				else if (mode_ == 1) {
					// Mode 1 is a fixed 80-update wait, after which mode 2 starts with value1_ set
					// to 20 pending points.
					frame_++;
					if (frame_ >= 80) {
						mode_ = 2;
						frame_ = 0;
						value1_ = 20;
						apdat_.PlaySe (7);
					}
				}
				else if (mode_ == 2) {
					int soldierType = list1_ [select_];
					frame_++;
					// After 30 updates, one point is moved into soldierAddition_ per update until
					// value1_ reaches 0, so the 20 points take 20 more updates.
					if (frame_ >= 30 && value1_ > 0) {
						value1_--;
						lordData.soldierAddition_ [soldierType]++;
					}
					// SELECT is ignored until every point has been added; it then counts the
					// upgrade and returns to mode 0 for another pick.
					if (value1_ <= 0 && canvas_.CheckKeyPulse (Key.SELECT)) {
						mode_ = 0;
						frame_ = 0;
						lordData.soldierUpCount_ [soldierType]++;
						// The world view is rebuilt and all forms redrawn only when the game is in
						// world mode.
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
					// Each pass moves a fifth of every row's pending amount, at least 1, from
					// column 1 to column 0 of qlist1_; e.g. 23 pending moves 4, leaving 19, then
					// 3. When no row has anything left, done stays true and the level rises
					// exactly once.
					if (value1_ == 0 && frame_ >= 30) {
						bool done = true;
						for (int i = 0; i < qlist1_.Length; i++) {
							if (qlist1_ [i] [1] > 0) {
								int step = AppData.ClampMin (qlist1_ [i] [1] / 5, 1);
								qlist1_ [i] [1] -= step;
								qlist1_ [i] [0] += step;
								done = false;
							}
						}
						if (done) {
							value1_ = 1;
							frame_ = 0;
							chara_.level_++;
						}
					}
					// frame_ also advances at the top of mode 2, so this 12-frame pause lasts
					// about 6 updates before value1_ becomes 2 and seb[48] restarts from frame 0.
					if (value1_ == 1) {
						frame_++;
						if (frame_ >= 12) {
							value1_ = 2;
							frame_ = 0;
							apdat_.resCom_.seb [48].SetCurFrame (0);
						}
					}
					// On SELECT, column 3 of row j of qlist1_ is added to the status at
					// Character.MAIN_STATUS[j], and a pending skill, if any, replaces the
					// character's skill.
					if (value1_ == 2 && canvas_.CheckKeyPulse (Key.SELECT)) {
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
				// A returned copy-source chooser reports -1 until something is picked. The
				// resident name textAry_[2] is replaced only if it still equals the old
				// character's name, so a name the player typed is kept. The dialog reference is
				// dropped in either case.
				if (dialog_ != null) {
					if (dialog_.result_ != -1) {
						Character oldChara = apdat_.characters_ [list1_ [value1_]];
						value1_ = dialog_.result_;
						Character newChara = apdat_.characters_ [list1_ [value1_]];
						if (oldChara != newChara && textAry_ [2].Equals (oldChara.name_)) {
							textAry_ [2] = newChara.name_;
						}
						dialog_ = null;
					}
					dialog_ = null;
				}
				// With an empty list1_ there are 3 rows: village name, family name, start.
				// Otherwise there are 5 rows, with resident name at 2, copy source at 3 and start
				// at 4. An index left at -1 never matches select_.
				int villageNameIndex = 0;
				int familyNameIndex = 1;
				int startIndex = 2;
				int residentNameIndex = -1;
				int copySourceIndex = -1;
				int itemCount = 3;
				if (list1_.Length > 0) {
					residentNameIndex = 2;
					copySourceIndex = 3;
					startIndex = 4;
					itemCount = 5;
				}
				if (canvas_.CheckKeyRepeat (Key.UP)) {
					select_ = (select_ - 1 + itemCount) % itemCount;
				}
				else if (canvas_.CheckKeyRepeat (Key.DOWN)) {
					select_ = (select_ + 1 + itemCount) % itemCount;
				}
				if (canvas_.CheckKeyPulse (Key.SELECT)) {
					if (select_ == villageNameIndex || select_ == familyNameIndex || select_ == residentNameIndex) {
						SetSoftLabel ("", "", null, null);
						canvas_.UpdateSoftLabel ();
						// The third MainPanel argument is 14 for both name rows and 12 for the
						// resident name.
						int initialCharNum = 14;
						int textIndex = 0;
						string s = "里の名前";
						if (select_ == familyNameIndex) {
							textIndex = 1;
							s = "家の苗字";
						}
						if (select_ == residentNameIndex) {
							textIndex = 2;
							s = "村人の名前";
							initialCharNum = 12;
						}
						// The callback stores a non-null name in textAry_ only if the ban-word
						// check passes; a flagged name pushes a dialog and keeps the old text. The
						// finally block restores soft labels and redraws even if showing the panel
						// throws.
						try {
							MainPanel mainPanel = new MainPanel (LT (s), textAry_ [textIndex], initialCharNum);
							mainPanel.Show (canvas_, delegate(string name) {
								if (name != null) {
									StreamingData instance = StreamingData.GetInstance ();
									if (instance.CheckIfHaveBanWord (name)) {
										Push (MakeDialog ("不可使用禁用词，请重试"));
										return;
									}
									textAry_ [textIndex] = name;
								}
							});
						} finally {
							SetSoftlabel ();
							formMan_.DrawAllForms ();
						}
						return true;
					}
					if (select_ == copySourceIndex) {
						// The chooser gets the same list1_ with value1_ preselected; its result_
						// is read at the top of this branch on later updates.
						dialog_ = new SubForm (TYPE_TAKECHARA);
						dialog_.list1_ = list1_;
						dialog_.select_ = value1_;
						return Push (dialog_);
					}
					if (select_ == startIndex) {
						// Start closes with Pop(1), while soft label 2 closes with Pop() and no
						// argument.
						return Pop (1);
					}
				}
				if (apdat_.IsPushSoftLabel (2)) {
					return Pop ();
				}
			}
			else if (type_ == 36) {
				if (canvas_.CheckKeyRepeat (Key.UP)) {
					select_ = (select_ - 1 + list1_.Length) % list1_.Length;
				}
				else if (canvas_.CheckKeyRepeat (Key.DOWN)) {
					select_ = (select_ + 1 + list1_.Length) % list1_.Length;
				}
				int itemId = list1_ [select_];
				if (canvas_.CheckKeyRepeat (Key.LEFT) || canvas_.CheckKeyRepeat (Key.RIGHT) || canvas_.CheckKeyPulse (Key.SELECT)) {
					// LEFT, RIGHT and SELECT all flip the save_ int at 35 plus the item id between
					// 0 and 1.
					apdat_.save_.ints [35 + itemId] = (apdat_.save_.ints [35 + itemId] + 1) % 2;
				}
				if (apdat_.IsPushSoftLabel (2)) {
					return Pop ();
				}
			}
			else if (type_ == TYPE_FORMATION) {
				int move = 0;
				if (canvas_.CheckKeyRepeat (Key.UP)) {
					move = -1;
				}
				else if (canvas_.CheckKeyRepeat (Key.DOWN)) {
					move = 1;
				}
				if (move != 0) {
					// Steps in the chosen direction, wrapping, until it reaches an entry below
					// 1000, so entries of 1000 or more are skipped. The loop ends only if list1_
					// holds at least one such entry.
					for (;;) {
						select_ = (select_ + move + list1_.Length) % list1_.Length;
						if (list1_ [select_] < 1000) {
							break;
						}
					}
					ScrollUpdate (list1_.Length, 7);
					// Moving down onto index 1 puts the scroll back at the top.
					if (move == 1 && select_ == 1) {
						scrollValue_ = 0;
					}
				}
				// While select_ is inside the list, LEFT and RIGHT cycle the formation_ of the
				// character there through 0, 1 and 2; SELECT closes the form only when select_ is
				// at or past the end.
				if (select_ < list1_.Length) {
					if (list1_ [select_] < 1000) {
						Character chara = apdat_.characters_ [list1_ [select_]];
						if (canvas_.CheckKeyRepeat (Key.LEFT)) {
							chara.formation_ = (chara.formation_ - 1 + 3) % 3;
						}
						else if (canvas_.CheckKeyRepeat (Key.RIGHT)) {
							chara.formation_ = (chara.formation_ + 1 + 3) % 3;
						}
					}
				}
				else if (canvas_.CheckKeyPulse (Key.SELECT)) {
					return Pop ();
				}
				if (apdat_.IsPushSoftLabel (2)) {
					return Pop ();
				}
			}
			else if (type_ == TYPE_EQUIP) {
				// Handles a returned child form. After an animal viewer, select_ moves to the
				// first item on this page whose special equip matches the animal the viewer ended
				// on. After a confirmation with result 0, the item is bought and equipped.
				if (dialog_ != null) {
					if (dialog_.type_ == TYPE_ANIMAL) {
						int animalId = dialog_.list1_ [dialog_.page_];
						for (int k = 0; k < qlist1_ [page_].Length; k++) {
							ItemData item = apdat_.itemData_ [qlist1_ [page_] [k]];
							if (item.category_ == 4 && item.equipSpecial_ [0] == 1 && item.equipSpecial_ [1] == animalId) {
								select_ = k;
								ScrollUpdate (qlist1_ [page_].Length, 6);
								break;
							}
						}
					}
					else if (dialog_.result_ == 0) {
						// Buying adds to both buyNum_ and stock_ and raises the price before
						// equipping, so the equipped item has stock.
						int id = qlist1_ [page_] [select_];
						ItemData item = apdat_.itemData_ [id];
						item.buyNum_++;
						item.stock_++;
						apdat_.SubMoney (item.price_, 3);
						item.RaisePrice ();
						chara_.SetEquip (page_, item.id_);
						return Pop ();
					}
					dialog_ = null;
				}
				// Moving the cursor hides the message text_; otherwise a shown message clears
				// after value1_, reset to 0 on SELECT, counts to 20.
				int lastSelect = select_;
				ScrollControl (qlist1_ [page_].Length, 6);
				if (lastSelect != select_) {
					text_ = null;
				}
				if (text_ != null) {
					if ((value1_ = value1_ + 1) >= 20) {
						text_ = null;
					}
				}
				// LEFT and RIGHT switch equipment-slot pages. On a change the cursor jumps to the
				// character's current equip in that slot, or to row 0 with scroll at the top if it
				// is not listed.
				int lastPage = page_;
				if (canvas_.CheckKeyRepeat (Key.LEFT)) {
					page_ = (page_ - 1 + qlist1_.Length) % qlist1_.Length;
				}
				else if (canvas_.CheckKeyRepeat (Key.RIGHT)) {
					page_ = (page_ + 1 + qlist1_.Length) % qlist1_.Length;
				}
				if (lastPage != page_) {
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
				if (canvas_.CheckKeyPulse (Key.SELECT)) {
					text_ = null;
					value1_ = 0;
					if (qlist1_ [page_].Length == 0) {
						return Pop ();
					}
					if (qlist1_ [page_].Length > 0) {
						int itemId = qlist1_ [page_] [select_];
						// An entry of -1 stands for an empty slot and skips the checks. Gender 0
						// needs term 4 and gender 1 needs term 8; a failed check shows a message
						// and keeps the window open.
						if (itemId != -1) {
							ItemData item = apdat_.itemData_ [itemId];
							if (chara_.gender_ == 0 && !item.CheckEquipTerm (4)) {
								text_ = "この装備は女性専用です";
							}
							if (chara_.gender_ == 1 && !item.CheckEquipTerm (8)) {
								text_ = "この装備は男性専用です";
							}
							if (text_ != null) {
								return true;
							}
						}
						// Picking what is already equipped clears the slot and stays open.
						// Otherwise an entry of -1 or an item in stock is equipped and the window
						// closes.
						if (chara_.equip_ [page_] == itemId) {
							chara_.SetEquip (page_, -1);
						} else {
							if (itemId == -1 || apdat_.itemData_ [itemId].stock_ > 0) {
								chara_.SetEquip (page_, itemId);
								return Pop ();
							}
							// An out-of-stock item that is on sale, either with saleNum_ above 0
							// or infinitySale_, pushes a yes/no prompt naming it, or a money
							// message if funds are short.
							if (itemId != -1 && apdat_.itemData_ [itemId].stock_ == 0) {
								ItemData item = apdat_.itemData_ [itemId];
								if (item.state_ == 3 && item.Check (8) && (item.saleNum_ > 0 || item.infinitySale_)) {
									if (!apdat_.CheckMoney (item.price_)) {
										return Push ("お金が足りません");
									}
									return Push (MyFormBase.LT ("<0>を<br>購入して装備します", item.name_), BUTTONSTR_HAI_IIE);
								}
								int wearers = 0;
								for (int l = 0; l < apdat_.characters_.Length; l++) {
									if (apdat_.characters_ [l].CheckVillage () && apdat_.characters_ [l].equip_ [page_] == itemId) {
										wearers++;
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
					// Soft label 7 on an animal-linked item, category 4 with equipSpecial_[0] set
					// to 1, opens an animal viewer for equipSpecial_[1]; its return is handled at
					// the top of this branch.
					if (apdat_.IsPushSoftLabel (7)) {
						int itemId = qlist1_ [page_] [select_];
						if (itemId != -1) {
							ItemData item = apdat_.itemData_ [itemId];
							if (item.category_ == 4 && item.equipSpecial_ [0] == 1) {
								dialog_ = new SubForm (TYPE_ANIMAL);
								dialog_.arg1_ = 1;
								dialog_.arg2_ = item.equipSpecial_ [1];
								return Push (dialog_);
							}
						}
					}
				}
			}
			else if (type_ == TYPE_VILLAGE) {
				if (canvas_.CheckKeyRepeat (Key.LEFT)) {
					page_ = (page_ - 1 + 1) % 1;
				}
				else if (canvas_.CheckKeyRepeat (Key.RIGHT)) {
					page_ = (page_ + 1 + 1) % 1;
				}
				if (canvas_.CheckKeyPulse (Key.SELECT)) {
					// SELECT opens the upkeep window above this one.
					SubForm form = new SubForm (TYPE_UPKEEP);
					return Push (form);
				}
				else if (apdat_.IsPushSoftLabel (2)) {
					return Pop ();
				}
			}
			else if (type_ == TYPE_REPORT) {
				// frame_ cycles 0 to 19 for animation, and LEFT and RIGHT toggle between two
				// pages.
				frame_ = (frame_ + 1) % 20;
				if (canvas_.CheckKeyRepeat (Key.LEFT)) {
					page_ = (page_ - 1 + 2) % 2;
				}
				if (canvas_.CheckKeyRepeat (Key.RIGHT)) {
					page_ = (page_ + 1) % 2;
				}
				if (apdat_.IsPushSoftLabel (2)) {
					return Pop ();
				}
			}
			else if (type_ == TYPE_FACILITY_GROUP_LIST) {
				if (dialog_ != null) {
					// The facility list sets result_ to 1 after starting a catch, and that makes
					// this group list close as well.
					if (dialog_.result_ == 1) {
						return Pop ();
					}
					dialog_ = null;
				}
				frame_ = (frame_ + 1) % 20;

				ScrollControl (list1_.Length, 7);
				if (canvas_.CheckKeyPulse (Key.SELECT)) {
					if (list1_.Length > 0) {
						dialog_ = new SubForm (TYPE_FACILITY_LIST);
						dialog_.chipModel_ = null;
						// An entry of -1 opens the facility list with a null chipModel_.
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
				if (canvas_.CheckKeyRepeat (Key.LEFT)) {
					page_ = (page_ - 1 + 2) % 2;
				}
				if (canvas_.CheckKeyRepeat (Key.RIGHT)) {
					page_ = (page_ + 1 + 2) % 2;
				}
				if (canvas_.CheckKeyPulse (Key.SELECT)) {
					// The chosen building's map chip is found by its row yi_ and column xi_ and
					// passed to StartCatch, and result_ 1 tells the group list to close too.
					Building building = (Building)ary1_.ElementAt (select_);
					apdat_.frmGame_.StartCatch (apdat_.map_.mapchips_ [building.mapchip_.yi_] [building.mapchip_.xi_]);
					result_ = 1;
					return Pop ();
				}
				else if (apdat_.IsPushSoftLabel (2)) {
					return Pop ();
				}
			}
			else if (type_ == TYPE_UPKEEP) {
				frame_ = (frame_ + 1) % 20;
				if (canvas_.CheckKeyRepeat (Key.UP)) {
					// The upkeep window only scrolls, clamping scrollValue_ to 0 through Size
					// minus 7, so 7 rows fill the view.
					scrollValue_ = AppData.Clamp (scrollValue_ - 1, 0, ary1_.Size () - 7);
				}
				else if (canvas_.CheckKeyRepeat (Key.DOWN)) {
					scrollValue_ = AppData.Clamp (scrollValue_ + 1, 0, ary1_.Size () - 7);
				}
				else if (apdat_.IsPushSoftLabel (2)) {
					return Pop ();
				}
			}
			else if (type_ == TYPE_SORT_MENU) {
				// FrameMenu returns the chosen [menu id, state] row or null. Menu ids 26 to 34 map
				// to sort keys 0 to 8; any other id keeps key 0.
				int[] menu = FrameMenu ();
				if (menu != null) {
					int menuId = menu [0];
					int menuState = menu [1];
					int sortKey = 0;
					if (menuId == 26) {
						sortKey = 0;
					}
					else if (menuId == 27) {
						sortKey = 1;
					}
					else if (menuId == 28) {
						sortKey = 2;
					}
					else if (menuId == 29) {
						sortKey = 3;
					}
					else if (menuId == 30) {
						sortKey = 4;
					}
					else if (menuId == 31) {
						sortKey = 5;
					}
					else if (menuId == 32) {
						sortKey = 6;
					}
					else if (menuId == 33) {
						sortKey = 7;
					}
					else if (menuId == 34) {
						sortKey = 8;
					}
					// Bubble sort over list1_ that swaps selectList_ in step so the two stay
					// aligned. Direction 0 in list2_ sorts descending and 1 ascending; e.g. levels
					// 3 then 5 with direction 0 swap to 5 then 3.
					for (int i = 0; i < list1_.Length - 1; i++) {
						for (int j = list1_.Length - 1; j > i; j--) {
							Character chara1 = apdat_.characters_ [list1_ [j - 1]];
							Character chara2 = apdat_.characters_ [list1_ [j]];
							int v1 = 0;
							int v2 = 0;
							if (sortKey == 0) {
								v1 = chara1.level_;
								v2 = chara2.level_;
							}
							else if (sortKey == 1) {
								v1 = chara1.GetStatus (4);
								v2 = chara2.GetStatus (4);
							}
							else if (sortKey == 2) {
								v1 = chara1.GetStatus (5);
								v2 = chara2.GetStatus (5);
							}
							else if (sortKey == 3) {
								v1 = chara1.GetStatus (0);
								v2 = chara2.GetStatus (0);
							}
							else if (sortKey == 4) {
								v1 = chara1.GetStatus (1);
								v2 = chara2.GetStatus (1);
							}
							else if (sortKey == 5) {
								v1 = chara1.GetStatus (2);
								v2 = chara2.GetStatus (2);
							}
							else if (sortKey == 6) {
								v1 = chara1.GetStatus (3);
								v2 = chara2.GetStatus (3);
							}
							else if (sortKey == 7) {
								v1 = chara1.GetSoldierType ();
								v2 = chara2.GetSoldierType ();
							}
							else if (sortKey == 8) {
								SkillData skill1 = chara1.GetSkill ();
								SkillData skill2 = chara2.GetSkill ();
								// A character with no skill sorts as id 1000.
								v1 = ((skill1 != null) ? skill1.id_ : 1000);
								v2 = ((skill2 != null) ? skill2.id_ : 1000);
							}
							if ((list2_ [sortKey] == 0 && v1 < v2) || (list2_ [sortKey] == 1 && v1 > v2)) {
								AppData.ArrayChange (list1_, j - 1, j);
								if (selectList_ != null) {
									AppData.ArrayChange (selectList_, j - 1, j);
								}
							}
						}
					}
					// The used key's direction flips and every other key resets to 0, so choosing
					// the same key again reverses the order.
					for (int i = 0; i < list2_.Length; i++) {
						if (i == sortKey) {
							list2_ [i] = (list2_ [sortKey] + 1) % 2;
						}
						else {
							list2_ [i] = 0;
						}
					}
					formMan_.DrawAllForms ();
				}
				else if (canvas_.CheckKeyPulse (Key.LEFT) || canvas_.CheckKeyPulse (Key.RIGHT)) {
					return Pop ();
				}
			}
			else if (type_ == TYPE_ANIMAL) {
				// page_ cycles over list1_; the equipment window reads the animal id at page_
				// after this viewer closes.
				if (canvas_.CheckKeyRepeat (Key.LEFT)) {
					page_ = (page_ - 1 + list1_.Length) % list1_.Length;
				}
				else if (canvas_.CheckKeyRepeat (Key.RIGHT)) {
					page_ = (page_ + 1 + list1_.Length) % list1_.Length;
				}
				if (canvas_.CheckKeyPulse (Key.SELECT)) {
					return Pop ();
				}
				if (apdat_.IsPushSoftLabel (2)) {
					return Pop ();
				}
			}
			else if (type_ == TYPE_TRAVELER) {
				if (canvas_.CheckKeyPulse (Key.SELECT)) {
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

		/// <summary>
		/// Returns 0 when num is 0 or less. Otherwise UP and DOWN wrap value within 0 to num - 1,
		/// and scrollValue_ is adjusted to keep it visible.
		/// </summary>
		private int ScrollControl(int num, int showMax, int value)
		{
			if (num <= 0)
			{
				return 0;
			}
			if (this.canvas_.CheckKeyRepeat(Key.UP))
			{
				value = (value - 1 + num) % num;
			}
			else if (this.canvas_.CheckKeyRepeat(Key.DOWN))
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

		/// <summary>
		/// Keeps value inside the visible rows scrollValue_ to scrollValue_ + showMax - 1; e.g.
		/// showMax 7, scroll 0 and value 7 give scroll 1. The loop then pulls scroll back so the
		/// view does not run past the end; with num 5 and showMax 7 it drops to 0.
		/// </summary>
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

		/// <summary>
		/// Table layout stores select_ column by column, with showMax rows per column. UP and DOWN
		/// wrap the row inside its column. LEFT and RIGHT jump a whole column, wrapping over num
		/// rounded up to a multiple of showMax; e.g. num 10 and showMax 4 give total 12, so select_
		/// 9 plus RIGHT gives 1.
		/// </summary>
		private void ScrollControlTable(int num, int showMax)
		{
			if (num <= 0)
			{
				this.select_ = 0;
			}
			else
			{
				int total = (num + showMax - 1) / showMax * showMax;
				int row = this.select_ % showMax;
				if (this.canvas_.CheckKeyRepeat(Key.UP))
				{
					row = (row - 1 + showMax) % showMax;
				}
				else if (this.canvas_.CheckKeyRepeat(Key.DOWN))
				{
					row = (row + 1) % showMax;
				}
				else if (this.canvas_.CheckKeyRepeat(Key.LEFT))
				{
					this.select_ = (this.select_ - showMax + total) % total;
				}
				else if (this.canvas_.CheckKeyRepeat(Key.RIGHT))
				{
					this.select_ = (this.select_ + showMax) % total;
				}
				this.select_ = this.select_ / showMax * showMax + row;
			}
			this.ScrollUpdateTable(num, showMax);
		}

		/// <summary>
		/// page_ becomes the column index of select_, or 0 for an empty table.
		/// </summary>
		public void ScrollUpdateTable(int num, int showMax)
		{
			if (num <= 0)
			{
				this.page_ = 0;
				return;
			}
			this.page_ = this.select_ / showMax;
		}

		/// <summary>
		/// Adds a touch area 3 wide just right of the window box, as tall as the box minus 2 plus
		/// expand, carrying num, showMax and selectValueType.
		/// </summary>
		private void DrawScroll(Graphics g, int[] wnd, int num, int showMax, int expand, int selectValueType)
		{
			surface.GameView.AddTouch(g, 12, wnd[MyFormBase.WNDRET_BOX_RIGHT] + 2, wnd[MyFormBase.WNDRET_BOX_TOP] + 1, 3, wnd[MyFormBase.WNDRET_BOX_BOTTOM] - wnd[MyFormBase.WNDRET_BOX_TOP] - 2 + expand, 262144, bririlin.unity.surface.TouchOption.Create(new int[]
			{
				num,
				showMax,
				selectValueType
			}));
		}

		/// <summary>
		/// Adds the same touch area and data as the overload above.
		/// </summary>
		private void DrawScroll(Graphics g, int[] wnd, int num, int showMax, int expand, int value, int selectValueType)
		{
			surface.GameView.AddTouch(g, 12, wnd[MyFormBase.WNDRET_BOX_RIGHT] + 2, wnd[MyFormBase.WNDRET_BOX_TOP] + 1, 3, wnd[MyFormBase.WNDRET_BOX_BOTTOM] - wnd[MyFormBase.WNDRET_BOX_TOP] - 2 + expand, 262144, bririlin.unity.surface.TouchOption.Create(new int[]
			{
				num,
				showMax,
				selectValueType
			}));
		}
		/// <summary>
		/// Appends a [menuId, state] row by copying into an array one longer, so rows keep call
		/// order and select_ indexes them.
		/// </summary>
		private void AddMenu(int menuId, int state)
		{
			if (this.menus_ == null)
			{
				this.menus_ = new int[0][];
			}
			int[][] menus = new int[this.menus_.Length + 1][];
			if (this.menus_.Length > 0)
			{
				JSystem.Arraycopy(this.menus_, 0, menus, 0, this.menus_.Length);
			}
			menus[menus.Length - 1] = new int[]
			{

				menuId,
				state
			};
			this.menus_ = menus;
		}
		private void DrawMenu(Graphics g, int type)
		{
			this.DrawMenu(g, type, true);
		}
		
		/// <summary>
		/// Draws the menu growing with frame_, which FrameMenu caps at 3, so box sizes and sprite
		/// scale are frame_/3 of full. The box shifts left or up when the graphics origin would
		/// push it out of the game view.
		/// </summary>
		private void DrawMenu(Graphics g, int type, bool cursor)
		{
			int rowH = this.menuHeight_ - 1;
			int menuH = rowH * this.menus_.Length + 3;
			int menuW = SubForm.MENU_WIDTH[type];
			int left = 0;
			int top = 0;
			if (g.GetOriginX() + menuW > this.view_.GetGameWidth())
			{
				left = this.view_.GetGameWidth() - menuW - g.GetOriginX();
			}
			if (g.GetOriginY() + menuH > this.view_.GetGameHeight())
			{
				top = this.view_.GetGameHeight() - menuH - g.GetOriginY();
			}
			g.SetColor(Graphics.GetColorOfRGB(32, 32, 32));
			g.DrawRect(left, top, menuW * this.frame_ / 3, menuH * this.frame_ / 3);
			g.SetColor(Graphics.GetColorOfRGB(149, 76, 11));
			g.DrawRect(left, top, (menuW - 1) * this.frame_ / 3, (menuH - 1) * this.frame_ / 3);
			g.SetColor(Graphics.GetColorOfRGB(87, 44, 23));
			g.DrawRect(left, top, (menuW - 1) * this.frame_ / 3, 0f);
			for (int i = 0; i < this.menus_.Length; i++)
			{
				int[] menu = this.menus_[i];
				int scale = 1000 * this.frame_ / 3;
				// Each menu type has two sprite frames in seb[26], and the second marks the
				// selected row.
				int frame = type * 2;
				if (i == this.select_)
				{
					frame++;
				}
				this.apdat_.DrawSeb(g, left + 1, top + 1 + rowH * i, this.apdat_.resCom_.seb[26], this.apdat_.resCom_.img, frame, scale, scale, -1, this.menuHeight_);
				int textX = left + 10;
				if (type == 0)
				{
					textX += 10;
				}
				int textY = top + 5 + rowH * i;
				if (this.menuHeight_ == 24)
				{
					textY--;
				}
				int strX = 0;
				int sy = textY + 3;
				string text = LT(SubForm.MENU_STR[menu[0]]).Trim();
				// Form type 2 draws a per-id icon from 16-pixel cells of img[21] and uses the
				// anchored DrawString; other types draw plain text with small shifts for non-Jp
				// text and type 16.
				if (this.type_ == 2)
				{
					int icon = 0;
					int id = menu[0];
					if (id == 10)
					{
						icon = 1;
					}
					if (id == 0)
					{
						icon = 5;
					}
					if (id == 11)
					{
						icon = 0;
					}
					if (id == 12)
					{
						icon = 2;
					}
					if (id == 18)
					{
						icon = 4;
					}
					if (id == 19)
					{
						icon = 3;
					}
					if (id == 25)
					{
						icon = 6;
					}
					if (GameDefines.ADMOB_ENABLE && id == 36)
					{
						icon = 7;
					}
					if (this.menuHeight_ == 26)
					{
						g.DrawScaledImage(this.apdat_.resCom_.img[21], textX - 16, textY, 19f, 19f, icon * 16, 0, 16, 16);
					}
					else
					{
						g.DrawScaledImage(this.apdat_.resCom_.img[21], textX - 16, textY, 17f, 17f, icon * 16, 0, 16, 16);
					}
					strX = left + menuW / 2 + 9;
					surface.GameView.AddTouch(g, 8, left, top + rowH * i, menuW, rowH, 131072 | i);
				}
				else
				{
					if (this.type_ == 16)
					{
						strX = textX - 4;
					}
					else
					{
						strX = textX;
					}
					if (!MyFormBase.Jp())
					{
						strX -= 3;
					}
					if (!MyFormBase.Jp() && this.type_ == 16)
					{
						strX += 3;
					}
					surface.GameView.AddTouch(g, 9, left, top + rowH * i, menuW, rowH, 131072 | i);
				}
				if (i == this.select_)
				{
					sy--;
				}
				// A row with state 0 is grey; other rows use a light colour, or a dark one when
				// selected.
				if (menu[1] == 0)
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
					g.DrawString(text, strX, sy, 2);
				}
				else
				{
					g.DrawString(text, strX, sy);
				}
				int menuId = menu[0];
				bool hasNew = false;
				// Menu 11 is marked when any chip model is new. Menu 19 is marked by a new state-1
				// item whose labTimeMax_ is not -1, and menu 18 by a new state-3 item on sale that
				// passes Check(8). Menu 25 is marked when any save_ int from 42 to 45 equals 1.
				if (menuId == 11)
				{
					for (int j = 0; j < this.apdat_.chipModels_.Length; j++)
					{
						if (this.apdat_.chipModels_[j] != null && this.apdat_.chipModels_[j].new_)
						{
							hasNew = true;
							break;
						}
					}
				}
				if (menuId == 19)
				{
					for (int k = 0; k < this.apdat_.itemData_.Length; k++)
					{
						ItemData item = this.apdat_.itemData_[k];
						if (item != null && item.state_ == 1)
						{
							if (item.labTimeMax_ != -1)
							{
								if (this.apdat_.itemData_[k].new_)
								{
									hasNew = true;
									break;
								}
							}
						}
					}
				}
				if (menuId == 18)
				{
					for (int l = 0; l < this.apdat_.itemData_.Length; l++)
					{
						ItemData item = this.apdat_.itemData_[l];
						if (item != null && item.state_ == 3 && item.Check(8))
						{
							if (item.saleNum_ > 0 || item.infinitySale_)
							{
								if (this.apdat_.itemData_[l].new_)
								{
									hasNew = true;
									break;
								}
							}
						}
					}
				}
				if (menuId == 25)
				{
					for (int m = 0; m < 4; m++)
					{
						if (apdat_.save_.ints[42 + m] == 1)
						{
							hasNew = true;
							break;
						}
					}
				}
				if (hasNew)
				{
					this.apdat_.resCom_.DrawSeb(g, textX - 18, textY - 1, 28);
				}
				if (i == this.select_)
				{
					// The cursor is drawn only when this form is on top, to the right of the menu
					// when left is below 120 and to its left otherwise.
					if (cursor && this.apdat_.IsTopForm(this))
					{
						int dx = 0;
						if (type == 2)
						{
							dx = 3;
						}
						if (left < 120)
						{
							this.apdat_.resCom_.seb[10].Draw(g, left + 1 + menuW + 1 + dx, top + 5 + rowH * i + 8, this.apdat_.resCom_.img, -1);
						}
						else
						{
							this.apdat_.resCom_.seb[11].Draw(g, left - 2, top + 5 + rowH * i + 8, this.apdat_.resCom_.img, -1);
						}
					}
				}
			}
		}
		private int[] FrameMenu()
		{
			return this.FrameMenu(-1);
		}
		/// <summary>
		/// frame_ gains at least 1 per call, more when 20/fps builds whole steps in
		/// menuFrameDecimal_; e.g. at fps 10 it gains 2 per call. It is capped at 3 for DrawMenu's
		/// grow animation.
		/// </summary>
		private int[] FrameMenu(int backResult)
		{
			this.menuFrameDecimal_ += 20f / this.formMan_.GetFps();
			this.frame_ += AppData.ClampMin((int)this.menuFrameDecimal_, 1);
			this.menuFrameDecimal_ -= (int)this.menuFrameDecimal_;
			if (this.frame_ > 3)
			{
				this.frame_ = 3;
			}
			this.formMan_.DrawAllForms();
			if (this.canvas_.CheckKeyRepeat(Key.UP))
			{
				this.select_ = (this.select_ + this.menus_.Length - 1) % this.menus_.Length;
			}
			if (this.canvas_.CheckKeyRepeat(Key.DOWN))
			{
				this.select_ = (this.select_ + 1) % this.menus_.Length;
			}
			// For a type-2 form, or one directly above a type-2 SubForm whose id is 5, RIGHT also
			// confirms and LEFT also backs out.
			bool fromMainMenu = false;
			if (this.type_ == 2)
			{
				fromMainMenu = true;
			}
			else
			{
				int formIndex = this.formMan_.GetFormIndex(this);
				if (formIndex > 0)
				{
					FormBase form = this.formMan_.GetForm(formIndex - 1);
					if (form.GetId() == 5 && ((SubForm)form).type_ == 2)
					{
						fromMainMenu = true;
					}
				}
			}
			if (this.canvas_.CheckKeyPulse(Key.SELECT) || (fromMainMenu && this.canvas_.CheckKeyPulse(Key.RIGHT)))
			{
				this.frame_ = 3;
                this.formMan_.DrawAllForms();
                // Returns the selected row of menus_ itself, holding menu id then state.
                return this.menus_[this.select_];
			}
			if (this.apdat_.IsPushSoftLabel(2) || (fromMainMenu && this.canvas_.CheckKeyPulse(Key.LEFT)))
			{
				// Backing out stores backResult in result_ for the form below and returns null.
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
