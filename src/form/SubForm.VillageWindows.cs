/*
 * Draws the body of the village-side subwindow that type_ selects: research list, troop strength
 * upgrade, training, new-game setup, material sale permissions, unit formation, equipment change,
 * village info, income report and facility list. Every other type goes to DrawListWindows. Each
 * branch calls DrawWindow for a rectangle array read through the WNDRET_BOX_* indices, lays rows
 * out from the box top, and ends with a hint line at the y from GetBoxFooterY. Branches read
 * SubForm state such as select_, scrollValue_, page_, mode_, frame_, loopCounter_, value1_,
 * list1_, list2_, qlist1_, textAry_ and chara_. Touch regions are registered through
 * GameView.AddTouch while rows are drawn, so only what is drawn this frame gets a touch target.
 */
using bririlin.unity.surface;
using bririlin.unity.graph;
using bririlin.unity.ui;
using bririlin.unity.util;
using data;
using main;
using surface;

namespace form {
public partial class SubForm : MyFormBase {
	/// <summary>
	/// A single if/else chain on type_; most branches return as soon as their window is finished,
	/// and the final else hands every unmatched type to DrawListWindows.
	/// </summary>
	private void DrawVillageWindows(Graphics g) {
		if (type_ == 32) {
			// sr holds the inner box edges, and every later coordinate in this branch is an offset
			// from those edges.
			int[] sr = this.DrawWindow(g, 218, 186, "研究", 8, 24, 21, WNDFLAG_BOX);
			int left = sr[WNDRET_BOX_LEFT] + 10;
			int y = this.GetBoxHeaderY(sr[WNDRET_BOX_TOP]);
			// The scroll bar gets the full list length and a page of 6, which matches the loop
			// below that shows rows scrollValue_ to scrollValue_ + 5.
			this.DrawScroll(g, sr, list1_.Length, 6, 0, 131072);
			y = this.GetBoxHeaderY(sr[WNDRET_BOX_TOP]);
			g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
			g.DrawString("費用", sr[WNDRET_BOX_RIGHT] - 10, y, Graphics.HALIGN_RIGHT);
			// List rows start 10 pixels below the box top and advance 16 pixels each.
			y = sr[WNDRET_BOX_TOP] + 10;
			// With an empty list only this message is drawn; the row loop exits at once and
			// selected stays null, so no detail block is drawn.
			if(list1_.Length == 0) {
				g.SetColor(30, 30, 30);
				g.DrawString(LF("10,,+1"), "研究出来る物がありません", 120, y, Graphics.HALIGN_CENTER);
			}
			// Shows at most 6 rows. For example, scrollValue_ 3 with 7 entries draws rows 3 to 6
			// and then stops at the bounds check.
			for(int row = this.scrollValue_; row < this.scrollValue_ + 6; row++) {
				if(row >= list1_.Length) {
					break;
				}
				// list1_ holds indices into itemData_, not item objects.
				data.ItemData item = this.apdat_.itemData_[list1_[row]];
				if(this.select_ == row) {
					g.SetColor(this.apdat_.COLOR_SELECT_BG);
					// The highlight spans from the name column (left + 20) to 10 pixels inside the
					// right edge.
					g.FillRect(left + 20 - 1, y - 1, sr[WNDRET_BOX_RIGHT] - 10 - (left + 20) + 1, 14);
				}
				int touchX = left + 20;
				// The touch rectangle is one pixel wider on each side than the highlight. Its
				// value ORs the row index into 131072, the same base passed to DrawScroll, so a
				// handler can recover which row was hit.
				GameView.AddTouch(g, 11, touchX - 1, y - 1, sr[WNDRET_BOX_RIGHT] - 10 - touchX + 2, 14, 131072 | row, TouchOption.Create(16));
				apdat_.resCom_.DrawSeb(g, left, y - 1, 20, item.GetIcon());
				g.SetColor(30, 30, 30);
				if(this.select_ == row) {
					g.SetColor(this.apdat_.COLOR_SELECT_TEXT);
				}
				g.DrawString(LF("10,,+1"), item.name_, left + 20, y);
				// The cost turns red when CheckMoney fails for labCost_; the colour set here also
				// applies to the cost string drawn next.
				if(!this.apdat_.CheckMoney(item.labCost_)) {
					g.SetColor(200, 0, 0);
				}
				g.DrawString(LF("10,,+1"), YEN(item.labCost_), sr[WNDRET_BOX_RIGHT] - 10, y, Graphics.HALIGN_RIGHT);
				// New items get an extra marker sprite. list2_ is indexed by item id, not by row,
				// and that entry is incremented each time the row is drawn while new_ is set.
				if(item.new_) {
					this.apdat_.resCom_.DrawSeb(g, left - 6, y - 2, 28);
					list2_[item.id_]++;
				}
				if(this.select_ == row) {
					this.apdat_.resCom_.seb[11].Draw(g, left - 10, y + 6, this.apdat_.resCom_.img, -1);
				}
				y += 16;
			}
			// The detail block sits 21 pixels above the box bottom, under a ruled line.
			y = sr[WNDRET_BOX_BOTTOM] - 21;
			data.ItemData selected = null;
			// selected stays null when select_ is past the end of list1_, which skips both the
			// detail block and the item-specific footers.
			if(this.select_ < list1_.Length) {
				selected = this.apdat_.itemData_[list1_[this.select_]];
			}
			if(selected != null) {
				g.SetColor(this.apdat_.COLOR_RULED_LINE);
				g.DrawLine(sr[WNDRET_BOX_LEFT] + 2, y, sr[WNDRET_BOX_RIGHT] - 3, y, 1f);
				// Category 7 items show their productMaterial_ pairs. Element 0 is an itemData_
				// index for the name and element 1 is the count. The sale price follows on the
				// same line.
				if(selected.category_ == 7) {
					y += 4;
					g.SetColor(60, 100, 200);
					for(int m = 0; m < selected.productMaterial_.Length; m++) {
						int[] material = selected.productMaterial_[m];
						// Material m gets column m of 2 from GetEvenlyDivisionArea; area[0] is
						// used as the name's x and area[1] as the right-aligned count's x. All
						// materials share one y.
						int[] area = this.apdat_.GetEvenlyDivisionArea(sr[WNDRET_BOX_LEFT] + 10, 140, 10, m, 2);
						g.SetColor(60, 100, 200);
						g.DrawString(this.apdat_.itemData_[material[0]].name_, area[0], y);
						g.SetColor(30, 30, 30);
						g.DrawString(LT("<0>個", material[1]), area[1], y, Graphics.HALIGN_RIGHT);
					}
					g.SetColor(60, 100, 200);
					g.DrawString("売価", sr[WNDRET_BOX_RIGHT] - 50, y, Graphics.HALIGN_RIGHT);
					g.SetColor(30, 30, 30);
					g.DrawString(YEN(selected.price_), sr[WNDRET_BOX_RIGHT] - 10, y, Graphics.HALIGN_RIGHT);
				} else if(selected.CheckEquip()) {
					this.DrawEquipItemSpeck(g, sr, y, selected);
				} else {
					g.SetColor(60, 100, 200);
					g.DrawString2(selected.explain_, 120, y + 4, Graphics.HALIGN_CENTER);
				}
			}
			// The footer text depends on the selection. Category 7 names the chip model at
			// saleFacility_[0]; equip items repeat explain_; anything else gets the start-research
			// hint. Each case returns, so only one is drawn.
			y = this.GetBoxFooterY(sr[WNDRET_BOX_BOTTOM]);
			if(selected != null && selected.category_ == 7) {
				g.SetColor(30, 30, 30);
				g.DrawString2(LT("<co=60,100,200><0></co>で販売出来ます", this.apdat_.chipModels_[selected.saleFacility_[0]].name_), 120, y, Graphics.HALIGN_CENTER);
				return;
			}
			if(selected != null && selected.CheckEquip()) {
				g.SetColor(60, 100, 200);
				g.DrawString2(selected.explain_, 120, y, Graphics.HALIGN_CENTER);
				return;
			}
			g.SetColor(60, 100, 200);
			g.DrawString("タッチで研究を開始します", 120, y, Graphics.HALIGN_CENTER);
			return;
		}
		else if(type_ == 33) {
			// Window for raising troop strength. mode_ 0 is the selectable list, mode 1 the
			// progress animation, and mode 2 the result list showing the gain.
			int[] rect = this.DrawWindow(g, 218, 131, "兵力の増強", 8, 8, 21, WNDFLAG_BOX);
			int left = rect[WNDRET_BOX_LEFT] + 10;
			int y = this.GetBoxHeaderY(rect[WNDRET_BOX_TOP]);
			// Only the lord at index 0 is used for powers, costs and soldier looks.
			data.LordData lord = this.apdat_.lordData_[0];
			// list1_[select_] is read before any mode check, so select_ must index list1_ in every
			// mode; the value picks the portrait soldier and the mode 1 caption.
			int selectedType = list1_[this.select_];
			y = this.GetBoxHeaderY(rect[WNDRET_BOX_TOP]);
			y = rect[WNDRET_BOX_TOP] + 10;
			int portraitHeight = 72;
			// Frame sprite, then a clip to its 50 x 72 interior so the figure cannot spill out;
			// ClearClip below must follow before the list is drawn.
			this.apdat_.resGame_.DrawSeb(g, rect[WNDRET_BOX_LEFT] + 5 + 2, rect[WNDRET_BOX_TOP] + 5 + 2, 24, 1);
			g.SetClip(rect[WNDRET_BOX_LEFT] + 5 + 2, rect[WNDRET_BOX_TOP] + 5 + 2, 50, portraitHeight);
			int humanX = rect[WNDRET_BOX_LEFT] + 5 + 20;
			int humanY = rect[WNDRET_BOX_TOP] + 5 + portraitHeight - 5;
			// The portrait character is the first entry of the series that lord.soldiersChara_
			// assigns to the selected type.
			data.Character soldier = data.Character.seriesTable_[lord.soldiersChara_[selectedType]][0];
			if(this.mode_ == 0 || this.mode_ == 2) {
				this.apdat_.DrawHuman(g, humanX, humanY, this.apdat_.GetEquipSeb(soldier, 26), this.apdat_.GetBodyFrame(soldier, 3, this.frame_, false, 0), soldier.id_);
			}
			else if(this.mode_ == 1) {
				// During progress the body frame cycles frame_ % 12 for frames 0 to 35, then holds
				// at 100. For example, frame_ 25 gives 1 and frame_ 40 gives 100.
				int bodyFrame = this.frame_ % 12;
				if(this.frame_ >= 36) {
					bodyFrame = 100;
				}
				this.apdat_.DrawHuman(g, humanX, humanY, this.apdat_.GetEquipSeb(soldier, 26), this.apdat_.GetBodyFrame(soldier, 21, bodyFrame, false, 0), soldier.id_);
			}
			g.ClearClip();
			int listX = rect[WNDRET_BOX_LEFT] + 65;
			if(this.mode_ == 0 || this.mode_ == 2) {
				// Modes 0 and 2 list every type in list1_ 18 pixels apart with no scrolling.
				for(int row = 0; row < list1_.Length; row++) {
					int unitType = list1_[row];
					// A type counts as usable only when save_.ints[28 + unitType] is exactly 1.
					bool usable = this.apdat_.save_.ints[28 + unitType] == 1;
					int rowY = y + row * 18;
					// Highlight, touch region and cursor appear only in mode 0, so rows cannot be
					// chosen while the mode 2 result is shown.
					if(this.mode_ == 0 && this.select_ == row) {
						g.SetColor(this.apdat_.COLOR_SELECT_BG);
						g.FillRect(listX - 1, rowY - 1, rect[WNDRET_BOX_RIGHT] - 10 - listX + 2, 14);
					}
					if(this.mode_ == 0) {
						GameView.AddTouch(g, 2, listX - 1, rowY - 1, rect[WNDRET_BOX_RIGHT] - 10 - listX + 2, 14, 131072 | row, TouchOption.Create(16));
					}
					if(this.mode_ == 0 && this.select_ == row) {
						g.SetColor(this.apdat_.COLOR_SELECT_TEXT);
					}
					else {
						g.SetColor(30, 30, 30);
					}
					// Grey for unusable types overrides the selection colour set just above.
					if(!usable) {
						g.SetColor(128, 128, 128);
					}
					g.DrawString(LF("10,,+1"), LordData.SOLDIERTYPENAMES[unitType], listX, rowY);
					if(usable) {
						// The power number shifts 15 pixels right outside Japanese mode to fit
						// longer type names.
						this.apdat_.DrawForceNum(g, lord.GetSoldierPowerMax(unitType), listX + 55 + (MyFormBase.Jp() ? 0 : 15), rowY, Graphics.HALIGN_RIGHT);
						// In mode 2 the gain value1_ appears beside the selected row from frame 4
						// on, with its x offset eased by Graph.Easing over frame_ - 4.
						if(this.mode_ == 2 && this.value1_ > 0 && this.select_ == row && this.frame_ >= 4) {
							this.apdat_.DrawNumImage(g, 44, ";", this.value1_, "", listX + 55 + (MyFormBase.Jp() ? 0 : 15) + 2 + Graph.Easing(0, 5, 3, this.frame_ - 4, 80), rowY + 1, Graphics.HALIGN_LEFT);
						}
						// The upgrade cost is shown only in mode 0 and only while the type's max
						// power is below GetSoldierPowerMaxLimit; it is red when unaffordable.
						if(this.mode_ == 0 && lord.GetSoldierPowerMax(unitType) < lord.GetSoldierPowerMaxLimit()) {
							g.SetColor(30, 30, 30);
							int cost = lord.GetSoldierUpCost(unitType);
							if(!this.apdat_.CheckMoney(cost)) {
								g.SetColor(200, 0, 0);
							}
							g.DrawString(LF("10,,+1"), YEN(cost), rect[WNDRET_BOX_RIGHT] - 10, rowY, Graphics.HALIGN_RIGHT);
						}
					}
					else {
						g.SetColor(128, 128, 128);
						g.DrawString(LF("10,,+1"), "運用不可", rect[WNDRET_BOX_RIGHT] - 10, rowY, Graphics.HALIGN_RIGHT);
					}
					if(this.mode_ == 0 && this.select_ == row) {
						this.apdat_.resCom_.DrawSeb(g, rect[WNDRET_BOX_RIGHT] - 10 + 10, rowY + 5, 10);
					}
					// This marker flag is read at save_.ints[42 + row], by row position rather
					// than by unitType.
					if(this.apdat_.save_.ints[42 + row] == 1) {
						this.apdat_.resCom_.DrawSeb(g, listX - 6, rowY - 6, 28);
					}
				}
				// Once mode 2 has no gain left to show, sprite 48 is advanced with Frame() on each
				// draw and placed at the bottom right.
				if(this.mode_ == 2 && this.value1_ <= 0) {
					this.apdat_.resCom_.seb[48].Frame();
					this.apdat_.resCom_.DrawSeb(g, rect[WNDRET_BOX_RIGHT] - 10, rect[WNDRET_BOX_BOTTOM] - 8, 48);
				}
			}
			else if(this.mode_ == 1) {
				// centerX is the midpoint between the list column and the right margin.
				int centerX = listX + (rect[WNDRET_BOX_RIGHT] - 10 - listX) / 2;
				g.SetColor(60, 100, 100);
				g.DrawString(LF("11,,+1"), LT("<0>の増強中", LordData.SOLDIERTYPENAMES[selectedType]), centerX, y + 15, Graphics.HALIGN_CENTER);
				// From frame 50 the completion word slides up into a 12-pixel clip band. ClampMax
				// stops it at frame 62: frame_ 56 draws it at y + 46, and frame_ 62 or later at y
				// + 40. Before frame 50 the gauge is drawn with frame_ instead.
				if(this.frame_ >= 50) {
					g.SetClip(0, y + 40, 240, 12);
					g.SetColor(30, 30, 30);
					g.DrawString(LF("11,,+1"), "完了", centerX, y + 40 + 12 - AppData.ClampMax(this.frame_ - 50, 12), Graphics.HALIGN_CENTER);
					g.ClearClip();
				}
				else {
					this.apdat_.DrawRankingGauge(g, listX + 20, y + 40, rect[WNDRET_BOX_RIGHT] - 10 - 20 - (listX + 20), this.frame_, 40, 0);
				}
			}
			y = this.GetBoxFooterY(rect[WNDRET_BOX_BOTTOM]);
			// Mode 0 hints are checked in order: limit reached first, then not usable, otherwise
			// touch to upgrade.
			if(this.mode_ == 0) {
				g.SetColor(60, 100, 200);
				if(lord.GetSoldierPowerMax(list1_[this.select_]) < lord.GetSoldierPowerMaxLimit()) {
					if(this.apdat_.save_.ints[28 + list1_[this.select_]] == 0) {
						g.DrawString("この部隊はまだ運用出来ません", 120, y, Graphics.HALIGN_CENTER);
						return;
					}
					g.DrawString("タッチで兵力を増強します", 120, y, Graphics.HALIGN_CENTER);
					return;
				}
				else {
					g.DrawString("これ以上増やせません", 120, y, Graphics.HALIGN_CENTER);
					return;
				}
			}
			else {
				// Modes 1 and 2 draw no footer text and only register AddTouch(2) without a
				// rectangle.
				GameView.AddTouch(2);
				return;
			}
		}
		else if(type_ == 34) {
			// Training window for chara_. It uses the same three-mode layout as the troop window
			// but lists character statuses instead of unit types.
			int[] rect = this.DrawWindow(g, 218, 150, "修行", 8, 24, 8, WNDFLAG_BOX);
			int left = rect[WNDRET_BOX_LEFT] + 10;
			int y = this.GetBoxHeaderY(rect[WNDRET_BOX_TOP]);
			int listX = rect[WNDRET_BOX_LEFT] + 85;
			y = this.GetBoxHeaderY(rect[WNDRET_BOX_TOP]);
			g.SetColor(30, 30, 30);
			g.DrawString(LF(null, g, this.chara_.name_, 72), this.chara_.name_, rect[WNDRET_BOX_LEFT] + 42, y, Graphics.HALIGN_CENTER);
			this.apdat_.resCom_.DrawSeb(g, listX + 30, y, 23);
			// A level sprite and chara_.level_ are drawn in the header to the right of the name.
			this.apdat_.DrawNumImage(g, 32, this.chara_.level_, listX + 75, y, Graphics.HALIGN_LEFT, Graphics.HALIGN_RIGHT);
			y = rect[WNDRET_BOX_TOP] + 10;
			int portraitHeight = 72;
			this.apdat_.resGame_.DrawSeb(g, rect[WNDRET_BOX_LEFT] + 5 + 2, rect[WNDRET_BOX_TOP] + 5 + 2, 24, 2);
			// The portrait clip is 70 pixels wide here, against 50 in the troop window, and the
			// figure sits 5 pixels further right.
			g.SetClip(rect[WNDRET_BOX_LEFT] + 5 + 2, rect[WNDRET_BOX_TOP] + 5 + 2, 70, portraitHeight);
			int humanX = rect[WNDRET_BOX_LEFT] + 5 + 20 + 5;
			int humanY = rect[WNDRET_BOX_TOP] + 5 + portraitHeight - 5;
			if(this.mode_ == 0 || this.mode_ == 2) {
				this.apdat_.DrawHuman(g, humanX, humanY, this.apdat_.GetEquipSeb(this.chara_, 26), this.apdat_.GetBodyFrame(this.chara_, 3, this.frame_, false, 0), this.chara_.id_);
			}
			else if(this.mode_ == 1) {
				int bodyFrame = this.frame_ % 12;
				if(this.frame_ >= 36) {
					bodyFrame = 100;
				}
				this.apdat_.DrawHuman(g, humanX, humanY, this.apdat_.GetEquipSeb(this.chara_, 26), this.apdat_.GetBodyFrame(this.chara_, 21, bodyFrame, false, 0), this.chara_.id_);
			}
			g.ClearClip();
			if(this.mode_ == 0 || this.mode_ == 2) {
				// One row per qlist1_ entry. The status id comes from Character.MAIN_STATUS at the
				// same index, qlist1_[row][0] is the shown value, and qlist1_[row][1] is the gain
				// shown in mode 2 when positive.
				for(int row = 0; row < this.qlist1_.Length; row++) {
					int status = data.Character.MAIN_STATUS[row];
					int rowY = y + row * 18;
					// Only mode 0 highlights; unlike the troop window, rows here register no touch
					// regions.
					if(this.mode_ == 0 && this.select_ == row) {
						g.SetColor(this.apdat_.COLOR_SELECT_BG);
						g.FillRect(listX - 1, rowY - 1, rect[WNDRET_BOX_RIGHT] - 10 - listX + 2, 14);
					}
					if(this.mode_ == 0 && this.select_ == row) {
						g.SetColor(this.apdat_.COLOR_SELECT_TEXT);
					}
					else {
						g.SetColor(30, 30, 30);
					}
					g.DrawString(Character.STATUSNAME[status], listX, rowY);
					this.apdat_.DrawForceNum(g, this.qlist1_[row][0], listX + 75, rowY, Graphics.HALIGN_RIGHT);
					if(this.mode_ == 2 && this.qlist1_[row][1] > 0 && this.frame_ >= 4) {
						this.apdat_.DrawNumImage(g, 44, ";", this.qlist1_[row][1], "", listX + 75 + 2 + Graph.Easing(0, 5, 3, this.frame_ - 4, 80), rowY + 1, Graphics.HALIGN_LEFT);
					}
				}
				// value1_ 1 slides the result message up over the first 12 frames, and value1_ 2
				// shows it fixed along with the animated sprite 48. A learned skill replaces the
				// generic status-rise message when skillData_ is set.
				if(this.mode_ == 2 && this.value1_ >= 1) {
					int messageY = rect[WNDRET_BOX_BOTTOM] - 18;
					g.SetClip(0, messageY - 1, 240, 14);
					if(this.value1_ == 1) {
						// For example, frame_ 4 pushes the message 8 pixels down, and from frame
						// 12 on it rests at its final row.
						messageY += 12 - AppData.ClampMax(this.frame_, 12);
					}
					g.SetColor(60, 100, 200);
					if(this.skillData_ != null) {
						g.DrawString2(LT("<0> <co=30,30,30>を習得しました!!</co>", this.skillData_.name_), 120, messageY, Graphics.HALIGN_CENTER);
					}
					else {
						g.DrawString("能力値が上昇しました!!", 120, messageY, Graphics.HALIGN_CENTER);
					}
					g.ClearClip();
				}
				if(this.mode_ == 2 && this.value1_ == 2) {
					this.apdat_.resCom_.seb[48].Frame();
					this.apdat_.resCom_.DrawSeb(g, rect[WNDRET_BOX_RIGHT] - 10, rect[WNDRET_BOX_BOTTOM] - 8, 48);
				}
			}
			else if(this.mode_ == 1) {
				int centerX = listX + (rect[WNDRET_BOX_RIGHT] - 10 - listX) / 2;
				g.SetColor(60, 100, 100);
				g.DrawString("修行中", centerX, y + 15, Graphics.HALIGN_CENTER);
				if(this.frame_ >= 50) {
					g.SetClip(0, y + 40, 240, 12);
					g.SetColor(30, 30, 30);
					g.DrawString("完了", centerX, y + 40 + 12 - AppData.ClampMax(this.frame_ - 50, 12), Graphics.HALIGN_CENTER);
					g.ClearClip();
				}
				else {
					this.apdat_.DrawRankingGauge(g, listX + 20, y + 40, rect[WNDRET_BOX_RIGHT] - 10 - 20 - (listX + 20), this.frame_, 40, 0);
				}
			}
			y = this.GetBoxFooterY(rect[WNDRET_BOX_BOTTOM]);
			// Unlike the troop window, AddTouch(2) is registered here in every mode.
			GameView.AddTouch(2);
			return;
		}
		else if(type_ == 35) {
			// When list1_ has entries the window grows by 60 pixels to fit the villager creation
			// section.
			int width = 198;
			int height = 116;
			if(list1_.Length > 0) {
				height += 60;
			}
			int[] rect = this.DrawWindow(g, width, height, "ニューゲーム", 8, 24, 21, WNDFLAG_BOX);
			int left = rect[WNDRET_BOX_LEFT] + 10;
			int y = this.GetBoxHeaderY(rect[WNDRET_BOX_TOP]);
			// Command indices follow the layout. With no villager section they are village name 0,
			// family name 1 and start 2. With one, villager name is 2, copy source is 3 and start
			// moves to 4. Unused indices stay -1.
			int villageNameIndex = 0;
			int familyNameIndex = 1;
			int startIndex = 2;
			int residentNameIndex = -1;
			int copySourceIndex = -1;
			int itemCount = 3;
			if(list1_.Length > 0) {
				residentNameIndex = 2;
				copySourceIndex = 3;
				startIndex = 4;
				itemCount = 5;
			}
			y = this.GetBoxHeaderY(rect[WNDRET_BOX_TOP]);
			// The guide line joins a movement hint with an action hint chosen by the selected
			// index.
			string guide = LT("↑↓で移動") + " ";
			if(this.select_ == villageNameIndex) {
				guide += LT("タッチで変更");
			}
			else if(this.select_ == familyNameIndex) {
				guide += LT("タッチで変更");
			}
			else if(this.select_ == startIndex) {
				guide += LT("タッチでｽﾀｰﾄ");
			}
			else if(this.select_ == residentNameIndex) {
				guide += LT("タッチで変更");
			}
			else if(this.select_ == copySourceIndex) {
				guide += LT("タッチで変更");
			}
			g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
			g.DrawString(guide, 120, y, Graphics.HALIGN_CENTER);
			y = rect[WNDRET_BOX_TOP] + 10;
			// Rows 0 and 1 are the village and family names from textAry_[0] and textAry_[1], 20
			// pixels apart. Each is drawn with DrawCommand, whose returned rectangle is passed
			// straight to AddTouch.
			for(int row = 0; row < 2; row++) {
				int rowY = y + row * 20;
				if(row == villageNameIndex) {
					g.SetColor(60, 100, 200);
					g.DrawString(LF("10,,+1"), "里の名前", rect[WNDRET_BOX_LEFT] + 10, rowY);
					g.SetColor(30, 30, 30);
					int[] nameArea = this.DrawCommand(LF("10,,+1", g, this.textAry_[row], 84), g, this.textAry_[row], rect[WNDRET_BOX_RIGHT] - 10, rowY, Graphics.HALIGN_RIGHT, this.select_ == villageNameIndex, this.select_ == villageNameIndex);
					GameView.AddTouch(g, 2, nameArea[0], nameArea[1], nameArea[2], nameArea[3], 131072 | villageNameIndex, TouchOption.Create(256));
				}
				else if(row == familyNameIndex) {
					g.SetColor(60, 100, 200);
					g.DrawString(LF("10,,+1"), "家の苗字", rect[WNDRET_BOX_LEFT] + 10, rowY);
					g.SetColor(30, 30, 30);
					g.DrawString(LF("10,,+1"), "家", rect[WNDRET_BOX_RIGHT] - 10, rowY, Graphics.HALIGN_RIGHT);
					g.SetColor(30, 30, 30);
					// The family name's right edge sits 22 pixels left of the margin, leaving room
					// for the fixed suffix drawn just above.
					int[] familyArea = this.DrawCommand(LF("10,-5,+1", g, this.textAry_[row], 79), g, this.textAry_[row], rect[WNDRET_BOX_RIGHT] - 10 - 12 - 10, rowY, Graphics.HALIGN_RIGHT, this.select_ == familyNameIndex, this.select_ == familyNameIndex);
					GameView.AddTouch(g, 2, familyArea[0], familyArea[1], familyArea[2], familyArea[3], 131072 | familyNameIndex, TouchOption.Create(256));
				}
			}
			if(this.list1_.Length > 0) {
				int sectionY = y + 40;
				g.SetColor(this.apdat_.COLOR_RULED_LINE);
				// Two ruled lines flank the centred section heading, leaving a gap between x 84
				// and x 156.
				g.DrawLine(rect[WNDRET_BOX_LEFT] + 2, sectionY + 6, 60 + 24, sectionY + 6, 1f);
				g.DrawLine(120 + 36, sectionY + 6, rect[WNDRET_BOX_RIGHT] - 3, sectionY + 6, 1f);
				g.SetColor(60, 100, 200);
				g.DrawString(LF("10,,+1"), "村人の作成", 120, sectionY, Graphics.HALIGN_CENTER);
				sectionY += 20;
				g.SetColor(60, 100, 200);
				g.DrawString(LF("10,,+1"), "名前", 80, sectionY);
				g.SetColor(30, 30, 30);
				int[] area = this.DrawCommand(LF("10,,+1", g, this.textAry_[2], 72), g, this.textAry_[2], rect[WNDRET_BOX_RIGHT] - 10, sectionY, Graphics.HALIGN_RIGHT, this.select_ == residentNameIndex, this.select_ == residentNameIndex);
				GameView.AddTouch(g, 2, area[0], area[1], area[2], area[3], 131072 | residentNameIndex, TouchOption.Create(256));
				sectionY += 20;
				g.SetColor(60, 100, 200);
				g.DrawString(LF("10,,+1"), "ｺﾋﾟｰ元", 80, sectionY);
				g.SetColor(30, 30, 30);
				// The copy source is characters_[list1_[value1_]], so value1_ must be a valid
				// index into list1_ whenever the section is shown.
				area = this.DrawCommand(LF("10,,+1"), g, apdat_.characters_[this.list1_[this.value1_]].name_, rect[WNDRET_BOX_RIGHT] - 10, sectionY, Graphics.HALIGN_RIGHT, this.select_ == copySourceIndex, this.select_ == copySourceIndex);
				GameView.AddTouch(g, 2, area[0], area[1], area[2], area[3], 131072 | copySourceIndex, TouchOption.Create(256));
				data.Character source = apdat_.characters_[this.list1_[this.value1_]];
				int equipSeb = this.apdat_.GetEquipSeb(source, 26);
				int bodyFrame = this.apdat_.GetBodyFrame(source, 3, this.loopCounter_, false, 0);
				// A preview of the copy source is centred between the box left and x 80 and
				// animated by loopCounter_.
				this.apdat_.DrawHuman(g, rect[WNDRET_BOX_LEFT] + (80 - rect[WNDRET_BOX_LEFT]) / 2, sectionY + 10, equipSeb, bodyFrame, source.id_);
			}
			y = this.GetBoxFooterY(rect[WNDRET_BOX_BOTTOM]);
			// The start command is drawn in the footer and shares the 131072 | index value scheme
			// with the other commands.
			int[] startArea = this.DrawCommand(g, "ｹﾞｰﾑをｽﾀｰﾄする", 120, y, Graphics.HALIGN_CENTER, this.select_ == startIndex, 1, this.select_ == startIndex);
			GameView.AddTouch(g, 2, startArea[0], startArea[1], startArea[2], startArea[3], 131072 | startIndex, TouchOption.Create(2));
			return;
		}
		else if(type_ == 36) {
			int[] rect = this.DrawWindow(g, 208, 147, "材料情報", 8, 24, 21, WNDFLAG_BOX);
			int left = rect[WNDRET_BOX_LEFT] + 10;
			int y = this.GetBoxHeaderY(rect[WNDRET_BOX_TOP]);
			y = this.GetBoxHeaderY(rect[WNDRET_BOX_TOP]);
			int nameX = left + 20;
			int stockX = left + 90;
			// Columns are the icon and name at left + 20, stock right-aligned at left + 90, and
			// the permission toggle centred 42 pixels from the right.
			int permitX = rect[WNDRET_BOX_RIGHT] - 42;
			g.SetColor(60, 100, 200);
			g.DrawString(LF(",-20"), "材料", nameX, y);
			g.DrawString("在庫", stockX, y, Graphics.HALIGN_RIGHT);
			g.DrawString("販売許可", permitX, y, Graphics.HALIGN_CENTER);
			y = rect[WNDRET_BOX_TOP] + 12;
			// selectedItem is the item id at the cursor and marks which row's toggle is
			// highlighted.
			int selectedItem = this.list1_[this.select_];
			// Exactly item ids 0 to 2 are listed, 24 pixels apart. Rows whose state_ is not 3 show
			// dashes and get no toggle or touch regions.
			for(int id = 0; id < 3; id++) {
				data.ItemData item = apdat_.itemData_[id];
				if(item.state_ == 3) {
					this.apdat_.resCom_.DrawSeb(g, left, y - 1, 20, item.icon_);
					g.SetColor(30, 30, 30);
					g.DrawString(item.name_, nameX, y);
					g.DrawString(LT("<0>個", this.list2_[id]), stockX, y, Graphics.HALIGN_RIGHT);
					if(selectedItem == id) {
						g.SetColor(this.apdat_.COLOR_SELECT_BG);
						g.FillRect(permitX - 23, y - 1, 46, 14);
						g.SetColor(this.apdat_.COLOR_SELECT_TEXT);
					}
					// Permission is stored per item at save_.ints[35 + id]; only the value 1 shows
					// as allowed.
					g.DrawString((this.apdat_.save_.ints[35 + id] != 1) ? "しない" : "する", permitX, y, Graphics.HALIGN_CENTER);
					// The arrow bob offset runs 2 to 5. For example, loopCounter_ 37 gives 37 / 5
					// = 7, 7 % 4 = 3, so the offset is 5.
					int arrowOffset = 2 + this.loopCounter_ / 5 % 4;
					// Both arrows send the same extended value. Since + binds before |, it is
					// (1114112 + (id << 16)) | toggled, where (value + 1) % 2 flips 0 and 1. For
					// example, id 1 currently allowed gives 1179648 | 0. The row part is
					// AppData.Search(list1_, id).
					GameView.AddTouch(g, 28, permitX - 28 - arrowOffset, y + 6, this.apdat_.resCom_.seb[1], 3, 131072 | AppData.Search(this.list1_, id), TouchOption.Create().Margin(40, 5, 20, 20).ExtendValues(1114112 + (id << 16) | (this.apdat_.save_.ints[35 + id] + 1) % 2));
					GameView.AddTouch(g, 29, permitX + 24 + arrowOffset, y + 6, this.apdat_.resCom_.seb[1], 1, 131072 | AppData.Search(this.list1_, id), TouchOption.Create().Margin(5, 40, 20, 20).ExtendValues(1114112 + (id << 16) | (this.apdat_.save_.ints[35 + id] + 1) % 2));
				}
				else {
					g.SetColor(128, 128, 128);
					g.DrawString("----", nameX, y);
					g.DrawString("--", stockX, y, Graphics.HALIGN_RIGHT);
				}
				y += 24;
			}
			y = this.GetBoxFooterY(rect[WNDRET_BOX_BOTTOM]);
			g.SetColor(60, 100, 200);
			g.DrawString("左右キーで販売許可の切り替え", 120, y, Graphics.HALIGN_CENTER);
			return;
		}
		else if(type_ == TYPE_FORMATION) {
			int[] rect = this.DrawWindow(g, 218, 210, "部隊配置", 8, 24, 21, WNDFLAG_BOX);
			int left = rect[WNDRET_BOX_LEFT] + 10;
			int y = this.GetBoxHeaderY(rect[WNDRET_BOX_TOP]);
			int right = rect[WNDRET_BOX_RIGHT] - 10;
			// A 3-pixel strip along the box's right edge gets its own touch region, given the list
			// length and 7, the number of rows the loop below shows.
			GameView.AddTouch(g, 16, rect[WNDRET_BOX_RIGHT] + 2, rect[WNDRET_BOX_TOP] + 1, 3, rect[WNDRET_BOX_BOTTOM] - rect[WNDRET_BOX_TOP] - 2, 262144, TouchOption.Create(new int[]
			{
				this.list1_.Length,
				7,
				131072
			}));
			y = this.GetBoxHeaderY(rect[WNDRET_BOX_TOP]);
			this.apdat_.resCom_.DrawSebAnchor(g, left + 35, y, 23, 4);
			g.SetColor(60, 100, 200);
			g.DrawString("配置箇所", rect[WNDRET_BOX_RIGHT] - 10 - 3, y, Graphics.HALIGN_RIGHT);
			y = rect[WNDRET_BOX_TOP] + 9;
			for(int row = this.scrollValue_; row < this.scrollValue_ + 7; row++) {
				if(row >= this.list1_.Length) {
					break;
				}
				// Entries of 1000 or more are unit-type banner rows holding type + 1000. They get
				// a tinted band, two sprites and the long type name, but no touch region. Smaller
				// entries are characters_ indices.
				if(this.list1_[row] >= 1000) {
					int unitType = this.list1_[row] - 1000;
					g.SetColor(200, 240, 255);
					g.FillRect(rect[WNDRET_BOX_LEFT] + 5, y - 1, rect[WNDRET_BOX_WIDTH] - 10, 14);
					this.apdat_.resBattle_.DrawSeb(g, 85, y + 12 + 2, 15, unitType * 2);
					this.apdat_.resBattle_.DrawSeb(g, 155, y + 12 + 2, 15, unitType * 2);
					g.SetColor(0, 0, 0);
					g.DrawString(LordData.SOLDIERTYPENAMES_LONG[unitType], 120, y, Graphics.HALIGN_CENTER);
				}
				else {
					data.Character member = this.apdat_.characters_[this.list1_[row]];
					if(this.select_ == row) {
						g.SetColor(this.apdat_.COLOR_SELECT_BG);
						// The selection band is 12 pixels wider outside Japanese mode.
						g.FillRect(left - 1, y - 1, 66 + (MyFormBase.Jp() ? 0 : 12), 14);
					}
					// The clip top at y - 3 stops the figure from drawing up into the previous
					// row.
					g.SetClip(0, y + 13 - 16, 240, 240);
					this.apdat_.DrawHuman(g, left + 7, y + 13, 1, 1, member.id_, 0, -1, -1);
					g.ClearClip();
					GameView.AddTouch(g, 11, left, y - 1, 64, 14, 131072 | row);
					this.apdat_.DrawNumImage(g, 62, member.level_, left + 35, y + 2, 0, 4);
					g.SetColor((this.select_ != row) ? this.apdat_.COLOR_FONT_BLACK : this.apdat_.COLOR_SELECT_TEXT);
					g.DrawString(LF("10,,+1"), member.omit_, left + 40, y);
					// The formation cells span from 100 to 45 pixels inside the right edge,
					// widened by 25 outside Japanese mode, and are split into 3 equal cells.
					int areaLeft = rect[WNDRET_BOX_RIGHT] - 65 - 35;
					int areaRight = rect[WNDRET_BOX_RIGHT] - 10 - 35;
					if(!MyFormBase.Jp()) {
						areaRight += 25;
					}
					for(int formation = 0; formation < 3; formation++) {
						int[] area = this.apdat_.GetEvenlyDivisionArea(areaLeft, areaRight, 0, formation, 3);
						int centerX = area[0] + (area[1] - area[0]) / 2;
						int soldierType = member.GetSoldierType();
						int labelWidth = 12;
						if(!MyFormBase.Jp()) {
							labelWidth = 24;
						}
						// The member's current formation_ cell gets a selection band sized to
						// labelWidth plus a pixel each side.
						if(member.formation_ == formation) {
							g.SetColor(this.apdat_.COLOR_SELECT_BG);
							g.FillRect(centerX - labelWidth / 2 - 1, y - 1, labelWidth + 2, 14);
							g.SetColor(this.apdat_.COLOR_SELECT_TEXT);
						}
						g.DrawString(LF("8,,+2"), data.Character.FORMATIONNAME[formation], centerX, y, Graphics.HALIGN_CENTER);
					}
					int arrowOffset = 0 + this.loopCounter_ / 5 % 4;
					// The left arrow requests (formation_ - 1 + 3) % 3 and the right arrow
					// (formation_ + 1 + 3) % 3, wrapping through 0 to 2. For example, formation 0
					// gives 2 and 1; the + 3 keeps the left result non-negative. Member id and
					// target are packed by BitUtil.Join as sbytes.
					GameView.AddTouch(g, 28, areaLeft - arrowOffset - 5 - 1, y + 6, this.apdat_.resCom_.seb[1], 3, 131072 | row, TouchOption.Create().Margin(30, 10, 5, 5).ExtendValues(1376256 | BitUtil.Join((sbyte)member.id_, (sbyte)((member.formation_ - 1 + 3) % 3))).Flag(2));
					GameView.AddTouch(g, 29, areaRight + arrowOffset + 1 + 1, y + 6, this.apdat_.resCom_.seb[1], 1, 131072 | row, TouchOption.Create().Margin(10, 30, 5, 5).ExtendValues(1376256 | BitUtil.Join((sbyte)member.id_, (sbyte)((member.formation_ + 1 + 3) % 3))).Flag(2));
				}
				y += 20;
			}
			y = this.GetBoxFooterY(rect[WNDRET_BOX_BOTTOM]);
			// Footer details appear only when the cursor is on a character row: in range, not -1,
			// and below 1000.
			if(this.select_ < this.list1_.Length && this.list1_[this.select_] != -1 && this.list1_[this.select_] < 1000) {
				data.Character selected = apdat_.characters_[this.list1_[this.select_]];
				data.SkillData skillData = selected.GetSkill();
				int x = rect[WNDRET_BOX_LEFT];
				g.SetColor(60, 100, 200);
				g.DrawString("体力", x, y);
				this.apdat_.DrawNumImage(g, 38, selected.GetStatus(0), x + 50, y + 1, 0, 4);
				x += 56;
				g.SetColor(60, 100, 200);
				g.DrawString("攻撃", x, y);
				this.apdat_.DrawNumImage(g, 38, selected.GetStatus(4), x + 50, y + 1, 0, 4);
				x += 56;
				x += 5;
				// A skill icon and name follow the two stats only when GetSkill returns one.
				if(skillData != null) {
					g.SetColor(30, 30, 30);
					this.apdat_.resCom_.DrawSeb(g, x, y - 1, 20, skillData.icon_);
					g.DrawString(LF("10,,+1"), skillData.name_, x + 20, y);
					return;
				}
			}
		}
		else if(type_ == TYPE_EQUIP) {
			// qlist1_ holds one array of item ids per equipment page, and page_ selects which
			// slot's list is shown.
			int[] rect = this.DrawWindow(g, 218, 190, "装備の変更", 8, 30, 21, WNDFLAG_BOX, this.page_, this.qlist1_.Length);
			int left = rect[WNDRET_BOX_LEFT] + 10;
			int y = this.GetBoxHeaderY(rect[WNDRET_BOX_TOP]);
			int[] items = this.qlist1_[this.page_];
			this.DrawScroll(g, rect, items.Length, 6, 0, 131072);
			int humanX = rect[WNDRET_BOX_LEFT] + 15;
			// The character is drawn at box top - 1, in the header area beside the title, with its
			// pet 6 pixels left and 3 lower.
			int humanY = rect[WNDRET_BOX_TOP] - 1;
			int equipSeb = this.apdat_.GetEquipSeb(this.chara_, 26);
			this.apdat_.DrawHuman(g, humanX, humanY, equipSeb, this.apdat_.GetBodyFrame(this.chara_, 3, this.loopCounter_, false, 0), this.chara_.id_);
			data.Character pet = this.chara_.GetPet();
			if(pet != null) {
				equipSeb = this.apdat_.GetEquipSeb(pet, 26);
				this.apdat_.DrawHuman(g, humanX + 10 - 8 - 8, humanY + 3, equipSeb, this.apdat_.GetBodyFrame(pet, 3, this.loopCounter_, false, 0), pet.id_);
			}
			// Page 0 uses the bare slot name and other pages add a suffix. Page 0 has an attack
			// column and page 2 a defence column; page 1 has no value header.
			string title = data.Character.EQUIPNAME[this.page_];
			if(this.page_ != 0) {
				title += "装備";
			}
			g.SetColor(60, 100, 200);
			g.DrawString(title, left + 30, y);
			if(this.page_ == 0) {
				g.DrawString("攻撃力", rect[WNDRET_BOX_RIGHT] - 60 + 6, y, Graphics.HALIGN_RIGHT);
			}
			else if(this.page_ == 2) {
				g.DrawString("防御力", rect[WNDRET_BOX_RIGHT] - 60 + 6, y, Graphics.HALIGN_RIGHT);
			}
			g.DrawString("残り", rect[WNDRET_BOX_RIGHT] - 10, y, Graphics.HALIGN_RIGHT);
			y = rect[WNDRET_BOX_TOP] + 7;
			for(int row = this.scrollValue_; row < this.scrollValue_ + 6; row++) {
				if(row >= items.Length) {
					break;
				}
				data.ItemData item = apdat_.itemData_[items[row]];
				g.SetColor(0, 0, 255);
				// The currently equipped item gets an "E" mark and a light blue band. The
				// selection band is drawn after it, so it covers the equipped band on the selected
				// row.
				if(item.id_ == this.chara_.equip_[this.page_]) {
					g.DrawString(LF("10,,+1"), "E", left, y);
				}
				int color = (this.select_ != row) ? Graphics.GetColorOfRGB(30, 30, 30) : this.apdat_.COLOR_SELECT_TEXT;
				if(item.id_ == this.chara_.equip_[this.page_]) {
					g.SetColor(0, 0, 255);
					int equippedX = left + 30;
					g.SetColor(180, 220, 255);
					g.FillRect(equippedX - 1, y - 1, rect[WNDRET_BOX_RIGHT] - 10 - equippedX + 2, 14);
				}
				if(this.select_ == row) {
					int selectX = left + 30;
					g.SetColor(this.apdat_.COLOR_SELECT_BG);
					g.FillRect(selectX - 1, y - 1, rect[WNDRET_BOX_RIGHT] - 10 - selectX + 2, 14);
				}
				int touchX = left + 30;
				TouchOption option = TouchOption.Create(16);
				GameView.AddTouch(g, 11, touchX - 1, y - 1, rect[WNDRET_BOX_RIGHT] - 10 - touchX + 2, 14, 131072 | row, option);
				this.apdat_.DrawIcon(g, left + 10, y - 1, item.icon_);
				// The name and count turn grey when out of stock or when the gender term fails:
				// gender 0 needs CheckEquipTerm(4) and gender 1 needs CheckEquipTerm(8). Other
				// gender values never grey by this rule.
				if(item.stock_ <= 0) {
					color = Graphics.GetColorOfRGB(128, 128, 128);
				}
				if((this.chara_.gender_ == 0 && !item.CheckEquipTerm(4)) || (this.chara_.gender_ == 1 && !item.CheckEquipTerm(8))) {
					color = Graphics.GetColorOfRGB(128, 128, 128);
				}
				g.SetColor(color);
				g.DrawString(LF("10,,+1"), item.name_, left + 30, y);
				g.DrawString(LF("10,,+1"), LT("<0>個", item.stock_), rect[WNDRET_BOX_RIGHT] - 10, y, Graphics.HALIGN_RIGHT);
				if(this.page_ == 0) {
					// Page 0 always shows equipStatus_[4], page 2 shows equipStatus_[5] only when
					// nonzero, and page 1 shows only the first nonzero stat with its short name.
					g.DrawString(LF("10,+10,+1"), item.equipStatus_[4], rect[WNDRET_BOX_RIGHT] - 60, y, Graphics.HALIGN_RIGHT);
				}
				else if(this.page_ == 2) {
					if(item.equipStatus_[5] != 0) {
						g.DrawString(LF("10,,+1"), item.equipStatus_[5], rect[WNDRET_BOX_RIGHT] - 60, y, Graphics.HALIGN_RIGHT);
					}
				}
				else if(this.page_ == 1) {
					for(int s = 0; s < item.equipStatus_.Length; s++) {
						if(item.equipStatus_[s] != 0) {
							g.SetColor(60, 100, 200);
							g.DrawString(LF("10,,+1"), Character.STATUSNAME_2CHARA[s], rect[WNDRET_BOX_RIGHT] + 6 - 60 - 20, y, Graphics.HALIGN_RIGHT);
							g.SetColor(30, 30, 30);
							g.DrawString(LF("10,,+1"), "+" + item.equipStatus_[s], rect[WNDRET_BOX_RIGHT] + 6 - 60 + 6, y, Graphics.HALIGN_RIGHT);
							break;
						}
					}
				}
				if(this.select_ == row) {
					this.apdat_.resCom_.seb[11].Draw(g, left - 10, y + 6, this.apdat_.resCom_.img, -1);
				}
				y += 16;
			}
			// With no items the message lands where the first row would be, since y was never
			// advanced.
			if(items.Length == 0) {
				g.SetColor(Graphics.GetColorOfRGB(128, 128, 128));
				g.DrawString(LF("10,,+1"), "装備品がありません", 120, y, Graphics.HALIGN_CENTER);
			}
			y = rect[WNDRET_BOX_BOTTOM] - 21;
			data.ItemData selected = null;
			if(this.select_ < items.Length) {
				selected = this.apdat_.itemData_[items[this.select_]];
			}
			// The spec block is drawn even when selected is null.
			this.DrawEquipItemSpeck(g, rect, y, selected);
			left = rect[WNDRET_BOX_LEFT] + 5;
			y = this.GetBoxFooterY(rect[WNDRET_BOX_BOTTOM]);
			// Footer priority: an out-of-stock, unequipped selection shows a shop note; otherwise
			// a pending text_ is shown in red; otherwise explain_.
			if(selected != null && selected.stock_ <= 0 && selected.id_ != this.chara_.equip_[this.page_]) {
				this.apdat_.resCom_.DrawSeb(g, rect[WNDRET_BOX_LEFT] + 16, y - 3, 53);
				this.apdat_.DrawResident(g, rect[WNDRET_BOX_LEFT] + 4, y + 15, 1, 1, this.apdat_.characters_[4].talk_);
				// The purchase hint needs state_ 3, Check(8), and either saleNum_ above 0 or
				// infinitySale_; otherwise a not-stocked note is shown in red.
				if(selected.state_ == 3 && selected.Check(8) && (selected.saleNum_ > 0 || selected.infinitySale_)) {
					g.SetColor(60, 100, 200);
					g.DrawString("タッチで購入可能。", rect[WNDRET_BOX_LEFT] + 25, y);
					g.SetColor(30, 30, 30);
					if(!this.apdat_.CheckMoney(selected.price_)) {
						g.SetColor(200, 0, 0);
					}
					g.DrawString(YEN(selected.price_), rect[WNDRET_BOX_RIGHT] - 10, y, Graphics.HALIGN_RIGHT);
				}
				else {
					g.SetColor(200, 0, 0);
					g.DrawString("取り扱いしていません。", rect[WNDRET_BOX_LEFT] + 25, y);
				}
			}
			else if(this.text_ != null) {
				g.SetColor(200, 0, 0);
				g.DrawString(this.text_, 120, y, Graphics.HALIGN_CENTER);
			}
			else if(selected != null) {
				g.SetColor(60, 100, 200);
				g.DrawString2(selected.explain_, 120, y, Graphics.HALIGN_CENTER);
			}
			return;
		}
		else if(type_ == TYPE_VILLAGE) {
			// The window is 12 pixels wider outside Japanese mode; the header line shows
			// save_.strs[0].
			int[] rect = this.DrawWindow(g, 218 + (MyFormBase.Jp() ? 0 : 12), 186, "里の情報", 8, 24, 21, WNDFLAG_BOX);
			int left = rect[WNDRET_BOX_LEFT] + 10;
			int y = this.GetBoxHeaderY(rect[WNDRET_BOX_TOP]);
			g.SetColor(60, 100, 200);
			g.DrawString(apdat_.save_.strs[0], 120, y, Graphics.HALIGN_CENTER);
			y = rect[WNDRET_BOX_TOP] + 14;
			g.SetColor(60, 100, 200);
			g.DrawString("維持費", left, y);
			g.SetColor(30, 30, 30);
			// The upkeep figure is a DrawCommand whose rectangle is registered with AddTouch but
			// no value.
			int[] area = this.DrawCommand(g, LT("<0>/月", YEN(this.apdat_.GetUpkeep())), 100, y, rect[WNDRET_BOX_RIGHT] - 10 - 100, Graphics.HALIGN_CENTER, this.select_ == 0, this.select_ == 0);
			GameView.AddTouch(g, 2, area[0], area[1], area[2], area[3]);
			y += 18;
			g.SetColor(60, 100, 200);
			g.DrawString("幕府領", left, y);
			g.SetColor(30, 30, 30);
			g.DrawString(LT("<0>国", this.apdat_.GetConquestTotal()), 115, y, Graphics.HALIGN_RIGHT);
			g.SetColor(60, 100, 200);
			g.DrawString("村人", 125, y);
			// The villager count is the number of characters_ for which CheckVillage is true.
			int villagers = 0;
			for(int i = 0; i < this.apdat_.characters_.Length; i++) {
				if(this.apdat_.characters_[i].CheckVillage()) {
					villagers++;
				}
			}
			g.SetColor(30, 30, 30);
			g.DrawString(LT("<0>人", villagers), rect[WNDRET_BOX_RIGHT] - 10, y, Graphics.HALIGN_RIGHT);
			y += 16;
			y += 5;
			g.SetColor(60, 100, 200);
			g.DrawString("技術", 120, y, Graphics.HALIGN_CENTER);
			g.SetColor(this.apdat_.COLOR_RULED_LINE);
			g.DrawLine(rect[WNDRET_BOX_LEFT] + 2, y + 5, 100, y + 5, 1f);
			g.DrawLine(140, y + 5, rect[WNDRET_BOX_RIGHT] - 3, y + 5, 1f);
			y += 21;
			// Technologies are laid out two per row, 16 pixels apart. Even t goes in the left
			// column with its right edge pulled in 12 pixels, odd t in the right column with its
			// left edge pulled out 12. For example, t = 3 is the right column of the second row.
			for(int t = 0; t < this.apdat_.technology_.Length; t++) {
				int[] column = this.apdat_.GetEvenlyDivisionArea(rect[WNDRET_BOX_LEFT] + 10, rect[WNDRET_BOX_RIGHT] - 10 + (Jp() ? 0 : 4), 4, t % 2, 2);
				int rowY = y + t / 2 * 16;
				if(t % 2 == 0) {
					column[1] -= 12;
				}
				else {
					column[0] -= 12;
				}
				// TECKORDER maps display position t to the technology index used for names, levels
				// and icons.
				int tech = AppData.TECKORDER[t];
				g.SetColor(60, 100, 200);
				g.DrawString(LF("10,,+1"), LT(AppData.TECKNAME[tech]).Trim(), column[0] + (((!Jp() && t % 2 == 0) ? (-6) : 0)), rowY);
				// Level icons start 3 × 15 pixels left of the column end on the left and 4 × 15 on
				// the right. For each level up to technologyMax_[tech], a filled icon is drawn
				// below technology_[tech] and sprite 76 otherwise; max 3 at level 1 shows one
				// filled and two empty.
				int iconCount = 4;
				if(t % 2 == 0) {
					iconCount = 3;
				}
				int iconX = column[1] - 15 * iconCount;
				for(int level = 0; level < this.apdat_.technologyMax_[tech]; level++) {
					if(level < this.apdat_.technology_[tech]) {
						this.apdat_.resCom_.DrawSebAnchor(g, iconX, rowY - 1, 20, this.apdat_.technologyIcon_[tech], 4);
					}
					else {
						this.apdat_.resCom_.DrawSebAnchor(g, iconX, rowY - 1, 76, 0, 4);
					}
					iconX += 15;
				}
			}
			y = this.GetBoxFooterY(rect[WNDRET_BOX_BOTTOM]);
			g.DrawString("技術が上がると装備が増えます", 120, y, Graphics.HALIGN_CENTER);
			return;
		}
		else if(type_ == TYPE_REPORT) {
			string[] periodNames = new string[]
			{
				"月間",
				"年間"
			};
			// The title combines the period name for page_ with "page_ + 1 / 2"; the arrow flags
			// add left and right arrows.
			int[] rect = this.DrawWindow(g, 218, 202, string.Concat(new object[]
			{
				LT("収支報告(<0>)", LT(periodNames[this.page_])),
				" ",
				this.page_ + 1,
				"/",
				2
			}), 8, 24, 21, WNDFLAG_BOX | WNDFLAG_LEFT_ARW | WNDFLAG_RIGHT_ARW);
			int left = rect[WNDRET_BOX_LEFT];
			int y = rect[WNDRET_BOX_TOP];
			y = this.GetBoxHeaderY(rect[WNDRET_BOX_TOP]);
			g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
			g.DrawString("収入", left + 83, y);
			g.DrawString("支出", left + 156, y);
			y = rect[WNDRET_BOX_TOP];
			long incomeTotal = 0L;
			long expenseTotal = 0L;
			// recordReports_[page_][0] holds income and [1] expense, each read for rows 0 to 7.
			long[][] report = this.apdat_.recordReports_[this.page_];
			for(int r = 0; r <= 7; r++) {
				int rowY = y + 9 + r * 16;
				string label = main.AppData.REPORTTEXT[r];
				long income = report[0][r];
				long expense = report[1][r];
				// Totals add all 8 rows. The REPORTFLAGS bits 1 and 2 only decide whether a row's
				// income or expense figure is drawn.
				incomeTotal += income;
				expenseTotal += expense;
				g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
				g.DrawString(LF("10,,+1"), label, left + 53, rowY, Graphics.HALIGN_RIGHT);
				if(BitUtil.Check(main.AppData.REPORTFLAGS[r], 1)) {
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 230));
					g.DrawString(LF("10,,+1"), YEN(income), left + 119, rowY, Graphics.HALIGN_RIGHT);
				}
				if(BitUtil.Check(main.AppData.REPORTFLAGS[r], 2)) {
					g.SetColor(Graphics.GetColorOfRGB(230, 30, 30));
					g.DrawString(LF("10,,+1"), YEN(expense), left + 197, rowY, Graphics.HALIGN_RIGHT);
				}
				g.SetColor(Graphics.GetColorOfRGB(240, 240, 255));
				// A light separator is drawn under every row.
				g.DrawLine(left + 24, rowY + 12, rect[WNDRET_BOX_RIGHT] - 6, rowY + 12, 1f);
			}
			y = this.GetBoxFooterY(rect[WNDRET_BOX_BOTTOM]);
			g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
			g.DrawString("合計", left + 53, y, Graphics.HALIGN_RIGHT);
			g.SetColor(Graphics.GetColorOfRGB(30, 30, 230));
			g.DrawString(YEN(incomeTotal), left + 119, y, Graphics.HALIGN_RIGHT);
			g.SetColor(Graphics.GetColorOfRGB(230, 30, 30));
			g.DrawString(YEN(expenseTotal), left + 197, y, Graphics.HALIGN_RIGHT);
			return;
		}
		else if(type_ == TYPE_FACILITY_GROUP_LIST) {
			int flags = MyFormBase.WNDFLAG_BOX;
			int[] rect = this.DrawWindow(g, 218, 186, "施設の一覧", 8, 24, 21, flags);
			int left = rect[WNDRET_BOX_LEFT] + 10;
			int y = this.GetBoxHeaderY(rect[WNDRET_BOX_TOP]);
			// The scroll page is 7, matching the 7 visible rows below.
			this.DrawScroll(g, rect, this.list1_.Length, 7, 0, 131072);
			g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
			g.DrawString("名前", rect[WNDRET_BOX_LEFT] + 10, y);
			g.DrawString("建築", rect[WNDRET_BOX_RIGHT] - 90, y, Graphics.HALIGN_RIGHT);
			g.DrawString("先月利益", rect[WNDRET_BOX_RIGHT] - 10, y, Graphics.HALIGN_RIGHT);
			y = rect[WNDRET_BOX_TOP] + 7;
			// index = scrollValue_ + r; slots past the list end are skipped without advancing y.
			for(int r = 0; r < 7; r++) {
				int index = this.scrollValue_ + r;
				if(index < this.list1_.Length) {
					data.ChipModel model = null;
					// An entry of -1 is the summary row named "全て". It sums modelTable_ sizes and
					// lastMonthProfit_ over every entry that is not -1.
					if(this.list1_[index] != -1) {
						model = apdat_.chipModels_[this.list1_[index]];
					}
					if(this.select_ == index) {
						g.SetColor(this.apdat_.COLOR_SELECT_BG);
						g.FillRect(left - 1, y - 1, rect[WNDRET_BOX_RIGHT] - 10 - left + 1, 14);
					}
					int touchX = left;
					GameView.AddTouch(g, 11, touchX - 1, y - 1, rect[WNDRET_BOX_RIGHT] - 10 - touchX + 2, 14, 131072 | index);
					string name = "全て";
					if(model != null) {
						name = model.name_;
					}
					if(model != null) {
						g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					}
					else {
						g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					}
					g.DrawString(LF("10,,+1"), name, left, y);
					int buildCount = 0;
					int profit = 0;
					if(model == null) {
						for(int k = 0; k < this.list1_.Length; k++) {
							int modelId = this.list1_[k];
							if(modelId != -1) {
								// The build count for a model id is the Size() of map_.modelTable_
								// at that id.
								buildCount += apdat_.map_.modelTable_[modelId].Size();
								profit += apdat_.chipModels_[modelId].lastMonthProfit_;
							}
						}
					}
					else {
						buildCount = apdat_.map_.modelTable_[model.id_].Size();
						profit = model.lastMonthProfit_;
					}
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					g.DrawString(LF("10,,+1"), LT("<0>軒", buildCount), rect[WNDRET_BOX_RIGHT] - 90, y, Graphics.HALIGN_RIGHT);
					// Negative profits are drawn red.
					if(profit < 0) {
						g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
					}
					else {
						g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					}
					g.DrawString(LF("10,,+1"), YEN(profit), rect[WNDRET_BOX_RIGHT] - 10, y, Graphics.HALIGN_RIGHT);
					if(this.select_ == index) {
						this.apdat_.resCom_.seb[11].Draw(g, left - 10, y + 6, this.apdat_.resCom_.img, -1);
					}
					y += 16;
				}
			}
			y = this.GetBoxFooterY(rect[WNDRET_BOX_BOTTOM]);
			g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
			g.DrawString("合計", left, y);
			// Unlike the summary row, this footer total skips any model whose lastMonthProfit_ is
			// exactly -1.
			int total = 0;
			for(int k = 0; k < this.list1_.Length; k++) {
				if(this.list1_[k] != -1) {
					data.ChipModel model = apdat_.chipModels_[this.list1_[k]];
					if(model.lastMonthProfit_ != -1) {
						total += model.lastMonthProfit_;
					}
				}
			}
			g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
			// The kind count is list1_.Length - 1, clamped at 0: 5 entries show 4 and an empty
			// list shows 0.
			g.DrawString(LT("<0>種類", AppData.ClampMin(this.list1_.Length - 1, 0)), left + 65, y, Graphics.HALIGN_RIGHT);
			if(total < 0) {
				g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
			}
			else {
				g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
			}
			g.DrawString(YEN(total), rect[WNDRET_BOX_RIGHT] - 10, y, Graphics.HALIGN_RIGHT);
			return;
		}
		else {
			this.DrawListWindows(g);
		}
	}
}
}
