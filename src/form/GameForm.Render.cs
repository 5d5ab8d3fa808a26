/*
 * Draws one frame of either the local map or the world map onto the given Graphics. It also sets
 * the translation of the offscreen's static and dynamic layers. In the local-map states it
 * temporarily widens VIEW_W/VIEW_H to the full game size. It then registers map chips, markers,
 * cursors and previews into apdat_'s z-sort list, draws that list under a clip in filtered passes,
 * and paints further overlays directly. In world mode it registers visible world tiles, lords and
 * the march route, sorts and draws them, then animates single characters, caskets and the cursor.
 * Both branches restore the view sizes they change in a finally block. Per-frame counters such as
 * constructBlinkWait_ and buildTouchFrame_ advance inside this method.
 */
using System;
namespace form {


	//----------------------------------------------------
	// このクラスはGameFormのレンダリング機能を提供します
	//----------------------------------------------------
	public partial class GameForm : MyFormBase {
		//----------------------------------------------
		// ゲーム画面を描画する
		// true:描画	false:描画しない（オフスクリーン除く）
		//----------------------------------------------
		public bool RenderGameScreen(bririlin.unity.ui.Graphics g, bririlin.unity.graphics.Offscreen offscreen) {
			// The parameter bar and cursor overlays are hidden in scene mode and whenever
			// fadeType_ holds anything other than -1.
			bool drawParamBar = !this.sceneMode_;
			if (this.fadeType_ != -1) {
				drawParamBar = false;
			}

			// These reduced sizes (game size minus the view origin) are what the finally block
			// puts back after the local-map branch widens them.
			this.VIEW_W = this.view_.GetGameWidth() - this.VIEW_X;
			this.VIEW_H = this.view_.GetGameHeight() - this.VIEW_Y;
			
			// The scale is kept within GetScaleMin() and GetScaleMax() + 40, and SetScale runs
			// only when clamping actually changed it.
			int newScale = main.AppData.Clamp(this.scale_, GetScaleMin(), GetScaleMax() + 40);
			if (newScale != this.scale_) {
				SetScale(newScale);
			}

			// If the offscreen already has content and this form is neither topmost nor in world
			// mode, nothing is drawn and false is returned.
			if (offscreen.IsEmpty == false) {
				if (this.apdat_.IsTopForm(this) == false && CheckWorldMode() == false) {
					return false;
				}
			}
			// errLine_ marks how far rendering got and is overwritten at later stages (16, 17, 20,
			// 26, 31, 32).
			this.errLine_ = 3;
			// The current sizes are saved so the finally block can restore them; until then
			// VIEW_W/VIEW_H hold the full game size.
			int viewW = VIEW_W;
			int viewH = VIEW_H;
			VIEW_W = GetGameWidth();
			VIEW_H = GetGameHeight();

			// 現在のカーソル位置のパネルを取得する
			var curMapChip = GetCursorChip();

			// offX/offY turn map coordinates into screen coordinates: with VIEW_X 0 and camX_ 300,
			// a point at map x 350 lands at screen x 50.
			offX = VIEW_X - camX_;
			offY = VIEW_Y - camY_;

			// Only these map states use the local-map renderer; every other state goes to the
			// world-mode check below.
			if (state_ == STATE_NORMAL ||
					state_ == STATE_BUILD ||
					state_ == STATE_DESTRUCT ||
					state_ == STATE_ROAD ||
					state_ == STATE_CATCH ||
					state_ == STATE_CAPTURE ||
					state_ == STATE_TERRITORY_ENABLE ||
					state_ == STATE_JOIN ||
					state_ == STATE_CASKET ||
					state_ == STATE_TERRITORY ||
					state_ == STATE_REPLACE) {

				//----------------------------------
				// ゲーム画面
				//----------------------------------

				this.apdat_.offGameScreen_.Clear(0, 0, 0, 0);
				
				// A cursor chip's territory_ of -1 means no territory, so selectTerritory stays
				// null and the outline and cursor blocks are skipped.
				data.TerritoryData selectTerritory = null;
				if (curMapChip != null) {
					if (curMapChip.territory_ != -1) {
						selectTerritory = this.apdat_.territoryData_[curMapChip.territory_];
					}
				}

				// The finally block restores VIEW_W/VIEW_H even if a drawing step throws.
				try {
					if (this.resetOffscreen_) {
						offscreen.RenderStatics();
					}

					// ゲームビューにいる人のチェック
					try {
						// For every human, draw_ is cleared and the head anchor is copied from
						// drawX_/drawY_ before the visibility test. Each visible human is then
						// tested with a 20x32 box starting 10 px left of x_ and gap+30 px above
						// y_. For example, x_ 100 with offX -50 gives a box from 40 to 60. Only
						// humans whose box overlaps the view get draw_ = true and refreshed paint
						// info.
						for (int i = 0; i < this.apdat_.allHumans_.elementCount; i++) {
							game.Human human = (game.Human)this.apdat_.allHumans_.elementData[i];
							human.draw_ = false;

							int gap = human.GetHeight();
							human.headCenterX_ = human.drawX_;
							human.headTopY_ = human.drawY_ - gap;

							if (human.Visible() == false) {
								continue;
							}

							int x1 = (int)human.x_ + this.offX - 10;
							int y1 = (int)human.y_ + this.offY - gap - 30;
							int w1 = 20;
							int h1 = 32;
							if (VIEW_X <= x1 + w1
									&& VIEW_Y <= y1 + h1
									&& VIEW_X + GetGameWidth() >= x1
									&& VIEW_Y + GetGameHeight() >= y1) {
								human.draw_ = true;
								human.UpdatePaintInfo(this.offX, this.offY);
							}
						}
					} catch (Exception e) {
						if (cfg.MyConfig.PRINT) {
							bririlin.unity.util.Log.Info(e);
						}
					}

					// Both offscreen layers get the same translation, zero rotation and unit
					// scale, so they stay aligned with the z-sorted objects.
					offscreen.SetStaticsTransform(this.offX, this.offY, 0, 1f, 1f);
					offscreen.SetDynamicsTransform(this.offX, this.offY, 0, 1f, 1f);

					g.SetCameraDepth(this.camY_ * 100);

					// When a reset is pending, statics are rendered again under the transforms
					// just set.
					if (this.resetOffscreen_) {
						offscreen.RenderStatics();
					}

					// ゲームを描画する。
					this.apdat_.ClearZSortObjects();
					g.SetColor(255, 255, 255);
					this.i4_[0] = this.camX_;
					this.i4_[1] = this.camY_;
					this.i4_[2] = this.VIEW_W;
					this.i4_[3] = this.VIEW_H;
					MakeZMapChips(this.i4_);
					MakeZObjects(this.i4_);

					// captureEnable requires a cursor chip. In NORMAL and CATCH it also requires a
					// selectable chip and no focus or tracking. In the build-type states the blink
					// and touch counters advance here modulo 20, and only while a cursor chip
					// exists.
					bool captureEnable = curMapChip != null;
					if (captureEnable) {
						if (this.state_ == STATE_NORMAL || this.state_ == STATE_CATCH) {
							if (curMapChip.CheckSelect() == false) {
								captureEnable = false;
							}
							if (this.trackingFocus_ || this.focus_ != null) {
								captureEnable = false;
							}
						} else if (this.state_ == STATE_BUILD || this.state_ == STATE_ROAD) {
							this.constructBlinkWait_ = (this.constructBlinkWait_ + 1) % 20;
							this.buildTouchFrame_ = (this.buildTouchFrame_ + 1) % 20;
						} else if (this.state_ == STATE_DESTRUCT) {
							this.buildTouchFrame_ = (this.buildTouchFrame_ + 1) % 20;
						} else if (this.state_ == STATE_REPLACE) {
							this.constructBlinkWait_ = (this.constructBlinkWait_ + 1) % 20;
							this.buildTouchFrame_ = (this.buildTouchFrame_ + 1) % 20;
						}
					}

					//----------------------
					// 建設できるマスを表示
					//----------------------
					this.errLine_ = 16;
					// Placement hints for a house: every cell allowed by buildAreaPermissions_
					// that holds a house chip gets sprite 10, if its bounding rect overlaps the
					// view.
					if (this.state_ == STATE_BUILD && this.apdat_.chipModels_[this.buildNo_].type_ == data.ChipModel.TYPE_HOUSE) {
						for (int yi = 0; yi < this.buildAreaPermissions_.Length; yi++) {
							for (int xi = 0; xi < this.buildAreaPermissions_[yi].Length; xi++) {
								if (this.buildAreaPermissions_[yi][xi] == false) {
									continue;
								}
								var chip = this.apdat_.map_.mapchips_[yi][xi];
								if (chip == null) {
									continue;
								}
								if (chip.GetModelType() != data.ChipModel.TYPE_HOUSE) {
									continue;
								}
								var rect = this.apdat_.GetBRectSeb(this.apdat_.resGame_.seb[10], chip.GetDrawX(), chip.GetDrawY(), 0);
								// The view rectangle in map coordinates starts at (camX_ - VIEW_X,
								// camY_ - VIEW_Y) and measures VIEW_W by VIEW_H; the overlap test
								// includes touching edges.
								if (camX_ - VIEW_X <= rect[0] + rect[2]
										&& camY_ - VIEW_Y <= rect[1] + rect[3]
										&& camX_ - VIEW_X + VIEW_W >= rect[0]
										&& camY_ - VIEW_Y + VIEW_H >= rect[1]
								) {
									int imgId = 10;
									int frame = 0;
									int depth = chip.GetDepth(240);
									int yj = chip.GetDrawY();
									// A finished building's marker is raised by its model height;
									// a chip under construction keeps its base y.
									if (!chip.IsConstructing()) {
										yj -= chip.GetModel().height_;
									}
									// The object key yi * 100 + xi identifies the cell, so cell
									// (3, 7) gets key 703.
									this.apdat_.InsertGameObject(0,
										3, yi * 100 + xi,
										depth, imgId, frame,
										chip.GetDrawX(), yj);
								}
							}
						}
					}

					//---------------
					// 境界線を引く
					//---------------
					if (selectTerritory != null && selectTerritory.state_ == 1) {
						// With save_.ints[2] set to 1, every chip of the territory is highlighted
						// in blue with frame 15. Otherwise only the precomputed outline entries
						// are drawn in magenta, each entry holding x, y and a frame in line[0..2].
						if (this.apdat_.save_.ints[2] == 1) {
							for (int i = 0; i < selectTerritory.mapchips_.Size(); i++) {
								var chip = (game.MapChip)(selectTerritory.mapchips_.ElementAt(i));
								int slope = chip.GetSlopeIndex();
								// 描画が必要かどうかを判定
								var rect = this.apdat_.GetBRectSeb(this.apdat_.resGame_.seb[14], chip.GetDrawX(), chip.GetDrawY(), 0);
								// The culling rect is stretched 15 px upward so outline pieces
								// near the top edge are not dropped.
								rect[1] -= 15;
								rect[3] += 15;
								if (camX_ - VIEW_X <= rect[0] + rect[2]
										&& camY_ - VIEW_Y <= rect[1] + rect[3]
										&& camX_ - VIEW_X + VIEW_W >= rect[0]
										&& camY_ - VIEW_Y + VIEW_H >= rect[1]
								) {
									int yj = chip.GetDrawY();
									this.apdat_.InsertGameObject(0,
										9, 0,
										chip.GetDepth(30) - 15, slope, 15,
										chip.GetDrawX(), yj,
										bririlin.unity.ui.Graphics.GetColorOfRGB(0, 55, 255));
								}
							}
						} else {
							for (int i = 0; i < selectTerritory.outlines_.Length; i++) {
								int[] line = selectTerritory.outlines_[i];
								var chip = this.apdat_.map_.mapchips_[line[1]][line[0]];
								int slope = chip.GetSlopeIndex();
								// 描画が必要かどうかを判定
								var rect = this.apdat_.GetBRectSeb(this.apdat_.resGame_.seb[14], chip.GetDrawX(), chip.GetDrawY(), 0);
								rect[1] -= 15;
								rect[3] += 15;
								if (camX_ - VIEW_X <= rect[0] + rect[2]
										&& camY_ - VIEW_Y <= rect[1] + rect[3]
										&& camX_ - VIEW_X + VIEW_W >= rect[0]
										&& camY_ - VIEW_Y + VIEW_H >= rect[1]
								) {
									int yj = chip.GetDrawY();
									this.apdat_.InsertGameObject(0,
										9, 0,
										chip.GetDepth(30) - 15, slope, line[2],
										chip.GetDrawX(), yj,
										bririlin.unity.ui.Graphics.GetColorOfRGB(255, 0, 255));
								}
							}
						}

					}

					errLine_ = 17;

					//---------------
					// カーソルを表示
					//---------------
					if (selectTerritory != null && selectTerritory.state_ == 2) {
						if (captureEnable) {
							if (this.cursorHideWait_ > 0 && drawParamBar != false || state_ == STATE_DESTRUCT || state_ == STATE_BUILD || state_ == STATE_ROAD || state_ == STATE_REPLACE) {
								if (curMapChip != null) {
									// In BUILD the cursor is drawn only during the upper half of
									// the 20-step blink cycle (constructBlinkWait_ 10 to 19).
									if (this.state_ != STATE_BUILD || constructBlinkWait_ >= 10) {
										int frame = 0;
										int yj = curMapChip.GetDrawY();
										if (!curMapChip.IsConstructing()) {
											yj -= curMapChip.GetModel().height_;
										}
										var parent = curMapChip.GetParent();
										if (this.state_ == STATE_DESTRUCT) {
											int imgId = 11;
											int depth = parent.GetDepth(240) + 1;
											// The animation frame advances every 4 loops and wraps
											// at the sprite's frame count; loopCounter_ 37 with 3
											// frames gives 9 % 3 = 0.
											frame = loopCounter_ / 4 % this.apdat_.resGame_.seb[imgId].GetMaxFrame();
											apdat_.InsertGameObject(0, 3,
													curMapChip.yi_ * 100 + curMapChip.xi_,
													depth, imgId, frame,
													curMapChip.GetDrawX(), yj);

										} else {
											int depth = parent.GetDepth(240);
											frame = loopCounter_ / 4 % apdat_.resGame_.seb[27].GetMaxFrame();
											apdat_.InsertGameObject(0, 3,
													curMapChip.yi_ * 100 + curMapChip.xi_,
													depth, 27, frame,
													curMapChip.GetDrawX(), yj);

											// In REPLACE with no model chosen yet, an extra marker
											// (sprite 2, frame 1) sits 5 px above the chip, just
											// in front of it.
											if (this.state_ == STATE_REPLACE && this.buildNo_ == -1) {
												apdat_.InsertGameObject(0, 3,
														curMapChip.yi_ * 100 + curMapChip.xi_,
														curMapChip.GetDepth(30) - 1, 2, 1,
														curMapChip.GetDrawX(), curMapChip.GetDrawY() - 5);
											}
										}
									}
								}
							}
						}
					}

					//-----------------
					// 建設候補を引く
					//-----------------
					if (this.state_ == STATE_BUILD
							&& apdat_.chipModels_[this.buildNo_].type_ == data.ChipModel.TYPE_ATTRACTION
							&& curMapChip != null) {
						// The attraction preview covers a rectangle centred on the cursor whose
						// width and height are bkRect[2] and bkRect[3]. Interior cells are
						// skipped, which leaves a border two cells thick. For width 7, only
						// columns 0, 1, 5 and 6 are kept.
						var bkRect = game.Building.GetAroundRect(
								this.apdat_.chipModels_[this.buildNo_],
								curMapChip.xi_, curMapChip.yi_,
								this.buildFrame_, 2);
						for (int yi = 0; yi < bkRect[3]; yi++) {
							for (int xi = 0; xi < bkRect[2]; xi++) {
								if (1 < yi && yi < bkRect[3] - 2 && 1 < xi && xi < bkRect[2] - 2) {
									continue;
								}

								// Rect indices are turned into map cells around the cursor: with
								// width 7 and cursor x 10, column 0 maps to cell 7.
								int xj = curMapChip.xi_ + xi - bkRect[2] / 2;
								int yj = curMapChip.yi_ + yi - bkRect[3] / 2;
								if (apdat_.map_.CheckDataRange(xj, yj) == false) {
									continue;
								}

								var chip = apdat_.map_.mapchips_[yj][xj];
								var chipTerritory = chip.GetTerritoryData();
								// Only flat cells in territories whose state_ is 2 get the
								// preview; the computed effect power is passed in the frame
								// argument.
								if (chipTerritory.state_ != 2) {
									continue;
								}

								if (chip.GetSlopeIndex() != -1) {
									continue;
								}
								int alpha = game.Building.GetAttractionEffectPower(xi, yi, bkRect[2], bkRect[3]);
								this.apdat_.InsertGameObject(0, 3,
										chip.yi_ * 100 + chip.xi_,
										chip.GetDepth() + 15 + 25, 48, alpha,
										chip.GetDrawX(), chip.GetDrawY() - chip.GetHeight());
							}
						}
					}

					//-----------------------
					// 建物内の人が出る口
					//-----------------------
					if (curMapChip != null) {
						if (curMapChip.GetModelType() == data.ChipModel.TYPE_HOUSE) {
							var building = curMapChip.GetBuilding();
							// The marker for a house is shown only while that building's human is
							// in state 5.
							if (building.human_ != null && building.human_.state_ == 5) {
								this.apdat_.InsertGameObject(0,
										24, curMapChip.yi_ * 100 + curMapChip.xi_,
										curMapChip.GetDepth(16) + 50, 0, 1, curMapChip.GetDrawX() + 30, curMapChip.GetDrawY() + 15 - 20);
							}
						}
					}

					//-------------------
					// 未支配かどうかの目印
					//-------------------
					for (int i = 0; i < this.apdat_.territoryData_.Length; i++) {
						var t = this.apdat_.territoryData_[i];
						// Each territory with state_ 1, capture_ set and Check(8) false gets three
						// layered pieces of sprite 35. Frame 0 is the base, frames 1 to 3 cycle
						// every 2 loops, and frame 4 is placed 14 px lower at depth GetDepth(315).
						if (t.state_ == 1 && t.Check(8) == false && t.capture_) {
							int[] center = t.center_;
							var chip = this.apdat_.map_.mapchips_[center[1]][center[0]];
							int xj = chip.GetDrawX() + 30;
							int yj = chip.GetDrawY() + 15;
							this.apdat_.InsertGameObject(0,
									3, -1,
									chip.GetDepth(15) + 4, 35, 0, xj, yj);
							this.apdat_.InsertGameObject(0,
									3, -1,
									chip.GetDepth(15) + 5, 35, 1 + loopCounter_ / 2 % 3, xj, yj);
							this.apdat_.InsertGameObject(0,
									3, -1,
									chip.GetDepth(315), 35, 4, xj, yj + 14);
						}
					}

					//-----------------
					// 支配演出
					//-----------------
					if (state_ == STATE_CAPTURE && frame_ >= 10) {
						int time = frame_ - 10;
						var t = this.captureTerritory_;
						int[] center = t.center_;

						int xj1 = bririlin.unity.graph.Graph.Easing(-6, 0, 2, time, 0);
						int yj1 = bririlin.unity.graph.Graph.Easing(-18, 0, 2, time, 0);
						int alpha = bririlin.unity.graph.Graph.Easing(0, 255, 2, time + 1, 80);

						var chip = this.apdat_.map_.mapchips_[center[1]][center[0]];
						int xj = chip.GetDrawX() + 30;
						int yj = chip.GetDrawY() + 15;
						this.apdat_.InsertGameObject(0,
								3, -1,
								chip.GetDepth(15) + 4, 35, 0, xj, yj,
								0, -1, 1000 + alpha);
						this.apdat_.InsertGameObject(0,
								3, -1,
								chip.GetDepth(15) + 5, 35, 1, xj + xj1, yj + yj1,
								0, -1, 1000 + alpha);
						if (time >= 10) {
							time -= 10;
							yj1 = bririlin.unity.graph.Graph.Easing(3, 0, 4, time, 80);
							alpha = bririlin.unity.graph.Graph.Easing(0, 255, 4, time + 1, 80);
							this.apdat_.InsertGameObject(0,
									3, -1,
									chip.GetDepth(315), 35, 4, xj, yj + 14 + yj1,
									0, -1, 1000 + alpha);
						}
					}

					//--------------------------
					// マップチップとオブジェクトのクリッピングして表示
					//--------------------------
					g.SetClip(this.VIEW_X, this.VIEW_Y, this.VIEW_W, this.VIEW_H);
					// The z-sort list is drawn in up to three filtered passes. This pass uses
					// BitUtil.Off(-1, 1). A later pass uses filter 2 under a blend mode, and
					// another uses filter 1 only when drawParamBar is true.
					this.apdat_.DrawZSortObjects(g, 0, bririlin.unity.util.BitUtil.Off(-1, 1));

					int[] curCell = GetCurCellLocation();

					//--------------
					// 地形作成動き
					//--------------
					if (this.state_ == STATE_BUILD
							|| (this.state_ == STATE_ROAD && this.apdat_.map_.CheckLot(curCell[0], curCell[1]))
							|| (this.state_ == STATE_REPLACE && replaceFromX_ != -1)
							|| (this.state_ == STATE_DESTRUCT && buildRoadStartX_ != -1)) {
						if (this.apdat_.map_.CheckDataRange(curCell[0], curCell[1])) {
							// The pulse runs 12 steps ahead of buildTouchFrame_. Scale grows from
							// 1.1 to 1.48 while alpha eases from 128 toward 0 over the 20-step
							// cycle.
							int frame = (this.buildTouchFrame_ + 12) % 20;
							int imgId = 13;
							int imgFrame = 0;
							if (this.state_ == STATE_DESTRUCT) {
								imgId = 11;
								imgFrame = 1;
								// imgFrame 1 is clamped to the last frame when sprite 11 has only
								// one frame.
								if (imgFrame >= apdat_.resGame_.seb[imgId].GetMaxFrame()) {
									imgFrame = apdat_.resGame_.seb[imgId].GetMaxFrame() - 1;
								}
							}
							float scale = 1.1f + frame * 0.02f;
							int alpha = bririlin.unity.graph.Graph.Easing(128, 0, 20, frame, 0);
							int width = (int)(apdat_.resGame_.seb[imgId].GetSprite(imgFrame, 0)[4] * scale);
							int height = (int)(apdat_.resGame_.seb[imgId].GetSprite(imgFrame, 0)[5] * scale);
							if (apdat_.map_.CheckDataRange(curCell[0], curCell[1])) {
								g.SetRenderMode(1, alpha);
								game.MapChip buildChip = apdat_.map_.mapchips_[curCell[1]][curCell[0]];
								// For road building, and for destruct while a road start is set,
								// the pulse sits on the last cell of the road list instead of the
								// cursor cell.
								if (this.state_ == STATE_ROAD || (this.state_ == STATE_DESTRUCT && buildRoadStartX_ != -1)) {
									buildChip = GetBuildRoadLast();
								}
								// The scaled sprite is shifted by half the size difference to stay
								// centred: a 40 px sprite at scale 1.1 becomes 44 px and moves 2
								// px left.
								apdat_.DrawSebScale(g, buildChip.GetDrawX() + (apdat_.resGame_.seb[imgId].GetSprite(imgFrame, 0)[4] - width) / 2,
										buildChip.GetDrawY() - buildChip.GetHeight() + (apdat_.resGame_.seb[imgId].GetSprite(imgFrame, 0)[5] - height) / 2,
										apdat_.resGame_.seb[imgId],
										imgFrame,
										width, height);
								g.SetRenderMode();
							}
						}
					}
					//--------------
					// 限定使用表示
					//--------------
					if (GetTouchValue(393216, 0) == 1) {
						// The filter-2 pass is drawn with render mode (1, 96, 159); the mode is
						// then set back to (0, 255, 0) for the passes that follow.
						g.SetRenderMode(1, 96, 159);
						this.apdat_.DrawZSortObjects(g, 0, 2);
						g.SetRenderMode(0, 255, 0);
					}

					//--------------
					// 建物を表示
					//--------------
					if (captureEnable && buildNo_ != -1) {
						if (state_ == STATE_BUILD || (state_ == STATE_REPLACE && buildNo_ != -1)) {
							// The building preview shows when constructBlinkWait_ is below 10, the
							// opposite half from the BUILD cursor, so the two alternate every 10
							// frames.
							if (this.constructBlinkWait_ < 10 && curMapChip != null) {
								var pModel = this.apdat_.chipModels_[this.buildNo_];
								// 描画
								this.apdat_.DrawChipModel(g, pModel,
										curMapChip.GetDrawX(),
										curMapChip.GetDrawY(),
										false,
										this.buildFrame_,
										false, // 動くかどうか
										null, // キャラデータ
										null, // 人ポインタ
										loopCounter_);
							}
						}
					}

					errLine_ = 20;

					if (drawParamBar) {
						this.apdat_.DrawZSortObjects(g, 0, 1);
					}

					//---------------------------
					// 建設中に建物の必要個数を表示
					//---------------------------
					if (state_ == STATE_BUILD) {
						var model = this.apdat_.chipModels_[this.buildNo_];
						// The count is drawn only for models passing Check(128), next to the
						// cursor chip, showing haveNum_.
						if (curMapChip != null && model.Check(128)) {
							this.apdat_.DrawNumImage(g,
									34,
									":", model.haveNum_, "",
									curMapChip.GetDrawX() + 60 + 11,
									curMapChip.GetDrawY() - 12,
									2, 4);
						}
					}

					errLine_ = 26;
					
					//----------------------
					// 道路を表示
					//----------------------
					if (state_ == STATE_ROAD || (state_ == STATE_DESTRUCT && buildRoadStartX_ != -1)) {
						// Each entry of the road list is an [x, y] cell. A flat cell uses frame 0
						// of sprite 55, slopes 0 and 2 use frame 1, and slopes 1 and 3 use frame
						// 2. Each is culled against the same map-space view rectangle.
						var list = GetBuildRoadList();
						for (int ri = 0; ri < list.Size(); ri++) {
							int[] point = (int[])list.ElementAt(ri);
							game.MapChip road = this.apdat_.map_.mapchips_[point[1]][point[0]];
							int drawX = road.GetDrawX();
							int drawY = road.GetDrawY();
							g.SetColor(255, 0, 0);
							int slope = road.GetSlopeIndex();
							if (slope == -1) {
								// 平地なら平地情報
								var rect = this.apdat_.GetBRectSeb(this.apdat_.resGame_.seb[55], drawX, drawY, 0);
								if (bririlin.unity.math.BririlinMath.CheckHitRect(this.camX_ - this.VIEW_X, this.camY_ - this.VIEW_Y, this.VIEW_W, this.VIEW_H, rect[0], rect[1], rect[2], rect[3])) {
									this.apdat_.resGame_.seb[55].DrawFrame(g, drawX, drawY, this.apdat_.resGame_.img, 0, -1);
								}
							} else {
								// 坂なら
								if (slope == 0 || slope == 2) {
									var rect = this.apdat_.GetBRectSeb(this.apdat_.resGame_.seb[55], drawX, drawY, 1);
									if (bririlin.unity.math.BririlinMath.CheckHitRect(this.camX_ - this.VIEW_X, this.camY_ - this.VIEW_Y, this.VIEW_W, this.VIEW_H, rect[0], rect[1], rect[2], rect[3])) {
										this.apdat_.resGame_.seb[55].DrawFrame(g, drawX, drawY, this.apdat_.resGame_.img, 1, -1);
									}
								}
								if (slope == 1 || slope == 3) {
									var rect = this.apdat_.GetBRectSeb(this.apdat_.resGame_.seb[55], drawX, drawY, 2);
									if (bririlin.unity.math.BririlinMath.CheckHitRect(this.camX_ - this.VIEW_X, this.camY_ - this.VIEW_Y, this.VIEW_W, this.VIEW_H, rect[0], rect[1], rect[2], rect[3])) {
										this.apdat_.resGame_.seb[55].DrawFrame(g, drawX, drawY, this.apdat_.resGame_.img, 2, -1);
									}
								}
							}
						}
					}

					if (state_ == STATE_NORMAL) {
						apdat_.DrawEffect(g, 0, 0);
					}
					errLine_ = 31;

					// The focus marker is placed from the focused human's paintInfo_[0][5] minus
					// offX and 4 px above headTopY_.
					if (this.apdat_.IsTopForm(this) && this.trackingFocus_ == false && this.cursorHideWait_ > 0) {
						if (drawParamBar && this.focus_ != null) {
							if (state_ != STATE_JOIN) {
								apdat_.resCom_.DrawSeb(g, focus_.paintInfo_[0][5] - offX, focus_.headTopY_ - 4, 9, 0);
							}
						}
					}

					if (this.apdat_.IsTopForm(this) && this.cursorHideWait_ > 0 && this.trackingFocus_ == false) {
						if (drawParamBar) {
							if (state_ != STATE_JOIN) {
								int imgFrame = 0;
								if (state_ == STATE_BUILD || state_ == STATE_DESTRUCT || state_ == STATE_REPLACE) {
									// In build-type states the pointer switches to frame 1 when
									// there is no cursor chip or buildPermissions_ forbids the
									// cell. In BUILD it returns to frame 0 while buildEffectWait_
									// is positive.
									if (curMapChip == null || this.buildPermissions_[curMapChip.yi_][curMapChip.xi_] == false) {
										imgFrame = 1;
									}
								}
								if (state_ == STATE_BUILD && buildEffectWait_ > 0) {
									imgFrame = 0;
								}
								// The pointer is drawn at the screen position held in
								// save_.ints[9] and save_.ints[10].
								apdat_.resCom_.DrawSeb(g, this.apdat_.save_.ints[9], this.apdat_.save_.ints[10], 4, imgFrame);
							}
						}
					}
					errLine_ = 32;
					// The clip is cleared only on normal completion; the finally below restores
					// only the view sizes.
					g.ClearClip();
				} finally {
					this.VIEW_W = viewW;
					this.VIEW_H = viewH;
				}

			} else if (CheckWorldMode()) {
				//----------------------------------
				// ワールド画面
				//----------------------------------

				offX = main.AppData.WORLDVIEW_X - worldCamX_;
				offY = main.AppData.WORLDVIEW_Y - worldCamY_;

				apdat_.offGameScreen_.Clear(0, 0, 0, 0);

				offscreen.SetStaticsTransform(offX, offY, 0, 1f, 1f);
				offscreen.SetDynamicsTransform(offX, offY, 0, 1f, 1f);

				// WORLDVIEW_W/H are static on AppData, so any change made while drawing is undone
				// in the finally block.
				int preWorldViewW = main.AppData.WORLDVIEW_W;
				int preWorldViewH = main.AppData.WORLDVIEW_H;
				try {
					// The q-prefixed fields hold the camera, cursor and game width last seen. Any
					// change triggers ResetOffscreenWorld. Only qGameWidth is refreshed here, in
					// the finally block.
					if (qWorldCamX_ != worldCamX_
							|| qWorldCamY_ != worldCamY_
							|| qWorldCursorX_ != worldCursorX_
							|| qWorldCursorY_ != worldCursorY_
							|| qGameWidth != this.view_.GetGameWidth()
					) {
						ResetOffscreenWorld();
					}

					if (this.resetOffscreen_) {
						offscreen.RenderStatics();
					}

					g.SetColor(255, 255, 0);

					// ソートしない層をすべて登録
					this.apdat_.ClearZSortObjects(0);
					g.SetColor(255, 255, 0);
					for (int yi = 0; yi < this.apdat_.worldMap_.Length; yi++) {
						for (int xi = 0; xi < this.apdat_.worldMap_[yi].Length; xi++) {
							// Each cell's isometric position gives its draw point, and gameY =
							// drawY * 100 is its base depth. Tiles are culled with a 20x30 box
							// whose top is 20 px above the draw point.
							int[] point = apdat_.GetIsometric(xi, yi, 10, 5);
							int drawX = point[0];
							int drawY = point[1];
							int gameY = point[1] * 100;

							var viewRect = new int[] { this.worldCamX_ - main.AppData.WORLDVIEW_X, this.worldCamY_ - main.AppData.WORLDVIEW_Y, main.AppData.WORLDVIEW_W, main.AppData.WORLDVIEW_H };
							if (bririlin.unity.math.BririlinMath.CheckHitRect(viewRect[0], viewRect[1], viewRect[2], viewRect[3],
							        drawX, drawY - 20, 20, 30) == false) {
								// 表示範囲外
								continue;
							}

							int drawOffY = 0;
							// Layers are stacked bottom-up, with -1 meaning an empty slot.
							// WORLDCHIPINFO[chip][0] is added to drawOffY, so heights 3 then 4
							// place the second layer 7 px higher.
							for (int zi = 0; zi < this.apdat_.worldMap_[yi][xi].Length; zi++) {
								if (this.apdat_.worldMap_[yi][xi][zi] == -1) {
									continue;
								}
								int worldChip = this.apdat_.worldMap_[yi][xi][zi];
								// A layer is registered only when its height is nonzero and it is
								// not both positive and flagged by BitUtil.Check(info[1], 1).
								// Registered flagged layers get their depth lowered by 10000.
								// Unflagged ones are dropped when a lord occupies the cell.
								if (main.AppData.WORLDCHIPINFO[worldChip][0] == 0
										|| (main.AppData.WORLDCHIPINFO[worldChip][0] > 0 && bririlin.unity.util.BitUtil.Check(main.AppData.WORLDCHIPINFO[worldChip][1], 1))) {
									drawOffY += main.AppData.WORLDCHIPINFO[worldChip][0];
									continue;
								}
								int gameZ = gameY;
								if (bririlin.unity.util.BitUtil.Check(main.AppData.WORLDCHIPINFO[worldChip][1], 1)) {
									gameZ -= 10000;
								}
								else if (this.apdat_.worldMapLord_[yi][xi] != -1) {
									continue;
								}
								drawOffY += main.AppData.WORLDCHIPINFO[worldChip][0];
								this.apdat_.InsertGameObject(0, 20, -1,
										gameZ, 7, worldChip,
										drawX, drawY - drawOffY);
							}

							// 領主を描画
							if (this.apdat_.worldMapLord_[yi][xi] != -1) {
								var lord = this.apdat_.lordData_[this.apdat_.worldMapLord_[yi][xi]];
								// A lord's pieces sit at a fixed 5 px offset regardless of the
								// tile stack. Lords with state_ 0 draw only the war marker below.
								drawOffY = 5;
								if (lord.state_ != 0) {
									int gameZ = gameY - 3 - 10000;
									// The marked lord is lifted to depth gameY + 400, with a
									// type-25 marker behind it, unless touch 18 is active.
									if (this.worldMarkLord_ == lord.id_
											&& this.view_.CheckTouch(18) == false) {
										gameZ = gameY + 400;
										this.apdat_.InsertGameObject(0,
												25, -1,
												gameY + 300,
												0, 0, drawX, drawY - drawOffY - 1);
									}
									if (lord.state_ == 2) {
										this.apdat_.InsertGameObject(0, 20, -1,
												gameZ, 7, 3,
												drawX, drawY - drawOffY);
									} else if (lord.state_ == 1) {
										this.apdat_.InsertGameObject(0, 20, -1,
												gameZ, 7, 4,
												drawX, drawY - drawOffY);
									}
									int worldChip = lord.GetWorldChip();
									// World chip 26 alternates with 27 every 8 frames.
									if (worldChip == 26) {
										worldChip += frame_ / 8 % 2;
									}
									this.apdat_.InsertGameObject(0, 20, -1,
											gameY + 500, 7, worldChip,
											drawX, drawY - drawOffY - 1);
								}
								// The lord in war gets a marker above it that blinks every 10
								// loops, at depth gameY + 10000.
								if (this.apdat_.warLord_ == lord.id_) {
									this.apdat_.InsertGameObject(0, 20, -1,
											gameY + 10000, 0, loopCounter_ / 10 % 2,
											drawX + 10, drawY - drawOffY - 15);
								}
							}

							// In STATE_WORLD the focused lord's cell gets a frame just in front of
							// its base depth.
							if (this.state_ == STATE_WORLD
									&& this.apdat_.worldMapLord_[yi][xi] != -1
									&& this.apdat_.worldMapLord_[yi][xi] == this.worldFocusId_) {
								this.apdat_.InsertGameObject(0, 20, -1,
										gameY - 1, 4, 0,
										drawX, drawY - drawOffY);
							}

						} // xi
					} // yi

					// 進軍経路を表示
					if (this.apdat_.warLord_ != -1) {
						if (this.apdat_.lordData_[this.apdat_.warLord_].type_ == 1 || this.apdat_.lordData_[this.apdat_.warLord_].type_ == 5) {
							var lord = this.apdat_.lordData_[this.apdat_.warLord_];
							var route = this.apdat_.worldMapMarchRoute_[lord.id_];

							// Each route segment spans 100 time units, and the marcher travels
							// from 25 units into the first segment to 50 units into the last. For
							// a 4-cell route, totalMinutes is 225. At half the march time,
							// drawTime = 25 + 112 = 137, which gives segment 1 and 37 % of the way
							// toward cell 2.
							int totalMinutes = main.AppData.ClampMin((route.Length - 1) * 100 - 50 - 25, 0);
							int drawTime = 25;
							// A warMarchTimeMax_ of -1 places the marcher at the end of its path.
							if (this.apdat_.warMarchTimeMax_ == -1) {
								// 進軍速度が決定していない
								drawTime += totalMinutes;
							} else {
								drawTime += totalMinutes * this.apdat_.warMarchTime_ / this.apdat_.warMarchTimeMax_;
							}

							int no = drawTime / 100;
							// no2 is capped at the last cell, so a one-cell route keeps both ends
							// at cell 0.
							int no2 = main.AppData.ClampMax(no + 1, route.Length - 1);
							int seconds = drawTime % 100;

							var p1 = apdat_.GetIsometric(route[no][0], route[no][1], 10, 5);
							int drawX1 = p1[0] + 10;
							int drawY1 = p1[1] + 5;
							p1 = apdat_.GetIsometric(route[no2][0], route[no2][1], 10, 5);
							int drawX2 = p1[0] + 10;
							int drawY2 = p1[1] + 5;

							int drawX = drawX1 + (drawX2 - drawX1) * seconds / 100;
							int drawY = drawY1 + (drawY2 - drawY1) * seconds / 100;
							int zOffs = drawY * 100;

							// 方向
							int imgFrame = 1;
							// Vertical movement decides the direction first (down 2, up 0), then
							// horizontal (right 1, left 3).
							if (route[no][1] < route[no2][1]) {
								// 下
								imgFrame = 2;
							}
							else if (route[no][1] > route[no2][1]) {
								// 上
								imgFrame = 0;
							}
							else if (route[no][0] < route[no2][0]) {
								// 右
								imgFrame = 1;
							}
							else if (route[no][0] > route[no2][0]) {
								// 左
								imgFrame = 3;
							}
							// Each direction owns 5 frames, of which the first 3 cycle every 4
							// loops.
							imgFrame = imgFrame * 5 + (loopCounter_ / 4 % 3);
							apdat_.InsertGameObject(
									0,
									20, -1, zOffs, 10, imgFrame,
									drawX, drawY - 5);
						}
					}

					//----------------------
					// 影を表示
					//----------------------
					i4_[0] = main.AppData.WORLDVIEW_X;
					i4_[1] = main.AppData.WORLDVIEW_Y;
					i4_[2] = main.AppData.WORLDVIEW_W;
					i4_[3] = main.AppData.WORLDVIEW_H;
					apdat_.DrawEffect3D(0, 0, this.i4_, true);

					//---------------
					// ゲームを描画する。
					//---------------
					this.apdat_.Zsort(0);
					g.SetClip(main.AppData.WORLDVIEW_X, main.AppData.WORLDVIEW_Y, main.AppData.WORLDVIEW_W, main.AppData.WORLDVIEW_H);
					this.apdat_.DrawZSortObjects(g, 0);
					g.ClearClip();

					//----------------------
					// 単独で動いている人を表示
					//----------------------
					if (this.state_ == STATE_WORLD_ANIMAL && this.worldFreeChara_ != -1 && frame_ > 20) {
						int time = frame_ - 20;
						int equipType = 27;
						// 周囲をしらべる
						int power1 = 0;
						int power2 = 0;
						var open = this.openLord_;
						int xi = open.position_[0];
						int yi = open.position_[1];
						// The two cells below and the two to the right are scored. A lord with
						// state_ 1 adds 2 at either distance; one with state_ 2 adds 1 only when
						// adjacent. A higher score below selects equip type 26 instead of 27.
						for (int i = 1; i <= 2; i++) {
							int lord;
							// 下をしらべる
							lord = this.apdat_.worldMapLord_[yi+i][xi];
							if (lord != -1) {
								if (this.apdat_.lordData_[lord].state_ == 1) {
									power1 += 2;
								}
								else if (this.apdat_.lordData_[lord].state_ == 2) {
									if (i == 1) {
										power1 += 1;
									}
								}
							}
							// 右をしらべる
							lord = this.apdat_.worldMapLord_[yi][xi+i];
							if (lord != -1) {
								if (this.apdat_.lordData_[lord].state_ == 1) {
									power2 += 2;
								}
								else if (this.apdat_.lordData_[lord].state_ == 2) {
									if (i == 1) {
										power2 += 1;
									}
								}
							}
						}
						if (power1 > power2) {
							equipType = 26;
						}

						// Both easing ends are worldEndCursor_[0], so only the jump height changes
						// the character's position.
						int drawX = bririlin.unity.graph.Graph.Easing(
								this.worldEndCursor_[0], this.worldEndCursor_[0],
								8, time, 20);
						int drawY = this.worldEndCursor_[1] + 4;
						int jumpY = main.AppData.Easing2(0, 14, 8, time, 80);
						int animaNo = 0;
						// Body animation 5 is used for the first 4 ticks, 6 up to tick 8, and 0
						// after that.
						if (time <= 4) {
							animaNo = 5;
						} else if (time <= 8) {
							animaNo = 6;
						}
						var chara = this.apdat_.characters_[this.worldFreeChara_];
						// The shadow is drawn only while the character is off the ground.
						if (jumpY > 0) {
							this.apdat_.resGame_.DrawSeb(g, drawX, drawY, 28, chara.shadow_);
						}
						// 装備を表示
						equipType = apdat_.GetEquipSeb(chara, equipType);
						int frame = apdat_.GetBodyFrame(chara, animaNo, frame_, false, 0);
						apdat_.DrawHuman(g, drawX, drawY - jumpY, equipType, frame, chara.id_);
					}

					//---------------
					// 宝箱を開くアニメーション
					//---------------
					if (this.state_ == STATE_WORLD_CONQUEST) {
						// Each worldOpenCasket_ entry holds an item index, a phase and a phase
						// timer; phase 0 is not drawn. Casket 0 sits 25 px left, casket 1 sits 23
						// px right, and any other sits 3 px left and 20 px down.
						for (int i = 0; i < worldOpenCasket_.Length; i++) {
							if (worldOpenCasket_[i][1] == 0) {
								continue;
							}
							int casketX = this.worldEndCursor_[0];
							int casketY = this.worldEndCursor_[1];
							int casketFrame = 0;
							int x = casketX;
							int y = casketY;
							if (i == 0) {
								x -= 25;
							} else if (i == 1) {
								x += 23;
							} else {
								x -= 3;
								y += 20;
							}
							// Phase 1 eases the casket from the cursor to its spot with a hop.
							// Phases 2 and 3 show it open. Phase 4 shows it closed, then hides it
							// from timer 10.
							if (worldOpenCasket_[i][1] == 1) {
								x = bririlin.unity.graph.Graph.Easing(
										casketX, x,
										8, worldOpenCasket_[i][2] + 1, 20);
								y = bririlin.unity.graph.Graph.Easing(
										casketY, y,
										8, worldOpenCasket_[i][2] + 1, 20);
								int par = main.AppData.Easing2(0, 14, 8, worldOpenCasket_[i][2] + 1, 80);
								y -= par;

							} else if (worldOpenCasket_[i][1] == 2) {
								casketFrame = 1;
							} else if (worldOpenCasket_[i][1] == 3) {
								casketFrame = 1;

							} else if (worldOpenCasket_[i][1] == 4) {
								casketFrame = 0;
								if (worldOpenCasket_[i][2] >= 10) {
									casketFrame = -1;
								}
							}
							if (casketFrame != -1) {
								this.apdat_.resWorld_.DrawSeb(g, x, y, 8, casketFrame);
							}
							// From timer 1 of phase 2 the item icon rises above the casket, with
							// icon 300 used when the item index is -1.
							if (worldOpenCasket_[i][1] == 2 && worldOpenCasket_[i][2] >= 1) {
								int icon = 300;
								if (worldOpenCasket_[i][0] != -1) {
									icon = apdat_.itemData_[worldOpenCasket_[i][0]].icon_;
								}
								this.apdat_.resCom_.DrawSeb(g,
										-6 + x,
										-7 + y - bririlin.unity.graph.Graph.Easing(13, 30, 5, worldOpenCasket_[i][2] - 1, 80),
										20,
										icon);
							}
							if (worldOpenCasket_[i][1] == 4 && worldOpenCasket_[i][2] >= 10) {
								// From timer 10 of phase 4, sprite 5 plays one frame every 2 ticks
								// until its frames run out.
								casketFrame = (worldOpenCasket_[i][2] - 10) / 2;
								if (casketFrame < apdat_.resCom_.seb[5].GetMaxFrame()) {
									this.apdat_.resCom_.DrawSeb(g, x, y + 10, 5, casketFrame);
								}
							}
						}
					}

					//------------------
					// カーソルを表示
					//------------------
					if (this.state_ == STATE_WORLD && this.apdat_.IsTopForm(this)) {
						// The world cursor is hidden while touch 18 is active or the touch camera
						// is still moving.
						if (drawParamBar
								&& this.view_.CheckTouch(18) == false
								&& this.touchCameraSpeed_.GetX() == 0f
								&& this.touchCameraSpeed_.GetZ() == 0f) {
							this.apdat_.resCom_.DrawSeb(g, this.worldCursorX_, this.worldCursorY_, 4);
						}
					}
				} finally {
					main.AppData.WORLDVIEW_W = preWorldViewW;
					main.AppData.WORLDVIEW_H = preWorldViewH;

					qGameWidth = this.view_.GetGameWidth();
				}

				//---------------------------------
				// ゲーム画面とワールド画面の境界線
				//---------------------------------
				g.SetColor(0, 0, 0);
				// A half-pixel black line centred on VIEW_Y separates the world view from the area
				// below; it is drawn only in world mode.
				g.FillRect(0, this.VIEW_Y - 0.25f, this.view_.GetGameWidth(), 0.5f);

			}

			// True is also returned when the state matched neither branch and nothing was drawn.
			return true;
		} // RenderGameScreen


	} // GameForm
} // form
