/*
 * Draws SubForm's information windows, one per value of type_: a territory, one villager's tabs,
 * villager lists, battle-force selection, an animated notice that something is newly available, a
 * faction's forces and rewards, a shop list, and the battle-participant layout. Any other type_
 * goes to DrawVillageWindows. Each branch reads state already set on the form (page_, select_,
 * tab_, tabs_, list1_, scrollValue_, frame_, lordData_ and others) and the shared AppData. It lays
 * out positions from the rectangle array DrawWindow returns and registers touch areas with
 * GameView.AddTouch under numeric ids. Drawing also changes state: the notice branch advances
 * frame_, the shop counts new items into list2_, and the force views write into Fighter objects
 * and z-sort list 0.
 */
using java.util;
using bririlin;
using bririlin.unity;
using bririlin.unity.graph;
using bririlin.unity.ui;
using bririlin.unity.util;
using data;
using game;
using main;
using battle;
using bririlin.unity.surface;


namespace form {
public partial class SubForm : MyFormBase {

	private void DrawInfoWindows(Graphics g) {
		// Territory window. Flag 32 of territoryData_ picks one of two layouts: exchange for a
		// deed, or take the land in battle. The header, the bottom row and the footer repeat the
		// same test, so all three always show the same layout.
		if (type_ == 20) {
			int[] wnd = DrawWindow(g, 218, 156, "土地の情報", 8, 24, 21, WNDFLAG_BOX);
			int x = wnd[WNDRET_BOX_LEFT] + 10;
			int y = GetBoxHeaderY(wnd[WNDRET_BOX_TOP]);

			var ruler = apdat_.characters_[territoryData_.ruler_];

			y = GetBoxHeaderY(wnd[WNDRET_BOX_TOP]);
			g.SetColor(60, 100, 200);
			if (!territoryData_.Check(32)) {
				g.DrawString("土地の権利証と交換出来ます", 120, y, 2);
			} else {
				g.DrawString("戦闘に勝利すると領地が獲得可能", 120, y, 2);
			}

			y = wnd[WNDRET_BOX_TOP] + 11;
			int x2 = x + 60;
			int y2 = y + 2;
			// X of the value column: halfway between 24 px past the label and the box's right
			// edge. For example, with x2 = 80 and a box right of 220 it is 104 + (220 - 104) / 2 =
			// 162.
			int right = x2 + 24 + (wnd[WNDRET_BOX_RIGHT] - (x2 + 24)) / 2;

			g.SetColor(60, 100, 200);
			g.DrawString(LF("10,,+1"), "地名", x2, y2);
			g.SetColor(30, 30, 30);
			g.DrawString(LF("10,,+1"), territoryData_.name_, right, y2, 2);
			y2 += 18;

			g.SetColor(60, 100, 200);
			g.DrawString(LF("10,,+1"), "面積", x2, y2);
			g.SetColor(30, 30, 30);
			g.DrawString(LF("10,,+1"), LT("<0> ﾏｽ", territoryData_.area_), right, y2, 2);
			y2 += 18;

			g.SetColor(60, 100, 200);
			g.DrawString(LF("10,,+1"), "領主", x2, y2);
			g.SetColor(30, 30, 30);
			g.DrawString(LF("10,,+1"), apdat_.lordData_[territoryData_.lord_].fname_, right, y2, 2);

			// 領地の領主
			int x3 = x + 20;
			int y3 = y2 + 10;
			// A ruler whose talk_ is not -1 is drawn as a resident sprite. The others are drawn as
			// an equipped human body, using their equipment sprite for slot 26 and an animated
			// body frame.
			if (ruler.talk_ != -1) {
				// The loop counter is taken modulo the frame count of resident sprite 2, so the
				// animation index always stays within that sprite.
				apdat_.DrawResident(g, x3, y3, 2, loopCounter_ % apdat_.resResident_.seb[2].GetMaxFrame(), ruler.talk_);
			} else {
				int body = apdat_.GetEquipSeb(ruler, 26);
				apdat_.DrawHuman(g, x3, y3, body, apdat_.GetBodyFrame(ruler, 3, loopCounter_, true, 0), ruler.id_);
			}

			y2 = wnd[WNDRET_BOX_BOTTOM] - 21;
			if (!territoryData_.Check(32)) {
				/// 権利書
				apdat_.resCom_.DrawSeb(g, wnd[WNDRET_BOX_LEFT] + 55, y2 - 1, 20, 33);
				g.SetColor(30, 30, 30);
				g.DrawString(LF("10,,+1"), "残り", wnd[WNDRET_BOX_LEFT] + 55 + 25, y2);

				// The remaining count comes from save_.ints[33], the same value that decides below
				// whether the exchange command appears.
				apdat_.DrawNumImage(g, 33, apdat_.save_.ints[33], wnd[WNDRET_BOX_RIGHT] - 55 - 20, y2, 0, 4);
				g.SetColor(30, 30, 30);
				g.DrawString(LF("10,,+1"), "枚", wnd[WNDRET_BOX_RIGHT] - 55, y2, 4);
			} else {
				g.SetColor(60, 100, 200);
				g.DrawString(LF("10,,+1"), "攻略費用", 110, y2, 4);
				g.SetColor(30, 30, 30);
				// CheckMoney turns the cost red when the player cannot pay it. The command further
				// down is still shown whenever capture_ is set.
				if (!apdat_.CheckMoney(territoryData_.cost_)) {
					g.SetColor(200, 0, 0);
				}
				g.DrawString(LF("10,,+1"), YEN(territoryData_.cost_), 130, y2);
			}

			y = GetBoxFooterY(wnd[WNDRET_BOX_BOTTOM]);
			if (!territoryData_.Check(32)) {
				// With no deeds left, only a red message appears and no touch area is registered,
				// so nothing on this row can be touched. With deeds, the command's rectangle (x,
				// y, w, h from DrawCommand) becomes touch id 2.
				if (apdat_.save_.ints[33] > 0) {
					int[] xywh = DrawCommand(g, "交換する", 120, y, 2, true, 10, true);
					surface.GameView.AddTouch(g, 2, xywh[0], xywh[1], xywh[2], xywh[3]);
				} else {
					g.SetColor(200, 0, 0);
					g.DrawString("土地の権利証がありません", 120, y, 2);
				}
			} else {
				// Until capture_ is set, only a red message is drawn and no touch area exists for
				// the attack command.
				if (!territoryData_.capture_) {
					g.SetColor(200, 0, 0);
					g.DrawString("まだ攻略出来ません", 120, y, 2);
				} else {
					g.SetColor(30, 30, 30);
					int[] xywh = DrawCommand(g, "領地に攻め込む", 120, y, 2, true, 10, true);
					surface.GameView.AddTouch(g, 2, xywh[0], xywh[1], xywh[2], xywh[3]);
				}
			}
		} else if (type_ == 21 || type_ == 28) {
			int[] wnd = null;
			if (type_ == 28) {
				wnd = DrawWindow(g, 218, 186, "人材の登用", 8, 24, 21, WNDFLAG_BOX, page_, list1_.Length);
			} else {
				wnd = DrawWindow(g, 218, 202, "村人の情報", 8, 24, 21, WNDFLAG_BOX, page_, list1_.Length);
			}
			int x = wnd[WNDRET_BOX_LEFT] + 10;
			int y = GetBoxHeaderY(wnd[WNDRET_BOX_TOP]);

			var chara = apdat_.characters_[list1_[page_]];
			// 0:情報・所持
			// 1:交渉
			// 2:修行
			int tab = tabs_[tab_];

			DrawScroll(g, wnd, tabs_.Length, 1, 0, 1048576);

			y = GetBoxHeaderY(wnd[WNDRET_BOX_TOP]);
			g.SetColor(0, 0, 0);
			g.DrawString(chara.name_, 100, y, 2);
			apdat_.resCom_.DrawSeb(g, wnd[WNDRET_BOX_RIGHT] - 40, y, 23);
			apdat_.DrawNumImage(g, 32, chara.level_, wnd[WNDRET_BOX_RIGHT], y, 0, 4);

			y = wnd[WNDRET_BOX_TOP] + 9 + 4;

			int x2 = x;
			int y2 = y;
			if (tab == 0 || tab == 2) {
				// lineW is where the status column starts and also bounds the equipment column. It
				// is 5 px wider in non-Japanese text to make room for longer labels.
				int lineW = 125;
				if (!Jp()) {
					lineW += 5;
				}
				x2 = x + 60;
				y2 = y + 35;
				Human human_ = apdat_.SearchHuman(chara.id_);
				if (human_ != null) {
					if (human_.house_ != null) {
						// The clip runs from the box's left edge to x 100, so the house sprite
						// behind the character cannot spill into the status column.
						g.SetClip(wnd[WNDRET_BOX_LEFT] + 3, wnd[WNDRET_BOX_TOP] - 2, 100 - (wnd[WNDRET_BOX_LEFT] + 3), 240f);
						apdat_.resChip_[0].DrawSeb(g, x2 - 55 - 2, y2 - 28 - 5, human_.house_.model_.seb_, 0);
						g.ClearClip();
					}
				}
				y2 -= 5;
				int body = apdat_.GetEquipSeb(chara, 26);
				apdat_.DrawHuman(g, x2 + 10 - 8, y2, body, apdat_.GetBodyFrame(chara, 3, loopCounter_, false, 0), chara.id_);

				var pet = chara.GetPet();
				if (pet != null) {
					body = apdat_.GetEquipSeb(pet, 26);
					apdat_.DrawHuman(g, x2 + 10 - 8  - 8, y2 + 3, body, apdat_.GetBodyFrame(pet, 3, loopCounter_, false, 0), pet.id_);
				}

				// The cursor position starts at int.MaxValue. Unless a selected row sets it, the
				// cursor sprite drawn after the columns lands far outside the window, which is
				// what happens on the training tab.
				int pointerX = int.MaxValue;
				int pointerY = int.MaxValue;

				x2 = wnd[WNDRET_BOX_LEFT] + 10;
				y2 = y + 24;

				// Width of an equipment row. For example, a box left of 16 gives x2 = 26 and v =
				// 125 - 26 - 10 = 89 in Japanese text.
				int v = lineW - x2 - 10;
				y2 += 13;

				// One row for each equipment slot plus one more. Rows with n below
				// EQUIPNAME_OMIT.Length show equip_[n] under its short slot name. Any further row
				// is labelled with the skill label and shows the skill.
				for (int n = 0; n < chara.equip_.Length + 1; n++) {
					// centerX splits each row into a 17 px label cell and the value cell to its
					// right. The vertical line and the white fill mark that split.
					int centerX = x2 + 17;
					g.SetColor(apdat_.COLOR_RULED_LINE);
					g.DrawRect2(x2 - 1, y2 - 3, v + 2, 18);
					g.DrawLine(centerX, y2 - 3, centerX, y2 - 2 + 12 + 6 - 2);
					g.SetColor(255, 255, 255);
					g.FillRect(x2, y2 - 2, centerX - x2, 16);

					string labelName = "技";
					if (n < Character.EQUIPNAME_OMIT.Length) {
						labelName = Character.EQUIPNAME_OMIT[n];
					}
					g.SetColor(60, 100, 200);
					g.DrawString(LF("10,,+1"), labelName, x2 + ((centerX - x2) / 2) + 1, y2, 2);

					// Highlight and touch areas are only active on tab 0. On the training tab the
					// same rows are drawn read-only.
					bool selecting = select_ == n && tab == 0;
					if (selecting) {
						g.SetColor(apdat_.COLOR_SELECT_BG);
						g.FillRect(centerX + 1 + 1, (y2 - 2) + 1, (x2 + v) - (centerX + 1) - 2, 16 - 2);
						pointerX = x2 - 10;
						pointerY = y2 + 6;
					}

					if (tab == 0) {
						// Touch id 3 carries the row index in the low bits of 131072 (0x20000) |
						// n. The margin option enlarges the touchable area around the row.
						surface.GameView.AddTouch(g, 3, centerX + 1 + 1, (y2 - 2) + 1, (x2 + v) - (centerX + 1) - 2, 14, 131072 | n, TouchOption.Create().Margin(16, 26, 8, 8));
					}

					if (selecting) {
						g.SetColor(apdat_.COLOR_SELECT_TEXT);
					} else {
						g.SetColor(30, 30, 30);
					}
					if (n < Character.EQUIPNAME_OMIT.Length) {
						// An equipment value of -1 means an empty slot and is drawn as a dash. Any
						// other value indexes itemData_ for the name.
						g.DrawString(LF("8,,+2"), (chara.equip_[n] != -1) ? (apdat_.itemData_[chara.equip_[n]].name_) : ("-"), (centerX + ((x2 + v) - centerX) / 2) + 1, y2, 2);
					} else {
						if (chara.skill_ == -1) {
							g.DrawString(LF("8,,+2"), "-", (centerX + ((x2 + v) - centerX) / 2) + 1, y2, 2);
						} else {
							var skill = chara.GetSkill();

							apdat_.resCom_.DrawSeb(g, centerX + 2, y2 - 1, 20, skill.icon_);
							g.DrawString(LF("8,,+2"), skill.name_, centerX + 18, y2);
						}
					}

					y2 += 17;
				}

				// Second column: one gauge row for each OFFDEF_STATUS entry, starting at lineW.
				// The gauge is scaled against STATUSMAX for that status, and the number sits at
				// the box's right edge minus 10.
				x2 = lineW;
				y2 = y;
				v = wnd[WNDRET_BOX_RIGHT] - 10 - x2;
				for (var i = 0; i < Character.OFFDEF_STATUS.Length; ++i) {
					int status = Character.OFFDEF_STATUS[i];

					int x3 = x2;
					g.SetColor(60, 100, 200);
					g.DrawString(LF("10,,+1"), Character.STATUSNAME_OMIT[status], x3, y2);

					int x4 = x3 + 24 + 2;
					int right = wnd[WNDRET_BOX_RIGHT] - 10 - 18 - 4;
					apdat_.DrawRankingGauge(g, x4, y2, right - x4, chara.GetStatus(status), Character.STATUSMAX[status], 1);
					g.SetColor(30, 30, 30);
					// The font size push and pop are paired around each number, so the next label
					// goes back to the previous size.
					PushFontSize(g, 10, 1);
					g.DrawString(LF("10,,+1"), chara.GetStatus(status), wnd[WNDRET_BOX_RIGHT] - 10, y2, 4);
					BackFontSize(g);

					y2 += 17;
				}

				g.SetColor(apdat_.COLOR_RULED_LINE);
				g.DrawLine(x2, y2, x2 + v, y2);

				y2 += 7;

				// Row spacing for the main statuses is 20 on the info tab (plus 2 px lower start)
				// and 16 on the training tab. The tighter spacing leaves room for the cost row
				// that only the training tab draws.
				int ln = 16;
				if (tab == 0) {
					ln = 20;
					y2 += 2;
				}

				for (int n = 0; n < Character.MAIN_STATUS.Length; ++n) {
					int status = Character.MAIN_STATUS[n];
					int x3 = x2;
					g.SetColor(60, 100, 200);
					g.DrawString(LF("10,,+1"), Character.STATUSNAME[status], x3, y2);

					int x4 = x3 + 24 + 2;
					int right = wnd[WNDRET_BOX_RIGHT] - 10 - 18 - 4;
					apdat_.DrawRankingGauge(g, x4, y2, right - x4, chara.GetStatus(status), Character.STATUSMAX[status], 2);
					g.SetColor(30, 30, 30);
					PushFontSize(g, 10, 1);
					g.DrawString(LF("10,,+1"), chara.GetStatus(status), wnd[WNDRET_BOX_RIGHT] - 10, y2, 4);
					BackFontSize(g);
					
					y2 += ln;
				}

				if (tab == 2) {
					y2 -= 1;
					g.SetColor(apdat_.COLOR_RULED_LINE);
					g.DrawLine(x2, y2, x2 + v, y2);
					y2 += 5;

					g.SetColor(60, 100, 200);
					g.DrawString(LF("10,,+1"), "費用", x2, y2);

					// At maximum level the cost is shown as dashes, and the footer shows a message
					// instead of the training command, so no touch is registered.
					if (chara.CheckMaxLevel()) {
						g.SetColor(30, 30, 30);
						g.DrawString(LF("10,,+1"), "------", wnd[WNDRET_BOX_RIGHT] - 10, y2, 4);
					} else {
						int cost = chara.GetLevelUpCost();
						g.SetColor(30, 30, 30);
						if (!apdat_.CheckMoney(cost)) {
							g.SetColor(200, 0, 0);
						}
						g.DrawString(LF("10,,+1"), YEN(cost), wnd[WNDRET_BOX_RIGHT] - 10, y2, 4);
					}
				}

				// The cursor is drawn after both columns so it sits on top of them.
				apdat_.resCom_.DrawSeb(g, pointerX, pointerY, 11);

				y = GetBoxFooterY(wnd[WNDRET_BOX_BOTTOM]);
				if (tab == 2) {
					if (chara.CheckMaxLevel()) {
						g.SetColor(60, 100, 200);
						g.DrawString("最大レベルに達しています", 120, y, 2);
					} else {
						g.SetColor(30, 30, 30);
						int[] xywh = DrawCommand(g, "修行する", 120, y, 2, true, 5, true);
						surface.GameView.AddTouch(g, 2, xywh[0], xywh[1], xywh[2], xywh[3]);
					}
				} else {
					// select_ below the slot count means an equipment row is chosen, so the hint
					// about changing equipment appears. The extra last row shows the skill's kind
					// (from skill flag 2) and its explanation, or a message when there is no
					// skill.
					if (select_ < chara.equip_.Length) {
						g.SetColor(60, 100, 200);
						g.DrawString("タッチで装備を変更します", 120, y, 2);
					} else {
						var skill = chara.GetSkill();
						if (skill == null) {
							g.SetColor(60, 100, 200);
							g.DrawString("技能を習得していません", 120, y, 2);
						} else {
							g.SetColor(60, 100, 200);
							g.DrawString(LF("10,,+1"), (!skill.Check(2)) ? "個人" : "部隊", wnd[WNDRET_BOX_LEFT], y);
							g.SetColor(30, 30, 30);
							g.DrawString2(LF("10,-5,+1"), skill.explain_, 144, y, 2);
						}
					}
				}
			} else if (tab == 1) {
				y2 = y - 4;
				x2 = x + (105 - x) / 2;
				y2 = y + 15;
				int[] sprite = apdat_.resGame_.seb[24].GetSprite(0, 0);
				apdat_.resGame_.DrawSeb(g, x2 - sprite[4] / 2, y2, 24, 0);
				y2 += 55;
				int body = apdat_.GetEquipSeb(chara, 26);
				apdat_.DrawHuman(g, x2, y2, body, apdat_.GetBodyFrame(chara, 0, loopCounter_, false, 0), chara.id_);

				x2 = 115;
				y2 = y + 15;

				int v = wnd[WNDRET_BOX_RIGHT] - 10 - x2;
				// Same gauge rows as the info tab, but with a fixed 17 px spacing and without the
				// font size push and pop around the number.
				for (int i = 0; i < Character.MAIN_STATUS.Length; ++i) {
					int c = Character.MAIN_STATUS[i];
					int x3 = x2;
					g.SetColor(60, 100, 200);
					g.DrawString(LF("10,,+1"), Character.STATUSNAME[c], x3, y2);

					int x4 = x3 + 24 + 2;
					int right = wnd[WNDRET_BOX_RIGHT] - 10 - 18 - 4;
					apdat_.DrawRankingGauge(g, x4, y2, right - x4, chara.GetStatus(c), Character.STATUSMAX[c], 2);
					g.SetColor(30, 30, 30);
					g.DrawString(LF("10,,+1"), chara.GetStatus(c), wnd[WNDRET_BOX_RIGHT] - 10, y2, 4);

					y2 += 17;
				}

				x2 = 110;
				y2 = wnd[WNDRET_BOX_BOTTOM] - 24;

				g.SetColor(60, 100, 200);
				g.DrawString(LF("10,,+1"), "交渉費用", x2, y2, 4);
				g.SetColor(30, 30, 30);

				// The cost turns red when CheckMoney fails. The recruit command is registered
				// either way.
				if (!apdat_.CheckMoney(chara.GetCost())) {
					g.SetColor(200, 0, 0);
				}
				g.DrawString(LF("10,,+1"), YEN(chara.GetCost()), x2 + 56, y2, 4);


				y = GetBoxFooterY(wnd[WNDRET_BOX_BOTTOM]);
				g.SetColor(30, 30, 30);
				int[] xywh = DrawCommand(g, "登用する", 120, y, 2, true, 10, true);
				surface.GameView.AddTouch(g, 2, xywh[0], xywh[1], xywh[2], xywh[3]);
			}
		} else if (type_ == 22 || type_ == TYPE_TAKECHARA) {
			string title = string.Empty;
			if (type_ == 22) {
				title = "村人の一覧";
			} else if (type_ == TYPE_TAKECHARA) {
				title = "コピーする村人を選択";
			}
			int[] wnd = DrawWindow(g, 222, 186, title, 10, 24, 21, WNDFLAG_BOX, page_, tabs_.Length, 1507328);

			int x = wnd[WNDRET_BOX_LEFT] + 10;
			int y = GetBoxHeaderY(wnd[WNDRET_BOX_TOP]);

			DrawCharaList(g, wnd, tabs_[page_], list1_, 7);

			y = GetBoxFooterY(wnd[WNDRET_BOX_BOTTOM]);
			Character chara = null;
			// chara stays null for an empty list, and each footer branch that reads it checks for
			// null first. Otherwise select_ indexes list1_.
			if (list1_.Length > 0) {
				chara = apdat_.characters_[list1_[select_]];
			}
			if (tabs_[page_] == 3 && chara != null && chara.skill_ != -1) {
				var skill = chara.GetSkill();
				g.SetColor(60, 100, 200);
				g.DrawString(LF("10,,+1"), (!skill.Check(2)) ? "個人" : "部隊", wnd[WNDRET_BOX_LEFT], y);
				g.SetColor(30, 30, 30);
				g.DrawString2(LF("10,-5,+1"), skill.explain_, 144, y, 2);
			} else if (tabs_[page_] == 8 && chara != null) {
				g.SetColor(30, 30, 30);
				// The two-argument LF overload lowers the size from 10, as far as 6, until the
				// name fits within 72 px.
				g.DrawString(LF("10,,+1", g, chara.name_, 72), chara.name_, wnd[WNDRET_BOX_LEFT] + 5 + (105 - (wnd[WNDRET_BOX_LEFT] + 5)) / 2, y, 2);
				for (int n = 0; n < 2; n++) {
					// Splits the space from x 110 to the box's right minus 5 into two evenly
					// divided halves. The first returned value is the label x and the second the
					// number x.
					int[] xw = apdat_.GetEvenlyDivisionArea(110, wnd[WNDRET_BOX_RIGHT] - 5, 10, n, 2);
					int status = 1;
					if (n == 1) {
						status = 2;
					}
					g.SetColor(60, 100, 200);
					g.DrawString(LF("10,,+1"), Character.STATUSNAME[status], xw[0], y);
					int numImage = 38;
					// The larger of statuses 1 and 2 uses number image 34 and the other 38. A tie
					// gives both 34. For example, 50 against 40 gives 34 for status 1 and 38 for
					// status 2.
					if ((n == 0 && chara.GetStatus(1) >= chara.GetStatus(2)) || (n == 1 && chara.GetStatus(1) <= chara.GetStatus(2))) {
						numImage = 34;
					}
					apdat_.DrawNumImage(g, numImage, chara.GetStatus(status), xw[1], y + 1, 0, 4);
				}
			} else {
				g.SetColor(60, 100, 200);
				if (type_ == 22) {
					g.DrawString("タッチで詳細を見ます", 120, y, 2);
				} else if (type_ == TYPE_TAKECHARA) {
					g.DrawString("タッチでコピーします", 120, y, 2);
				}
			}
		} else if (type_ == 31) {
			int[] wnd = DrawWindow(g, 222, 186, "合戦部隊の編成", 10, 24, 21, WNDFLAG_BOX, page_, tabs_.Length);

			int x = wnd[WNDRET_BOX_LEFT] + 10;
			int y = GetBoxHeaderY(wnd[WNDRET_BOX_TOP]);

			int tab = tabs_[page_];
			DrawCharaList(g, wnd, tab, list1_, 6, selectList_);

			int forceMax = apdat_.GetBattleForceMax(lordData_);

			x = wnd[WNDRET_BOX_LEFT] + 5;
			y = wnd[WNDRET_BOX_BOTTOM] - 19;

			int totalCost = 0;
			int selected_count = 0;
			bririlin.unity.util.FastVector list = new bririlin.unity.util.FastVector();
			for (int n = 0; n < selectList_.Length; n++) {
				if (!selectList_[n]) {
					continue;
				}
				list.AddElement(new java.lang.JInteger(list1_[n]));
				if (type_ == 31) {
					// Each selected character adds its march cost for lordData_.
					totalCost += (apdat_.characters_[list1_[n]].GetMarchCost(lordData_));
				} else {
					totalCost += (apdat_.characters_[list1_[n]].GetCost());
				}
				selected_count++;
			}

			g.SetColor(apdat_.COLOR_RULED_LINE);
			g.DrawLine(wnd[WNDRET_BOX_LEFT] + 2, y, wnd[WNDRET_BOX_RIGHT] - 3, y);
			y += 3;

			g.SetColor(60, 100, 200);
			g.DrawString(LF("10,,+1"), "計", x + 1, y, 17);
			g.SetColor(apdat_.COLOR_RULED_LINE);
			// In non-Japanese text the divider after the total label moves 18 px right to fit the
			// longer label.
			g.DrawLine(x + 14 + (!Jp() ? 18 : 0), y - 3, x + 14 + (!Jp() ? 18 : 0), (y - 4) + 18);
			g.DrawLine(x + 90, y - 3, x + 90, (y - 4) + 18);

			int tx = 0;
			int ax = 0;
			// Languages other than Japanese and en-US move the count 10 px left and the maximum 2
			// px right.
			if (!Jp() && Language.GetLanguageCode() != "en-US") {
				tx = -10;
				ax = 2;
			}

			g.SetColor(30, 30, 30);
			// The count turns red once more characters are selected than the lord's force maximum
			// allows.
			if (selected_count > forceMax) {
				g.SetColor(200, 0, 0);
			}

			PushFontSize(g, 10, 1);
			g.DrawString(LF("10,,+1"), selected_count, x + 85 - 3 - 42 + (!Jp() ? 20 : 0) + tx, y + ((Jp()) ? (0) : (1)), 4);
			BackFontSize(g);
			g.SetColor(30, 30, 30);
			g.DrawString(LF("10,,+1"), LT("/<0>人", forceMax), x + 85 - 3 + ax, y, 4);

			// The lord's own march cost is added before the affordability check. For example, two
			// members at 100 and 150 plus a lord cost of 50 show 300.
			totalCost += lordData_.GetMarchCost();

			g.SetColor(30, 30, 30);
			if (!apdat_.CheckMoney(totalCost)) {
				g.SetColor(200, 0, 0);
			}
			g.DrawString(LF("10,,+1"), YEN(totalCost), wnd[WNDRET_BOX_RIGHT] - 10, y, 4);

			y = GetBoxFooterY(wnd[WNDRET_BOX_BOTTOM]);
			g.SetColor(60, 100, 200);
			g.DrawString("参加する人を選択してください", 120, y, 2);
		} else if (type_ == 23 || type_ == 24 || type_ == 25 || type_ == 26) {
			if (!apdat_.IsTopForm(this)) {
				return;
			}
			string title = string.Empty;
			if (type_ == 23) {
				if (arg1_ == 1) {
					title = "施設の取得";
				} else {
					title = "新しい施設";
				}
			} else if (type_ == 24) {
				title = "新しい村人";
			} else if (type_ == 25) {
				title = "新しい商品";
			} else if (type_ == 26) {
				title = "新しい装備";
			}

			apdat_.DrawWindow(g, 200, 200 - 30, 0, title);

			apdat_.DrawBox(g, 26, 200 - 146, 212, 200 - 1);

			// eventIds_[page_] picks the resource set in resEvents_ that supplies the background,
			// the two side figures and the frame sprites.
			int command_t = eventIds_[page_];
			int top = 200 - 144;
			int y = top + 80;
			// The side figures start animating 5 ticks after loopCounter_ does. Before that, the
			// floor at 0 holds them on frame 0.
			int loop = AppData.ClampMin(loopCounter_ - 5, 0);

			resEvents_[command_t].seb[0].DrawFrame(g, 29, top + 2, resEvents_[command_t].img, 0);
			resEvents_[command_t].DrawSeb(g, 40f, y, 1, loop % resEvents_[command_t].seb[1].GetMaxFrame());
			resEvents_[command_t].DrawSeb(g, 195f, y, 2, loop % resEvents_[command_t].seb[2].GetMaxFrame());

			int center = 158;

			// side stays 0 until frame 12 and then follows Graph.Easing over frame_ - 12. It sets
			// how far the frame has opened and where the content clip starts.
			int side = 0;
			if (frame_ >= 12) {
				side = Graph.Easing(-20, 80, 8, frame_ - 12) + 8;
			}
			int y2 = top + 40;
			// Before frame 12, a sprite slides from 4 px above into place, starting at frame 2.
			// After that, the frame opens: a middle piece is tiled every 8 px inside a clip as
			// wide as side - 8, with edge pieces at both ends.
			if (frame_ < 12) {
				if (frame_ >= 2) {
					//背景から迫り出してくる
					resEvents_[command_t].DrawSeb(g, center, Graph.Easing(y2 - 4, y2, 2, frame_ - 2), 3, 0);
				}
			} else {
				int side2 = side - 8;
				//枠
				if (side2 > 0) {
					g.SetClip(center - side2 - 1, 0f, side2 + 2, 240f);
					for (int n = -1; n < side2 + 1; n += 8) {
						resEvents_[command_t].DrawSeb(g, center - side2 + n, y2, 3, 3);
					}
					g.ClearClip();
				}
				resEvents_[command_t].DrawSeb(g, center, y2, 3, 2);
				resEvents_[command_t].DrawSeb(g, center - side2, y2, 3, 1);
			}

			// frame_ advances once per draw, so the notice's speed follows the draw rate. y3 is
			// the height of the text reveal clip, growing 3 px per frame after frame 10 and capped
			// at 45. For example, frame_ 20 gives 30, and frame 25 or later gives 45.
			frame_++;
			int y3 = AppData.ClampMin(frame_ - 10, 0) * 3;
			if (y3 >= 45) { y3 = 45; }

			if (type_ == 23) {
				// The thousands of chipModel_.seb_ pick which resChip_ set holds the model.
				var model = apdat_.resChip_[chipModel_.seb_ / 1000];
				g.SetClip(center - side + 1, top + 42 - 32, 240f, 64f);
				int i = AppData.ClampMin(chipModel_.frame_, 0);
				int tx = 85;
				int ty = top + 70 - 29;
				int w = chipModel_.GetWidthNum(i);
				int h = chipModel_.GetHeightNum(i);
				// The model is placed by its footprint. 9 cells moves it 29 px down, 6 to 8 cells
				// 15 px down, and a non-square shape 15 px sideways. For example, 2 wide by 3 high
				// gives ty + 15 and tx 70.
				if (w * h == 9) {
					ty += 29;
				} else if (w * h >= 6) {
					ty += 15;
				}
				if (w != h) {
					if (w < h) {
						tx -= 15;
					} else {
						tx += 15;
					}
				}
				apdat_.DrawChipModel(g, chipModel_, tx, ty, false, i, true);
				g.ClearClip();
			} else if (type_ == 24) {
				g.SetClip(center - side, top + 42 - 32, 240f, 64f);
				apdat_.DrawHuman(g, 115, y2 + 30, 4, apdat_.GetBodyFrame(4, loopCounter_), chara_.id_);
				apdat_.DrawFukidashi(g, 115, y2 + 30 - 35, 6, 0);
				g.ClearClip();
			} else if (type_ == 25) {
				g.SetClip(center - side, top + 42 - 32, 240f, 64f);
				var saleModel = apdat_.chipModels_[itemData_.saleFacility_[0]];
				g.SetRenderMode(1, 100, 155);
				apdat_.DrawChipModel(g, saleModel, 70, y2 + 10, false, AppData.ClampMin(saleModel.frame_, 0), true);
				g.SetRenderMode();
				// From frame 20 the item icon eases upward from y2 + 15 to y2 - 15.
				int iconY = Graph.Easing(y2 + 15, y2 - 15, 8, frame_ - 20, 80);
				apdat_.resCom_.DrawSebAnchor(g, 115f, iconY, 20, itemData_.GetIcon(), 2);
				g.ClearClip();
				// From frame 27 the overlay sprite 69 plays once, one frame per draw, and stops
				// when frame_ - 27 passes its frame count.
				if (frame_ >= 27) {
					int i = frame_ - 27;
					if (i < apdat_.resCom_.seb[69].GetMaxFrame()) {
						apdat_.resCom_.DrawSeb(g, 115f, iconY + 7, 69, i);
					}
				}
			} else if (type_ == 26) {
				g.SetClip(center - side, top + 42 - 32, 240f, 64f);
				apdat_.DrawResident(g, 95, y2 + 30, 2, frame_, apdat_.characters_[4].talk_);
				int iconY = Graph.Easing(y2 + 15, y2 - 15, 8, frame_ - 20, 80);
				apdat_.resCom_.DrawSebAnchor(g, 115f, iconY, 20, itemData_.GetIcon(), 2);
				g.ClearClip();

				if (frame_ >= 27) {
					int i = frame_ - 27;
					if (i < apdat_.resCom_.seb[69].GetMaxFrame()) {
						apdat_.resCom_.DrawSeb(g, 115f, iconY + 7, 69, i);
					}
				}
			}

			g.SetClip(28f, top + 90, 182f, y3);
			string text = null;
			if (type_ == 23) {
				if (arg1_ == 1) {
					text = LT("<co=3c64c8><0></co>が<br>増えました!!", chipModel_.name_);
				} else {
					// Models with flag 128 leave out the leading word of the message.
					string before = (chipModel_.Check(128)) ? (string.Empty) : ("新たに");
					text = LT(before + "<co=3c64c8><0></co>が<br>建築可能になりました!!", chipModel_.name_);
				}
			} else if (type_ == 24) {
				text = LT("<co=3c64c8><0></co>さんが<br>里の仲間になりました!!", chara_.name_);
			} else if (type_ == 25) {
				text = LT("<co=3c64c8><0></co>が<br>販売可能になりました!!", itemData_.name_);
			} else if (type_ == 26) {
				// The two arguments are tab-joined, so LT fills <0> with the slot name and <1>
				// with the item name.
				text = LT("<0> <co=3c64c8><1></co> が<br>購入可能になりました!!", Character.EQUIPNAME_LONG2[itemData_.GetEquipPosition()] + "\t" + itemData_.name_);
			}
			TextLayout.Draw(g, text, 28f, top + 90, 182f, 44f, Graphics.GetColorOfRGB(38, 35, 54), 4, 34);
			g.ClearClip();

			if (frame_ >= 27) {
				apdat_.resCom_.seb[48].Draw(g, 203f, top + 145, apdat_.resCom_.img, -1);
			}
			// AddTouch is called with id 2 and no rectangle, unlike the other calls here that pass
			// a rectangle.
			surface.GameView.AddTouch(2);
		} else if (type_ == 27) {
			int[] wnd = DrawWindow(g, 218, 186, "勢力情報", 8, 24, 21, WNDFLAG_BOX, page_, list1_.Length);
			int x = wnd[WNDRET_BOX_LEFT] + 10;
			int y = GetBoxHeaderY(wnd[WNDRET_BOX_TOP]);

			var lordDt = apdat_.lordData_[list1_[page_]];

			bool capture = (lordDt != apdat_.lordGeneral_ && lordDt.state_ == 2);

			// 部隊内容
			y = GetBoxHeaderY(wnd[WNDRET_BOX_TOP]);
			if (lordDt.kamon_ != -1) {
				apdat_.resCom_.DrawSeb(g, wnd[WNDRET_BOX_LEFT], y - 5, 22, lordDt.kamon_);
			}
			g.SetColor(30, 30, 30);
			g.DrawString(lordDt.fname_, 120, y, 2);

			y = wnd[WNDRET_BOX_TOP] + 8;
			int z = wnd[WNDRET_BOX_TOP] + 7;
			int zlen = 55;
			// Four panels, one per soldier type, across the box. Each builds a small stage, adds
			// the fighter from viewFighters_[i] to z-sort list 0, sorts it and draws it clipped to
			// the panel.
			for (int i = 0; i < 4; ++i) {

				int[] xw = apdat_.GetEvenlyDivisionArea(wnd[WNDRET_BOX_LEFT] + 5, wnd[WNDRET_BOX_RIGHT] - 5, 1, i, 4);
				int power = lordDt.GetSoldierPowerMax(i);
				int fieldX = xw[0];
				int side = xw[1] - xw[0];

				// The stage object limit passed to MakeZStageObject is 60, or 40 when
				// CheckCorpsBattle is false.
				int max = 60;
				if (!lordDt.CheckCorpsBattle()) {
					max = 40;
				}

				MakeZStageObject(apdat_.stageData_[lordDt.field_], fieldX, z, side, zlen, max, 0);

				if (power > 0) {
					if (!capture) {
						if (apdat_.viewFighters_.elementData[i] != null) {
							Fighter f = (Fighter)apdat_.viewFighters_.elementData[i];
							// For lord types 1 and 5 the fighter takes the lord's flag number
							// before its paint info is rebuilt.
							if (lordDt.type_ == 1 || lordDt.type_ == 5) {
								f.flagNo_ = lordDt.flagNo_;
							}
							f.UpdatePaintInfo(fieldX + side / 3, z + zlen - 2);
							for (int n = 0; n < f.paintNum_; n++) {
								int[] paint = f.paintInfo_[n];
								// Paint entries whose second value is -1 get 2000 plus the panel
								// index, so each panel's entries carry their own value.
								if (paint[1] == -1) {
									paint[1] = 2000 + i;
								}
								apdat_.InsertGameObject(0, paint[0], paint[1], paint[2], paint[3], paint[4], paint[5], paint[6], 0, paint[8]);
							}
						}
					}
				}

				apdat_.Zsort(0);
				g.SetClip(fieldX, z, side, zlen);
				apdat_.DrawZSortObjects(g, 0);
				g.ClearClip();

				g.SetColor(30, 30, 30);
				g.DrawRect2(fieldX, z, side, zlen);

				if (!capture) {
					// A type with no power is dimmed with a translucent dark fill instead of
					// showing its name and force.
					if (power == 0) {
						g.SetColor(0, 0, 0);
						g.SetRenderMode(1, 28, 128);
						g.FillRect(fieldX + 1, z + 1, side - 2, zlen - 2);
						g.SetRenderMode();
					} else {
						g.SetColor(255, 255, 255);
						g.DrawStringBold(LF("10,,+1"), LordData.SOLDIERTYPENAMES_LONG[i], fieldX + side / 2, z + 3, Graphics.GetColorOfRGB(30, 30, 30), 2);
						apdat_.DrawForceNum(g, lordDt.GetSoldierPowerMax(i), fieldX + side - 2, z + zlen - 2, 68);
					}
				}
			}

			y = z + zlen + 8;
			// The lower part depends on the lord: the general shows its conquest count, its war
			// state and an info line. Types 2, 3, 4 and 5 each show their own line with a resident
			// beside it.
			if (lordDt == apdat_.lordGeneral_) {
				g.SetColor(60, 100, 200);
				g.DrawString(LF("10,,+1"), "領国", wnd[WNDRET_BOX_LEFT] + 10, y);
				g.SetColor(30, 30, 30);
				g.DrawString(LF("10,,+1"), LT("<0>ヶ国", apdat_.GetConquestTotal()), 95, y, 4);

				// 将軍が攻め込んでいる勢力
				string warLordName = LT("状態");
				g.SetColor(60, 100, 200);
				g.DrawString(LF("10,,+1"), warLordName, 105, y);
				// The state text starts 3 px after the measured label width, so it follows the
				// label in any language, and it wraps within the box.
				int px = 105 + g.GetFont(null).StringWidth(LF("10,,+1"), warLordName) + 3;
				string stateWord = "待機中";
				g.SetColor(30, 30, 30);
				if (apdat_.warLord_ != -1) {
					stateWord = LT("<0>征伐", apdat_.lordData_[apdat_.warLord_].name_);
				}
				TextLayout.Draw(LF("10,,+1"), g, stateWord, px, y, wnd[WNDRET_BOX_RIGHT] - 10 - px, 12, g.GetColor(), 0, 36);

				y = wnd[WNDRET_BOX_BOTTOM] - 35;

				var nanami = apdat_.characters_[0];
				apdat_.DrawResident(g, wnd[WNDRET_BOX_LEFT] + 15, y + 16 + 12, 2, loopCounter_, nanami.id_);
				TextLayout.Draw(LF("10,,+1"), g, LT("幕府軍の部隊内容です<br>里から <co=30,30,30><0>名</co> 参加可能です", apdat_.GetBattleForceMax(lordDt)),
					wnd[WNDRET_BOX_LEFT] + 35, y, wnd[WNDRET_BOX_RIGHT] - 5 - (wnd[WNDRET_BOX_LEFT] + 35), 28, Graphics.GetColorOfRGB(60, 100, 200), 4, 0);

			} else if (lordDt.type_ == 2) {
				y = wnd[WNDRET_BOX_BOTTOM] - 35;

				var nanami = apdat_.characters_[0];
				apdat_.DrawResident(g, wnd[WNDRET_BOX_LEFT] + 15, y + 16 + 12, 2, loopCounter_, nanami.id_);
				TextLayout.Draw(LF("10,,+1"), g, LT("道が狭いので幕府は不参加<br>里から <co=30,30,30><0>名</co> 参加可能です", apdat_.GetBattleForceMax(lordDt)),
					wnd[WNDRET_BOX_LEFT] + 35, y, wnd[WNDRET_BOX_RIGHT] - 5 - (wnd[WNDRET_BOX_LEFT] + 35), 28, Graphics.GetColorOfRGB(60, 100, 200), 4, 0);

			} else if (lordDt.type_ == 4) {
				int bottomY = wnd[WNDRET_BOX_BOTTOM] - 35;

				var nanami = apdat_.characters_[0];
				apdat_.DrawResident(g, wnd[WNDRET_BOX_LEFT] + 15, bottomY + 16 + 12 + 3, 1, 1, nanami.id_);
				TextLayout.Draw(LF("10,,+1"), g, "道が狭いので幕府は不参加", wnd[WNDRET_BOX_LEFT] + 35, bottomY + 16, wnd[WNDRET_BOX_RIGHT] - 5 - (wnd[WNDRET_BOX_LEFT] + 35), 12, Graphics.GetColorOfRGB(60, 100, 200), 4, 0);

			} else if (lordDt.type_ == 3) {
				apdat_.resCom_.DrawSeb(g, wnd[WNDRET_BOX_LEFT] + 10 + 7, y - 1, 23, 0);
				apdat_.DrawNumImage(g, 32, apdat_.save_.ints[40], wnd[WNDRET_BOX_LEFT] + 70, y - 1, 0, 4);
				g.SetColor(60, 100, 200);
				g.DrawString("報酬", 125, y);
				g.SetColor(30, 30, 30);
				g.DrawString(YEN(apdat_.GetImperialBonus()), wnd[WNDRET_BOX_RIGHT] - 10, y, 4);

				y = wnd[WNDRET_BOX_BOTTOM] - 35;

				var nanami = apdat_.characters_[0];
				apdat_.DrawResident(g, wnd[WNDRET_BOX_LEFT] + 15, y + 16 + 12, 2, loopCounter_, nanami.id_);
				TextLayout.Draw(LF("10,,+1"), g, LT("国王と模擬戦を行います<br>里から <co=30,30,30><0>名</co> 参加可能です", apdat_.GetBattleForceMax(lordDt)),
					wnd[WNDRET_BOX_LEFT] + 35, y, wnd[WNDRET_BOX_RIGHT] - 5 - (wnd[WNDRET_BOX_LEFT] + 35), 28, Graphics.GetColorOfRGB(60, 100, 200), 4, 0);

			} else if (lordDt.type_ == 5) {
				var nanami = apdat_.characters_[0];
				apdat_.DrawResident(g, wnd[WNDRET_BOX_LEFT] + 15, y + 16 + 16 + 12, 2, loopCounter_, nanami.id_);
				TextLayout.Draw(LF("10,,+1"), g, "天下分け目の最終決戦です!!<br>徳川の野望を打ち砕き、<br>真の平和を実現させましょう!!",
					wnd[WNDRET_BOX_LEFT] + 35, y, wnd[WNDRET_BOX_RIGHT] - 5 - (wnd[WNDRET_BOX_LEFT] + 35), 44, Graphics.GetColorOfRGB(60, 100, 200), 4, 0);

			}

			// 褒賞品
			if ((lordDt != apdat_.lordGeneral_ && lordDt.type_ == 1) || lordDt.type_ == 4) {
				int top = y;
				int h = 18;
				int end = 3;
				int left = wnd[WNDRET_BOX_LEFT] + 10 + 24 + 9 + (!Jp() ? 14 : 0);
				if (lordDt.type_ == 4) {
					end = 2;
				}

				int ny = top - 4;
				for (int n = 0; n < end; n++, ny += h - 1) {
					int right = wnd[WNDRET_BOX_RIGHT] - 10 - 1;

					ItemData item = null;
					if (n < lordDt.winItems_.Length && lordDt.winItems_[n][0] != -1) {
						item = apdat_.itemData_[lordDt.winItems_[n][0]];
					}

					g.SetColor(apdat_.COLOR_RULED_LINE);
					g.DrawRect(wnd[WNDRET_BOX_LEFT] + 10, ny, 33 + (!Jp() ? 14 : 0), h - 1);
					g.SetColor(apdat_.COLOR_RULED_LINE);
					g.DrawRect(left, ny, right - left, h - 1);

					if (n >= lordDt.winItems_.Length) {
						continue;
					}

					string category = string.Empty;
					// Items without flag 8, and money rows, get the first category label. Items
					// with flag 8 get the second.
					if (item == null || !item.Check(8)) {
						category = "財宝";
					} else {
						category = "お店";
					}

					g.SetColor(60, 100, 200);
					// Operator precedence halves only the 14, so non-Japanese text shifts this
					// label 7 px.
					g.DrawString(LF("10,,+1"), category, wnd[WNDRET_BOX_LEFT] + 10 + 5 + 12 + (!Jp() ? 14 : 0) / 2, ny + 3, 2);

					if (item != null) {
						apdat_.resCom_.DrawSeb(g, left + 2, ny + 3 - 1, 20, item.icon_);
						g.SetColor(30, 30, 30);
						g.DrawString(LF("10,,+1"), item.name_, left + 2 + 20, ny + 3);
					} else {
						apdat_.resCom_.DrawSeb(g, left + 2, ny + 3 - 1, 20, 300);
						g.SetColor(30, 30, 30);
						g.DrawString(LF("10,,+1"), YEN(lordDt.winItems_[n][1]), left + 2 + 20, ny + 3);
					}
				}
			}

			y = GetBoxFooterY(wnd[WNDRET_BOX_BOTTOM]);
			// Footer command by lord: id_ 0, then types 2, 4 and 3, each with its own command
			// under touch id 2. Any other lord depends on the war state.
			if (lordDt.id_ == 0) {
				g.SetColor(30, 30, 30);
				int[] xywh = DrawCommand(g, "兵力を増強する", 120, y, 2, true, 10, true);
				surface.GameView.AddTouch(g, 2, xywh[0], xywh[1], xywh[2], xywh[3]);
			} else if (lordDt.type_ == 2) {
				g.SetColor(30, 30, 30);
				int[] xywh = DrawCommand(g, "退治する", 120, y, 2, true, 10, true);
				surface.GameView.AddTouch(g, 2, xywh[0], xywh[1], xywh[2], xywh[3]);
			} else if (lordDt.type_ == 4) {
				g.SetColor(30, 30, 30);
				int[] xywh = DrawCommand(g, "鎮圧する", 120, y, 2, true, 10, true);
				surface.GameView.AddTouch(g, 2, xywh[0], xywh[1], xywh[2], xywh[3]);
			} else if (lordDt.type_ == 3) {
				if (apdat_.save_.ints[53] <= 0) {
					g.SetColor(30, 30, 30);
					int[] xywh = DrawCommand(g, "鍛錬する", 120, y, 2, true, 10, true);
					surface.GameView.AddTouch(g, 2, xywh[0], xywh[1], xywh[2], xywh[3]);
				} else {
					// save_.ints[53] counts down from 172800. Progress is (172800 - remaining) *
					// 100 / 172800 in integer math, so 86400 remaining shows 50%.
					int i = 172800;
					g.SetColor(30, 30, 30);
					TextLayout.Draw(g, LT("演習場の準備 <co=60,100,200><0>%</co> 完了", (i - apdat_.save_.ints[53]) * 100 / i), wnd[WNDRET_LEFT] + 5, y, wnd[WNDRET_WIDTH] - 10, 12, g.GetColor(), 0, 34);
				}
			} else {
				// With no war running, a lord in state 1 offers the attack command (the type 5
				// lord has its own wording), state 2 shows a done message, and other states show
				// nothing.
				if (apdat_.warLord_ == -1) {
					if (lordDt.state_ == 1) {
						g.SetColor(30, 30, 30);
						if (lordDt.type_ == 5) {
							int[] xywh = DrawCommand(g, "徳川家と決戦を行う", 120, y, 2, true, 10, true);
							surface.GameView.AddTouch(g, 2, xywh[0], xywh[1], xywh[2], xywh[3]);
						} else {
							int[] xywh = DrawCommand(g, "攻略を進言する", 120, y, 2, true, 10, true);
							surface.GameView.AddTouch(g, 2, xywh[0], xywh[1], xywh[2], xywh[3]);
						}
					} else if (lordDt.state_ == 2) {
						g.SetColor(60, 100, 200);
						TextLayout.Draw(g, "この勢力は攻略済みです", wnd[WNDRET_LEFT] + 5, y, wnd[WNDRET_WIDTH] - 10, 12, g.GetColor(), 0, 34);
					}
				} else {
					g.SetColor(30, 30, 30);
					// The march percentage stays 100 while warMarchTimeMax_ is -1. Otherwise it is
					// integer math, for example 30 of 120 gives 25.
					int per = 100;
					if (apdat_.warMarchTimeMax_ != -1) {
						per = apdat_.warMarchTime_ * 100 / apdat_.warMarchTimeMax_;
					}
					TextLayout.Draw(g, LT("<0>領へ <co=60,100,200><1>%</co> 進軍中", apdat_.lordData_[apdat_.warLord_].name_ + "\t" + per), wnd[WNDRET_LEFT] + 5, y, wnd[WNDRET_WIDTH] - 10, 12, g.GetColor(), 0, 34);
				}
			}
		} else if (type_ == 29) {
			// Shop list: qary1_[page_] holds boxed item ids for the page's category tab. Six rows
			// are shown from scrollValue_. mode_ 0 adds an owned column, and mode_ 1 adds attack
			// and defence columns from equipStatus_[4] and [5].
			int[] wnd = DrawWindow(g, 218, 186, "かぼちゃ家", 8, 24, 21, WNDFLAG_BOX, page_, tabs_.Length);

			int x = wnd[WNDRET_BOX_LEFT] + 10;
			int y = GetBoxHeaderY(wnd[WNDRET_BOX_TOP]);

			int tab = tabs_[page_];
			var list = qary1_[page_];

			DrawScroll(g, wnd, list.Size(), 6, 0, 131072);

			g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
			g.DrawString("価格", wnd[WNDRET_BOX_RIGHT] - 10, y, 4);
			int tx = wnd[WNDRET_BOX_RIGHT] - 95;
			int ax = wnd[WNDRET_BOX_RIGHT] - (95 - 30);
			if (mode_ == 0) {
				g.DrawString("所有", ax - 10, y, 2);
			} else {
				g.DrawString("攻撃", tx, y, 2);
				g.DrawString("防御", ax, y, 2);
			}
			tx += 2;
			ax -= 2;

			apdat_.DrawResident(g, x, y + 15, 1, 1, apdat_.characters_[4].talk_);
			// Tab value -1 and -2 have their own headings. Any other value indexes
			// ItemData.CATEGORYNAMES.
			if (tabs_[page_] == -1) {
				g.DrawString("全て", x + 20, y);
			} else if (tabs_[page_] == -2) {
				g.DrawString("その他", x + 20, y);
			} else {
				g.DrawString(ItemData.CATEGORYNAMES[tabs_[page_]], x + 20, y);
			}

			y = wnd[WNDRET_BOX_TOP] + 7;
			for (int n = scrollValue_; n < scrollValue_ + 6; n++) {
				if (n >= list.Size()) {
					break;
				}
				int itemId = ((java.lang.JInteger)list.ElementAt(n)).IntValue();
				var item = apdat_.itemData_[itemId];

				int color = (select_ != n) ? (Graphics.GetColorOfRGB(30, 30, 30)) : (apdat_.COLOR_SELECT_TEXT);
				if (select_ == n) {
					int x2 = x + 20;
					g.SetColor(apdat_.COLOR_SELECT_BG);
					g.FillRect(x2 - 1, y - 1, wnd[WNDRET_BOX_RIGHT] - 10 - x2 + 2, 14);
				}

				int x3 = x + 20;
				// Touch id 11 carries the list index n, not the visible row, in the low bits of
				// 131072 | n.
				surface.GameView.AddTouch(g, 11, x3 - 1, y - 1, wnd[WNDRET_BOX_RIGHT] - 10 - x3 + 2, 14, 131072 | n, TouchOption.Create(16));
				g.SetColor(color);
				g.DrawString(LF("10,,+1"), item.name_, x + 20, y, 17);
				g.SetColor(!apdat_.CheckMoney(item.price_) ? (Graphics.GetColorOfRGB(200, 0, 0)) : (color));
				g.DrawString(LF("10,,+1"), YEN(item.price_), wnd[WNDRET_BOX_RIGHT] - 10, y, 4);
				apdat_.DrawIcon(g, x, y - 3, item.icon_);
				if (item.new_) {
					apdat_.resCom_.DrawSeb(g, x - 6, y - 2, 28);
				}
				if (mode_ == 1) {
					if (item.CheckEquip()) {
						if (item.equipStatus_[4] != 0) {
							if (item.equipStatus_[4] < 0) {
								g.SetColor(200, 0, 0);
							} else {
								g.SetColor(30, 30, 30);
							}
							g.DrawString(LF("10,,+1"), item.equipStatus_[4], tx, y, 2);
						}
						if (item.equipStatus_[5] != 0) {
							if (item.equipStatus_[5] < 0) {
								g.SetColor(200, 0, 0);
							} else {
								g.SetColor(30, 30, 30);
							}
							g.DrawString(LF("10,,+1"), item.equipStatus_[5], ax, y, 2);
						}
					}
				} else if (mode_ == 0) {
					// The owned count is stock_ plus each village character who has this item
					// equipped in its slot. Null entries and characters outside the village are
					// skipped.
					int total = item.stock_;
					if (item.CheckEquip()) {
						int equippos = item.GetEquipPosition();
						for (int i = 0; i < apdat_.characters_.Length; ++i) {
							var chara = apdat_.characters_[i];
							if (chara == null) {
								continue;
							}
							if (!(chara.CheckVillage())) {
								continue;
							}
							if (chara.equip_[equippos] != item.id_) {
								continue;
							}
							total++;
						}
					}
					g.SetColor(30, 30, 30);
					g.DrawString(LF("10,+6,+1"), total, ax - 10, y, 2);
				}

				if (select_ == n) {
					apdat_.resCom_.seb[11].Draw(g, x - 10, y + 6, apdat_.resCom_.img, -1);
				}

				y += 16;

				// Every draw of a new item adds one to list2_[item.id_], so the count grows with
				// each frame the row is visible.
				if (item.new_) {
					list2_[item.id_]++;
				}
			}
			if (list.Size() == 0) {
				g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				g.DrawString(LF("10,,+1"), "在庫切れです", 120f, y, 2);
			}

			y = wnd[WNDRET_BOX_BOTTOM] - 21;

			// 装備アイテムなら
			ItemData item_ = null;
			// select_ can point past the list, for example on an empty page, and then item_ stays
			// null and no explanation is drawn.
			if (select_ < list.Size()) {
				item_ = apdat_.itemData_[((java.lang.JInteger)list.ElementAt(select_)).IntValue()];
			}
			// Equipment shows its spec block above the footer and its explanation in the footer.
			// Other items show their explanation under a rule and a purchase hint.
			if (item_ != null && item_.CheckEquip()) {
				DrawEquipItemSpeck(g, wnd, y, item_);
			} else {
				g.SetColor(apdat_.COLOR_RULED_LINE);
				g.DrawLine(wnd[WNDRET_BOX_LEFT] + 2, y, wnd[WNDRET_BOX_RIGHT] - 3, y);
				g.SetColor(60, 100, 200);
				if (item_ != null) {
					g.DrawString2(LF("10,,+1"), item_.explain_, 120, y + 4, 2);
				}
			}

			x = wnd[WNDRET_BOX_LEFT] + 5;
			y = GetBoxFooterY(wnd[WNDRET_BOX_BOTTOM]);
			if (item_ != null && item_.CheckEquip()) {
				g.SetColor(60, 100, 200);
				g.DrawString2(item_.explain_, 120, y, 2);
			} else {
				g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
				g.DrawString("タッチで購入します", 120f, y, 2);
			}
		} else if (type_ == 30) {
			// Participant layout: marker objects go at the qlist1_ offsets (shifted by 120, 35).
			// The first elementCount fighters of viewFighters_ are moved to those spots, so slots
			// beyond the fighter count keep only their marker.
			int[] wnd = DrawWindow(g, 218, 186, "合戦参加者", 8, 24, 21, WNDFLAG_BOX);

			var lordDt = lordData_;
			var stage = apdat_.stageData_[lordDt.field_];

			int x = wnd[WNDRET_BOX_LEFT] + 10;
			int y = GetBoxHeaderY(wnd[WNDRET_BOX_TOP]);

			g.SetColor(60, 100, 200);
			g.DrawString("合戦に参加する人を選びましょう", 120, y, 2);

			y = wnd[WNDRET_BOX_TOP] + 7;
			int zlen = 20 + 20 + 20;
			int z = y;
			int v = wnd[WNDRET_BOX_WIDTH] - 20;

			g.SetColor(0, 0, 0);
			g.DrawRect2(x - 1, z - 1, v + 2, zlen + 2);

			int max = 40;
			// Stages with 3 lines or fewer get a limit of 15 stage objects instead of 40.
			if (stage.lines_ <= 3) {
				max = 15;
			}

			MakeZStageObject(stage, x, z, v, zlen, max, 0);

			int baseY = z + zlen + 20;

			int tempx = 0;
			int tempz = 0;

			for (int n = 0; n < qlist1_.Length; n++) {
				tempx = 120 + qlist1_[n][0];
				tempz = 35 + qlist1_[n][1];
				apdat_.InsertGameObject(0, 13, -1, -((tempz + 100) * 100), 1, 0, tempx, baseY - tempz);

				if (n < apdat_.viewFighters_.elementCount) {
					Fighter f = (Fighter)apdat_.viewFighters_.elementData[n];
					f.x_ = tempx;
					f.z_ = tempz;

					f.UpdatePaintInfo(0, baseY);
					for (int nn = 0; nn < f.paintNum_; ++nn) {
						int[] paint = f.paintInfo_[nn];
						if (paint[1] == -1) {
							paint[1] = 2000 + n;
						}
						paint[2] = 10000 * 100;

						apdat_.InsertGameObject(0, paint[0], paint[1], paint[2], paint[3], paint[4], paint[5], paint[6], 0, paint[8]);
					}
				}
			}

			apdat_.Zsort(0);
			g.ClipRect(x, z, v, zlen, true);
			apdat_.DrawZSortObjects(g, 0);
			g.ClearClip();

			y = y + zlen + 5;

			// For each of the four soldier types, counts the shown fighters whose character has
			// that type. The number is drawn only when it is above zero.
			for (int n = 0; n < 4; n++) {
				var area = apdat_.GetEvenlyDivisionArea(wnd[WNDRET_BOX_LEFT] + 10, wnd[WNDRET_BOX_RIGHT] - 10, 0, n, 4);
				int xx = area[0] + (area[1] - area[0]) / 2;

				// 兵種ごとの人数
				int sum = 0;
				for (int nn = 0; nn < apdat_.viewFighters_.elementCount; nn++) {
					Fighter fighter = (Fighter)apdat_.viewFighters_.elementData[nn];
					if (fighter.GetCharacter().GetSoldierType() == n) {
						sum++;
					}
				}

				g.SetColor(60, 100, 200);
				g.DrawString(LordData.SOLDIERTYPENAMES[n], xx, y, 2);
				if (sum > 0) {
					apdat_.DrawNumImage(g, 44, ";", sum, string.Empty, xx, y + 16, 2, 2);
				}
			}

			y = wnd[WNDRET_BOX_BOTTOM] - 22;
			g.SetColor(apdat_.COLOR_RULED_LINE);
			g.DrawLine(wnd[WNDRET_BOX_LEFT] + 2, y, wnd[WNDRET_BOX_RIGHT] - 3, y);
			y += 5;
			g.SetColor(60, 100, 200);
			g.DrawString("進軍費用", wnd[WNDRET_BOX_LEFT] + 40, y);

			// The march cost covers the lord and list1_. It turns red when CheckMoney fails.
			int marchCost = lordDt.GetMarchCost(list1_);
			if (apdat_.CheckMoney(marchCost)) {
				g.SetColor(30, 30, 30);
			} else {
				g.SetColor(200, 0, 0);
			}
			g.DrawString(YEN(marchCost), wnd[WNDRET_BOX_RIGHT] - 40, y, 4);

			x = wnd[WNDRET_BOX_LEFT] + 5;
			y = GetBoxFooterY(wnd[WNDRET_BOX_BOTTOM]);

			// Three commands in evenly divided areas. In non-Japanese text the whole span widens
			// by 5 px on each side. select_ highlights one button, and each gets touch id 2 with
			// its index in 0x20000 | n.
			for (int n = 2; n >= 0; n--) {
				var xw = apdat_.GetEvenlyDivisionArea(wnd[WNDRET_BOX_LEFT] + ((!Jp()) ? (-5) : (0)), wnd[WNDRET_BOX_RIGHT] + ((!Jp()) ? (5) : (0)), 0, n, 3);
				string s = string.Empty;
				if (n == 0) {
					s = "参加者";
				} else if (n == 1) {
					s = "配置変更";
				} else if (n == 2) {
					s = "出陣する";
				}

				g.SetColor(30, 30, 30);
				int[] xywh = DrawCommand(LF("9,,+2"), g, s, xw[0] + (xw[1] - xw[0]) / 2, y, 2, select_ == n, 5, select_ == n);
				surface.GameView.AddTouch(g, 2, xywh[0], xywh[1], xywh[2], xywh[3], 0x20000 | n);
			}

		} else {
			// Every type_ not matched above is drawn by DrawVillageWindows.
			DrawVillageWindows(g);
		}
	}
}
}
