/*
 * Builds the per-frame draw list for the visible part of the map and pushes every sprite into the
 * app's game-object lists with a sort depth. MakeZMapChips first collects the chips from the
 * spatial buckets in bspList_ that the camera covers, using each chip's inserted_ flag to avoid
 * duplicates. It then walks that list to emit territory overlays, ground, construction
 * scaffolding, the casket animation, slope shading, building stock and model-specific extras.
 * After that it draws cliff walls for the chip view window, and finally each building's fukidashi
 * sprites. Each sprite's rect is tested against frontClips by GetZListBitsFront, and the resulting
 * bits are fanned out to lists by InsertGameObjectLayer.
 */
using data;
using game;
using bririlin.unity.graph;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;

namespace form {
	public partial class GameForm : MyFormBase {
		/// <summary>
		/// When frontClips is null, GetZListBitsFront returns 0, so the sprites that depend on it
		/// are dropped. Only InsertGameObjectMapChip's forced layers and the final
		/// apdat_.InsertGameObject calls still insert anything.
		/// </summary>
		public void MakeZMapChips(int[] frontClips) {
			bool timeEffect = apdat_.IsTimeEffectEnable();
			bool zoomMode = apdat_.save_.ints[2] == 1;
			int[] cell = apdat_.map_.GetCellLocation(apdat_.save_.ints[9], apdat_.map_.GetCursorY());
			bool lot = apdat_.map_.CheckLot(cell[0], cell[1]);
			Map map = apdat_.map_;
			// Camera position in pixels relative to the world view origin. The bucket indices
			// below come from it.
			int mapLeft = this.camX_ - map.worldView_[0];
			int mapTop = this.camY_ - map.worldView_[1];
			// Each bspList_ bucket covers 60 by 45 pixels. For example, mapLeft 130 gives column
			// 2. Clamp keeps negative or oversized results inside the bucket grid.
			int xiBegin = main.AppData.Clamp(mapLeft / 60, 0, map.bspList_[0].Length - 1);
			int yiBegin = main.AppData.Clamp(mapTop / 45, 0, map.bspList_.Length - 1);
			int xiEnd = main.AppData.Clamp((mapLeft + this.VIEW_W) / 60, 0, map.bspList_[0].Length - 1);
			int yiEnd = main.AppData.Clamp((mapTop + this.VIEW_H) / 45, 0, map.bspList_.Length - 1);
			// While capturing, the scanned range grows by three buckets on every side, still
			// clamped to the grid.
			if (formMan_.IsCapturing()) {
				xiBegin = main.AppData.Clamp(xiBegin - 3, 0, apdat_.map_.bspList_[0].Length - 1);
				yiBegin = main.AppData.Clamp(yiBegin - 3, 0, apdat_.map_.bspList_.Length - 1);
				xiEnd = main.AppData.Clamp(xiEnd + 3, 0, apdat_.map_.bspList_[0].Length - 1);
				yiEnd = main.AppData.Clamp(yiEnd + 3, 0, apdat_.map_.bspList_.Length - 1);
			}
			// drawMapChips_ is refilled from index 0 each call. It must be large enough for every
			// chip and parent gathered from the scanned buckets.
			this.drawMapChipCount_ = 0;
			for (int yi = yiBegin; yi <= yiEnd; yi++) {
				for (int xi = xiBegin; xi <= xiEnd; xi++) {
					java.util.Vector insertBsp = map.bspList_[yi][xi];
					if (insertBsp == null) {
						continue;
					}
					for (int i = 0; i < insertBsp.Size(); i++) {
						MapChip mc = (MapChip)insertBsp.ElementAt(i);
						// A chip can appear in more than one bucket. inserted_ makes sure it is
						// listed once per call.
						if (mc == null || mc.inserted_) {
							continue;
						}
						// Chips outside the mcView rectangle are skipped even when their bucket is
						// in range.
						if (mc.xi_ < map.mcViewLeft_ || map.mcViewRight_ < mc.xi_ || mc.yi_ < map.mcViewTop_ || map.mcViewBottom_ < mc.yi_) {
							continue;
						}
						this.drawMapChips_[this.drawMapChipCount_++] = mc;
						mc.inserted_ = true;
						// A multi-cell chip also pulls in its parent, even if the parent lies
						// outside the view rectangle. When the chip is its own parent, inserted_
						// is already true, so the continue stops a second entry.
						mc = mc.GetParent();
						if (mc.inserted_) {
							continue;
						}
						this.drawMapChips_[this.drawMapChipCount_++] = mc;
						mc.inserted_ = true;
					}
				}
			}
			// The flags are cleared only after collection has finished, so the next call starts
			// fresh. Clearing them earlier would let duplicates back in.
			for (int i2 = 0; i2 < this.drawMapChipCount_; i2++) {
				this.drawMapChips_[i2].inserted_ = false;
			}
			MapChip[] mps = this.drawMapChips_;
			int countsrc = this.drawMapChipCount_;
			for (int i3 = 0; i3 < countsrc; i3++) {
				MapChip mc2 = mps[i3];
				ChipModel cm = mc2.GetModel();
				int id = cm.id_;
				int type = cm.type_;
				int x = mc2.GetDrawX();
				int y = mc2.GetDrawY();
				int depth = mc2.GetDepth(0);
				int flag = 0;
				int alpha = 255;
				int slopeIndex = mc2.GetSlopeIndex();
				// territory_ indexes apdat_.territoryData_. A state_ of 0 draws only the seb 45
				// overlay, never the chip itself.
				TerritoryData territoryData = apdat_.territoryData_[mc2.territory_];
				if (territoryData.state_ == 0) {
					int framesrc = 0;
					// Flat chips use frame 0 and slopes use 1 + slopeIndex. For example,
					// slopeIndex 3 gives frame 4.
					if (slopeIndex != -1) {
						framesrc = 1 + slopeIndex;
					}
					Seb seb = apdat_.resGame_.seb[45];
					int[] rect = apdat_.GetBRectSeb(seb, x, y, framesrc);
					int zlist = GetZListBitsFront(frontClips, rect);
					if (zlist != 0) {
						InsertGameObject(zlist, 3, -1, depth, 45, framesrc, x, y);
					}
				}
				else {
					// With state_ 1 and save_.ints[2] at 0, the seb 46 overlay is drawn 270 above
					// the chip's depth, and the chip is still drawn below.
					if (territoryData.state_ == 1 && apdat_.save_.ints[2] == 0) {
						int framesrc = 0;
						if (slopeIndex != -1) {
							framesrc = 1 + slopeIndex;
						}

						Seb seb_ = apdat_.resGame_.seb[46];
						int[] rect = apdat_.GetBRectSeb(seb_, x, y, framesrc);
						int zlist = GetZListBitsFront(frontClips, rect);
						if (zlist != 0) {
							InsertGameObject(zlist, 3, -1, mc2.GetDepth() + 200 + 70, 46, framesrc, x, y);
						}
					}
					if (territoryData.state_ == 1 && apdat_.save_.ints[2] == 1) {
						// The same state with save_.ints[2] at 1 instead dims the chip and its
						// extras to alpha 96.
						alpha = 96;
					}
					int drawModelId = id;
					int drawType = cm.type_;
					// The ground model is drawn one depth unit below the chip, so it always sorts
					// behind it.
					if (mc2.CheckSpace()) {
						InsertGameObjectMapChip(x, y, depth - 1, flag, mc2, mc2.groundModel_, mc2.groundFrame_, frontClips, alpha, true);
					}
					// Only the parent cell goes on, so a multi-cell model and its extras are
					// emitted once.
					if (mc2.GetParent() != mc2) {
						continue;
					}
					// While constructing (except type 8), scaffolding and a work animation are
					// drawn over every cell of the footprint instead of the model.
					if (mc2.IsConstructing() && drawType != 8) {
						int seb = apdat_.chipModels_[1].seb_;
						Building b = mc2.GetBuilding();
						int width = cm.GetWidthNum(mc2.GetFrame());
						int height = cm.GetHeightNum(mc2.GetFrame());
						int amari = b.buildMaxWait_ - b.buildWait_;
						for (int k = 0; k < height; k++) {
							for (int l = 0; l < width; l++) {
								// The parent sits at the bottom-right of its footprint. With width
								// 2 and height 2 and the parent at (10,8), cells (9..10, 7..8) are
								// visited.
								MapChip parent = map.mapchips_[mc2.yi_ - (height - 1) + k][mc2.xi_ - (width - 1) + l];
								x = parent.GetDrawX();
								y = parent.GetDrawY();
								// amari is the elapsed build time, mapped to scaffold stages 0 to
								// 2. For example, max 90 and wait 30 give amari 60, and 60*3/90 =
								// 2. At completion 3 is clamped to 2.
								int md = AppData.ClampMax(amari * 3 / b.buildMaxWait_, 2);
								int[] rect = apdat_.GetBRectSeb(apdat_.resChip_[0].seb[seb], x, y, md);
								int zlist = GetZListBitsFront(frontClips, rect);
								if (zlist != 0) {
									DrawLayout(parent, apdat_.resChip_[0], zlist, x, y, seb, md, flag, 0, alpha);
								}
								// amari is reset on every cell because the animation step below
								// overwrites it.
								amari = b.buildMaxWait_ - b.buildWait_;
								md = 0 + 42;
								int yii = 0 + 21;
								int dep = parent.GetDepth(yii);
								// Before the last 20 ticks the animation cycles frames 0 to 5, two
								// ticks each. For example, amari 79 with max 100 gives 39 % 6 = 3.
								// In the last 20 ticks it shows frame 6 for six ticks and then
								// frame 7.
								if (amari < b.buildMaxWait_ - 20) {
									amari = amari / 2 % 6;
								}
								else {
									amari -= b.buildMaxWait_ - 20;
									if (amari < 6) {
										amari = 6;
									}
									else {
										amari = 7;
									}
								}
								rect = apdat_.GetBRectSeb(apdat_.resGame_.seb[50], x + md, y + yii, amari);
								zlist = GetZListBitsFront(frontClips, rect);
								if (zlist != 0) {
									InsertGameObject(zlist, 3, -1, dep, 50, amari, x + md, y + yii, 0, alpha);
								}
							}
						}
					}
					else {
						// Empty chips draw nothing beyond the ground above.
						if (mc2.IsEmptyChip()) {
							continue;
						}
						int frame = mc2.GetFrame();
						// Field chips are nudged 4 pixels left on even rows and right on odd rows.
						if (cm.type_ == ChipModel.TYPE_FIELD) {
							if (mc2.yi_ % 2 == 0) {
								x = x - 4;
							}
							else {
								x = x + 4;
							}
						}
						// The opened casket animates in three modes. Mode 0 lifts the item icon
						// with easing, mode 1 holds it 30 pixels up, and mode 2 plays seb 5 at two
						// ticks per frame from frame_ 10.
						if (state_ == STATE_CASKET && casket_ == mc2) {
							ChipModel cm2 = casket_.GetModel();
							ItemData item = null;
							// Icon 300 is used when the casket model has no execItem_.
							int iconId = 300;
							if (cm2.execItem_ != -1) {
								item = apdat_.itemData_[cm2.execItem_];
								iconId = item.icon_;
							}
							int cx = x + 30 - 1;
							int cy = y + 15;
							if (casketMode_ == 0) {
								frame = 1;
								if (frame_ >= 1) {
									int tx = cx - 6;
									int ty = cy - 6 - Graph.Easing(13, 30, 5, frame_ - 1, 80);
									int[] rect = apdat_.GetBRectSeb(apdat_.resCom_.seb[20], tx, ty, iconId);
									int zlist = GetZListBitsFront(frontClips, rect);
									if (zlist != 0) {
										InsertGameObject(zlist, 4, -1, mc2.GetDepth() + 1, 20, iconId, tx, ty);
									}
								}
							}
							else if (casketMode_ == 1) {
								frame = 1;
								int tx2 = cx - 6;
								int ty2 = cy - 6 - 30;
								int[] rect = apdat_.GetBRectSeb(apdat_.resCom_.seb[20], tx2, ty2, iconId);
								int zlist = GetZListBitsFront(frontClips, rect);
								if (zlist != 0) {
									InsertGameObject(zlist, 4, -1, mc2.GetDepth() + 1, 20, iconId, tx2, ty2);
								}
							}
							else if (casketMode_ == 2) {
								if (frame_ >= 10) {
									int num = (frame_ - 10) / 2;
									if (num < apdat_.resCom_.seb[5].GetMaxFrame()) {
										int tx3 = cx;
										int ty3 = cy;
										int[] rect = apdat_.GetBRectSeb(apdat_.resCom_.seb[5], tx3, ty3, num);
										int zlist = GetZListBitsFront(frontClips, rect);
										if (zlist != 0) {
											InsertGameObject(zlist, 4, -1, mc2.GetDepth() + 2, 5, num, tx3, ty3);
										}
									}
								}
								frame = 0;
								// From frame_ 10 in mode 2 the chip and all its later extras are
								// no longer drawn.
								if (frame_ >= 10) {
									continue;
								}
							}
						}
						// The chip itself is drawn here, after the casket logic may have replaced
						// frame.
						InsertGameObjectMapChip(x, y, depth, flag, mc2, drawModelId, frame, frontClips, alpha);
						// Slope edge shading applies only with save_.ints[2] at 1 on a visible
						// territory. A pair of slope indices is shaded when both neighbours in its
						// two directions are known and not visible.
						if (apdat_.save_.ints[2] == 1 && slopeIndex != -1 && territoryData.CheckVisible()) {
							frame = -1;
							if (slopeIndex == 5 || slopeIndex == 11) {
								TerritoryData t1 = map.GetTerritory(mc2.xi_, mc2.yi_ - 1);
								TerritoryData t2 = map.GetTerritory(mc2.xi_ - 1, mc2.yi_);
								if (t1 != null && !t1.CheckVisible() && t2 != null && !t2.CheckVisible()) {
									frame = 0;
								}
							}
							else if (slopeIndex == 7 || slopeIndex == 8) {
								TerritoryData t3 = map.GetTerritory(mc2.xi_, mc2.yi_ - 1);
								TerritoryData t4 = map.GetTerritory(mc2.xi_ + 1, mc2.yi_);
								if (t3 != null && !t3.CheckVisible() && t4 != null && !t4.CheckVisible()) {
									frame = 1;
								}
							}
							else if (slopeIndex == 10 || slopeIndex == 4) {
								TerritoryData t5 = map.GetTerritory(mc2.xi_ + 1, mc2.yi_);
								TerritoryData t6 = map.GetTerritory(mc2.xi_, mc2.yi_ + 1);
								if (t5 != null && !t5.CheckVisible() && t6 != null && !t6.CheckVisible()) {
									frame = 2;
								}
							}
							else if (slopeIndex == 6 || slopeIndex == 9) {
								TerritoryData t7 = map.GetTerritory(mc2.xi_ - 1, mc2.yi_);
								TerritoryData t8 = map.GetTerritory(mc2.xi_, mc2.yi_ + 1);
								if (t7 != null && !t7.CheckVisible() && t8 != null && !t8.CheckVisible()) {
									frame = 3;
								}
							}
							// The shading uses the last four frames of the chip's seb. For
							// example, GetMaxFrame 20 and pick 2 give frame 18. Four of the slopes
							// are raised 15 pixels.
							if (frame != -1) {
								int ty4 = y;
								if (slopeIndex == 5 || slopeIndex == 7 || slopeIndex == 10 || slopeIndex == 6) {
									ty4 -= 15;
								}
								Seb seb2 = cm.GetSeb();
								frame = seb2.GetMaxFrame() - 4 + frame;
								int[] rect2 = apdat_.GetBRectSeb(seb2, x, ty4, frame);
								int zlist2 = GetZListBitsFront(frontClips, rect2);
								if (zlist2 != 0) {
									// The id packs the model, row and column as model*10000 +
									// yi*100 + xi.
									InsertGameObject(zlist2, 5, drawModelId * 10000 + mc2.yi_ * 100 + mc2.xi_, mc2.GetDepth() + 1, cm.seb_, frame, x, ty4, 0, 96);
								}
							}
						}
						Building b2 = mc2.GetBuilding();
						int flagext = 0;
						int[] rect3 = null;
						int dx = x;
						int dy = y;
						// frame is reset so the building extras below start from frame 0.
						frame = 0;
						if (b2 != null) {
							InsertStockObject(mc2, x, y, b2.GetStockTotal(), frontClips, alpha);
						}
						// The production bar shows while an item is in production and the
						// building's human is in state 2, unless chip flag 131072 is set.
						if (!mc2.Check(131072) && b2 != null && b2.GetProductItem() != -1 && b2.productTime_ > 0 && b2.human_ != null && b2.human_.state_ == 2) {
							int[] rsrc = apdat_.resGame_.seb[32].GetSprite(0, 0);
							dx = x + 30 - rsrc[4] / 2;
							dy = y - 10;
							// Production progress as a percentage, used as the bar's frame. For
							// example, productTime_ 30 of 120 gives 25.
							int rt = b2.productTime_ * 100 / b2.GetProductTimeMax();
							rect3 = apdat_.GetBRectSeb(apdat_.resGame_.seb[32], dx, dy, 0);
							flagext = GetZListBitsFront(frontClips, rect3);
							if (flagext != 0) {
								InsertGameObject(flagext, 6, -1, depth + 10000, 32, rt, dx, dy);
							}
							if (b2.model_.type_ == 6) {
								// For type 6 the item icon slides across the bar as rt goes from 0
								// to 100, from dx + 3 to dx + rsrc[4] - 3, minus 7.
								dx = Graph.Easing(dx + 3, dx + rsrc[4] - 3, 100, rt, 0) - 7;
								dy = dy + 5 - 8;
								ItemData itm = apdat_.itemData_[b2.GetProductItem()];
								rect3 = apdat_.GetBRectSeb(apdat_.resCom_.seb[20], dx, dy, itm.icon_);
								flagext = GetZListBitsFront(frontClips, rect3);
								if (flagext != 0) {
									InsertGameObjectLayer(flagext, 4, -1, depth + 10100, 20, itm.icon_, dx, dy, 1);
								}
							}
						}
						// Model 111 draws seb 5 beside the chip unless its human has flag 16.
						// Frame 0 shifts it 80 right, other frames shift it 20 left.
						if (id == 111 && (b2.human_ == null || !b2.human_.Check(16))) {
							frame = mc2.GetFrame();
							if (frame == 0) {
								dx = dx + 80;
							}
							else {
								dx = dx - 20;
							}
							rect3 = apdat_.GetBRectSeb(apdat_.resGame_.seb[5], dx, dy, frame);
							flagext = GetZListBitsFront(frontClips, rect3);
							if (flagext != 0) {
								InsertGameObject(flagext, 3, -1, mc2.GetDepth(y - dy), 5, frame, dx, dy);
							}
						}
						// Model 112 does the same with seb 6 and human flag 32.
						if (id == 112 && (b2.human_ == null || !b2.human_.Check(32))) {
							frame = mc2.GetFrame();
							if (frame == 0) {
								dx = dx + 80;
							}
							else {
								dx = dx - 20;
							}
							rect3 = apdat_.GetBRectSeb(apdat_.resGame_.seb[6], dx, dy, frame);
							flagext = GetZListBitsFront(frontClips, rect3);
							if (flagext != 0) {
								InsertGameObject(flagext, 3, -1, mc2.GetDepth(y - dy), 6, frame, dx, dy);
							}
						}
						// Drawing advances param_[2] by one per call, up to 12. Calling this more
						// than once per frame speeds the stock pop animation.
						if (type == 8) {
							int counter = b2.param_[1];
							if (counter > 0) {
								dy = AppData.Easing2(y, y - 10, 12, b2.param_[2] + 3, 80);
								if (b2.param_[2] < 12) {
									b2.param_[2] = b2.param_[2] + 1;
								}
								InsertStockObject(mc2, x, dy, counter, frontClips, alpha);
							}
						}
						// Type 9 steps param_[2] up to 6 in the same way, again as a side effect
						// of drawing.
						if (type == 9) {
							int counterx = b2.param_[1];
							if (counterx > 0) {
								dy = AppData.Easing2(y, y - 3, 6, b2.param_[2] + 2, 80);
								dx = x;
								dx = Graph.Easing(dx, dx - 10, 6, b2.param_[2], 80);
								dy = Graph.Easing(dy, dy + 5, 6, b2.param_[2], 80);
								if (b2.param_[2] < 6) {
									b2.param_[2] = b2.param_[2] + 1;
								}
							}
						}
						if (id == 127) {
							int d = 15;
							dx = dx + 40;
							dy = dy + 18;
							// A 98-tick cycle: ticks 0 to 2 show frame 2, 3 to 6 frame 3, 7 to 10
							// frame 4, and after that frames 0 and 1 alternate every 4 ticks. For
							// example, tmp 19 gives (9/4) % 2 = 0.
							int tmp = b2.param_[0] % 98;
							if (tmp <= 2) {
								frame = 2;
							}
							else if (tmp <= 6) {
								frame = 3;
							}
							else if (tmp <= 10) {
								frame = 4;
							}
							else {
								tmp = tmp - 10;
								frame = tmp / 4 % 2;
							}
							rect3 = apdat_.GetBRectSeb(apdat_.resGame_.seb[38], dx, dy - d, frame);
							flagext = GetZListBitsFront(frontClips, rect3);
							if (flagext != 0) {
								InsertGameObject(flagext, 3, -1, mc2.GetDepth(dy - y), 38, frame, dx, dy - d);
							}
						}
						if (id == 128) {
							dx = dx + 50;
							dy = dy + 15;
							// With param_[2] at 0 the idle frame 0 is shown. At 1, param_[0] runs
							// a timeline, and each phase below subtracts its own length from
							// state.
							if (b2.param_[2] == 0) {
								frame = 0;
							}
							else if (b2.param_[2] == 1) {
								int state = b2.param_[0];
								// Ticks 0 to 19 hold the param_[1] item 8 pixels above the base.
								if (0 <= state && state < 20) {
									int px2 = dx - 4;
									int py2 = dy;
									int hin = 8;
									rect3 = apdat_.GetBRectSeb(apdat_.resGame_.seb[41], px2, py2 - hin, b2.param_[1]);
									flagext = GetZListBitsFront(frontClips, rect3);
									if (flagext != 0) {
										InsertGameObject(flagext, 3, -1, mc2.GetDepth(dy - y) + 1, 41, b2.param_[1], px2, py2 - hin);
									}
								}
								state = state - 20;
								// Ticks 20 to 34 move the item in an arc. It rises 12 pixels over
								// 6 ticks, falls 24 over 9, and drifts toward the chip's centre x.
								if (0 <= state && state < 15) {
									frame = 1;
									if (state >= 10) {
										frame = 2;
									}
									int px3 = dx - 5;
									int py3 = dy;
									int hin2 = 24;
									if (state < 6) {
										hin2 = Graph.Easing(hin2, hin2 + 12, 6, state, 80);
									}
									else {
										hin2 = Graph.Easing(hin2 + 12, hin2 - 12, 9, state - 6, -80);
									}
									px3 = Graph.Easing(px3, x + 30 + 1, 12, state, 0);
									rect3 = apdat_.GetBRectSeb(apdat_.resGame_.seb[41], px3, py3 - hin2, b2.param_[1]);
									flagext = GetZListBitsFront(frontClips, rect3);
									if (flagext != 0) {
										InsertGameObject(flagext, 3, -1, mc2.GetDepth(dy - y) + 1, 41, b2.param_[1], px3, py3 - hin2);
									}
								}
								state = state - 15;
								if (0 <= state && state < 4) {
									frame = 2;
								}
								state = state - 4;
								// From tick 39, seb 40 plays at half speed. From tick 64 the base
								// shows frame 3, and from 64 to 74 seb 39 rises when param_[1] is
								// 1.
								if (0 <= state) {
									frame = 2;
									if (state / 2 < apdat_.resGame_.seb[40].GetMaxFrame()) {
										int px4 = x + 30;
										int py4 = y + 15;
										int hin3 = 20;
										rect3 = apdat_.GetBRectSeb(apdat_.resGame_.seb[40], px4, py4 - hin3, state / 2);
										flagext = GetZListBitsFront(frontClips, rect3);
										if (flagext != 0) {
											InsertGameObject(flagext, 3, -1, mc2.GetDepth(dy - y + 2), 40, state / 2, px4, py4 - hin3);
										}
									}
									if (state >= 25) {
										frame = 3;
									}
									if (state >= 25 && state <= 35 && b2.param_[1] == 1) {
										state = state - 25;
										int rato = Graph.Easing(20, 24, 3, state, 80);
										rect3 = apdat_.GetBRectSeb(apdat_.resGame_.seb[39], dx, dy - rato, 0);
										flagext = GetZListBitsFront(frontClips, rect3);
										if (flagext != 0) {
											InsertGameObject(flagext, 3, -1, mc2.GetDepth(dy - y) + 1, 39, 0, dx, dy - rato);
										}
									}
								}
							}
							// The base sprite is drawn last, with whichever frame the timeline
							// chose.
							rect3 = apdat_.GetBRectSeb(apdat_.resGame_.seb[42], dx, dy, frame);
							flagext = GetZListBitsFront(frontClips, rect3);
							if (flagext != 0) {
								InsertGameObject(flagext, 3, -1, mc2.GetDepth(dy - y), 42, frame, dx, dy);
							}
						}
					}
				}
			}
			// Cliff walls are drawn for every non-empty chip in the view window whose right or
			// lower neighbour is empty. Segments run from altitude_ down to 0, 15 pixels apart.
			Map map2 = apdat_.map_;
			for (int i4 = map2.mcViewTop_; i4 <= map2.mcViewBottom_; i4++) {
				for (int j = map2.mcViewLeft_; j <= map2.mcViewRight_; j++) {
					MapChip mapChip = map2.mapchips_[i4][j];
					if (mapChip.IsEmptyChip()) {
						continue;
					}
					int i5 = j + 1;
					int i6 = i4 + 1;
					int t = map2.mapchips_[i4][j].GetSlopeIndex();
					// The window edge counts as empty and is tested first, so no index beyond the
					// window is read and edge chips get walls.
					bool isEmptyBelow = i6 == map2.mcViewBottom_ + 1 || map2.mapchips_[i6][j].IsEmptyChip();
					bool isEmptyRight = i5 == map2.mcViewRight_ + 1 || map2.mapchips_[i4][i5].IsEmptyChip();
					if (isEmptyRight || isEmptyBelow) {
						int cx2 = mapChip.drawX_;
						int cy2 = mapChip.drawY_ + 15;
						Seb seb3 = apdat_.resGame_.seb[3];
						for (int k2 = mapChip.altitude_; k2 >= 0; k2--) {
							int px5 = cx2;
							int py5 = cy2 - (k2 * 15);
							int frame2 = 1;
							if (isEmptyRight || isEmptyBelow) {
								// Empty below and right gives frame 2, below only gives frame 0,
								// and right only keeps frame 1.
								if (isEmptyBelow) {
									if (isEmptyRight) {
										frame2 = 2;
									}
									else {
										frame2 = 0;
									}
								}
								int[] rect4 = apdat_.GetBRectSeb(seb3, px5, py5, frame2);
								int zlist3 = GetZListBitsFront(frontClips, rect4);
								if (zlist3 != 0) {
									InsertGameObject(zlist3, 3, -1, mapChip.GetDepth(0) + k2, 3, frame2, px5, py5);
								}
							}
							// The top segment of a slope adds edge frame t + 3, 15 pixels higher.
							// Both edges open draws the whole sprite. One edge open draws only
							// that layer, and is skipped when the layer's sprite data has -1 at
							// element 1.
							if (k2 == mapChip.altitude_ && t != -1) {
								frame2 = t + 3;
								int slopeOrigin = -99;
								if (isEmptyRight && isEmptyBelow) {
									slopeOrigin = -1;
								}
								else if (isEmptyRight) {
									slopeOrigin = 0;
								}
								else if (isEmptyBelow) {
									slopeOrigin = 1;
								}
								if (slopeOrigin != -99) {
									bool drawable = true;
									if (slopeOrigin != -1 && apdat_.resGame_.seb[3].GetSprite(frame2, slopeOrigin)[1] == -1) {
										drawable = false;
									}
									if (drawable) {
										int[] rect5 = apdat_.GetBRectSeb(seb3, px5, py5 - 15, frame2);
										int zlist4 = GetZListBitsFront(frontClips, rect5);
										if (zlist4 != 0) {
											if (slopeOrigin == -1) {
												InsertGameObject(zlist4, 3, -1, mapChip.GetDepth(0) + k2 + 10, 3, frame2, px5, py5 - 15);
											}
											else {
												InsertGameObjectLayer(zlist4, 3, -1, mapChip.GetDepth(0) + k2 + 10, 3, frame2, px5, py5 - 15, slopeOrigin);
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// These calls go straight to list 0 and skip the frontClips test, and none run in
			// scene mode.
			if (!this.sceneMode_) {
				for (int i7 = 0; i7 < map2.buildings_.Size(); i7++) {
					Building b3 = (Building)map2.buildings_.ElementAt(i7);
					MapChip mc3 = b3.mapchip_;
					if (b3.drawFukidashiNo_ != -1 || b3.fukidashiNo_ != -1) {
						ChipModel cm3 = b3.model_;
						int width2 = cm3.GetWidthNum(b3.frame_);
						int height2 = cm3.GetHeightNum(b3.frame_);
						// Centre of the footprint from the parent's draw position. For example,
						// width 2 and height 1 give x + 15 and y + 8, with integer halves.
						int buildX = mc3.GetDrawX() + 30 - (width2 - 1) * 30 / 2 + (height2 - 1) * 30 / 2;
						int buildY = mc3.GetDrawY() + 15 - (width2 - 1) * 15 / 2 - (height2 - 1) * 15 / 2;
						// Scaling by 100 plus 20000 keeps these sprites above the map chips at the
						// same row.
						int depthFukidashi = (buildY * 100) + 20000;
						// The sprite sits 30 pixels above the building's height. Models with flag
						// 2 and landmarks use a fixed -15 instead.
						int heightShift = -30 - b3.GetHeight();
						if (cm3.Check(2) || b3.model_.type_ == ChipModel.TYPE_LANDMARK) {
							heightShift = -15;
						}
						int buildX2 = buildX;
						int buildY2 = buildY + heightShift;
						// The timed sprite counts its own time and clears itself at
						// drawFukidashiTimeMax_. The persistent one shows only in STATE_NORMAL,
						// and its time is not advanced here.
						if (b3.drawFukidashiNo_ != -1) {
							apdat_.InsertGameObject(0, 0, -1, depthFukidashi, 14, b3.drawFukidashiNo_, buildX2, buildY2, 0, b3.drawFukidashiTime_);
							int drft = b3.drawFukidashiTime_ + 1;
							b3.drawFukidashiTime_ = drft;
							if (drft >= b3.drawFukidashiTimeMax_) {
								b3.drawFukidashiNo_ = -1;
							}
						}
						else if (b3.fukidashiNo_ != -1 && this.state_ == STATE_NORMAL) {
							apdat_.InsertGameObject(0, 0, -1, depthFukidashi, 14, b3.fukidashiNo_, buildX2, buildY2, 0, b3.fukidashiTime_);
						}
					}
				}
			}
		}

		/// <summary>
		/// Uses full alpha.
		/// </summary>
		public void InsertGameObjectMapChip(int x, int y, int depth, int flag, MapChip mc, int modelId, int frame, int[] frontClips) {
			InsertGameObjectMapChip(x, y, depth, flag, mc, modelId, frame, frontClips, 255);
		}

		/// <summary>
		/// Forwards with offscreen set to true.
		/// </summary>
		public void InsertGameObjectMapChip(int x, int y, int depth, int flag, MapChip mc, int modelId, int frame, int[] frontClips, int alpha) {
			InsertGameObjectMapChip(x, y, depth, flag, mc, modelId, frame, frontClips, alpha, true);
		}

		public void InsertGameObjectMapChip(
			int x,
			int y,
			int depth,
			int flag,
			MapChip mc,
			int modelId,
			int frame,
			int[] frontClips,
			int alpha,
			bool offscreen) {
			// A model id of -1 means nothing to draw. Model 51 is drawn only when save_.ints[2] is
			// not 0, and then 200 deeper.
			if (modelId == -1) {
				return;
			}
			if (modelId == 51 && apdat_.save_.ints[2] == 0) {
				return;
			}
			if (modelId == 51) {
				depth += 200;
			}
			ChipModel cm = apdat_.chipModels_[modelId];
			int flagext = 0;
			bool symmetry = cm.Check(2);
			Seb seb = cm.GetSeb();
			int[] rect = apdat_.GetBRectSeb(seb, x, y, frame);
			flagext = GetZListBitsFront(frontClips, rect);
			// Each depthLayers_ entry holds a layer index and a depth offset. A null frontClips
			// forces bit 1, so the layers still reach list 0.
			for (int i = 0; i < cm.depthLayers_[frame].Length; i++) {
				int depth2 = cm.depthLayers_[frame][i][1];
				int layeralpha = alpha;
				if (symmetry) {
					if (frontClips == null) {
						flagext = 1;
					}
				}
				else if (depth2 <= -99900) {
					if (frontClips == null) {
						flagext = 1;
					}
					depth2 = depth2 + 101500;
					depth2 = depth2 - 10000;
				}
				else if (frontClips == null) {
					flagext = 1;
				}
				if (flagext == 0) {
					continue;
				}
				depth2 = depth2 + depth;
				InsertGameObjectLayer(flagext,
					2,
					cm.id_ * 100 * 100 + mc.yi_ * 100 + mc.xi_,
					depth2,
					cm.seb_,
					frame,
					x,
					y,
					flag,
					cm.depthLayers_[frame][i][0],
					layeralpha);
			}
			// Models with flag 16 get territory overlays in the save_.ints[2] = 1 mode. Invisible
			// territories draw them at the chip's alpha.
			if (cm.Check(16) && apdat_.save_.ints[2] == 1) {
				TerritoryData td = mc.GetTerritoryData();
				int slopeIndex = mc.GetSlopeIndex();
				if (slopeIndex != -1) {
					// Blinks every 6 ticks between frame pairs. For example, ints[23] 7 gives 2 +
					// slopeIndex and 13 gives 0 + slopeIndex.
					int frame2 = ((apdat_.save_.ints[23] / 6) % 2 * 2) + slopeIndex;
					seb = apdat_.resGame_.seb[33];
					rect = apdat_.GetBRectSeb(seb, x, y, frame2);
					if (td.CheckVisible()) {
						flagext = GetZListBitsFront(frontClips, rect);
						if (flagext != 0) {
							InsertGameObject(flagext, 3, -1, depth + 500, 33, frame2, x, y);
						}
					}
					else {
						flagext = GetZListBitsFront(frontClips, rect);
						if (flagext != 0) {
							InsertGameObject(flagext, 3, -1, depth + 500, 33, frame2, x, y, 0, alpha);
						}
					}
					frame2 = -1;
					if (slopeIndex == 0) {
						frame2 = 1;
					}
					if (slopeIndex == 1) {
						frame2 = 2;
					}
					if (frame2 != -1) {
						seb = apdat_.resGame_.seb[22];
						rect = apdat_.GetBRectSeb(seb, x, y, frame2);
						flagext = GetZListBitsFront(frontClips, rect);
						if (flagext != 0) {
							InsertGameObject(flagext, 3, -1, depth - 10000, 26, frame2, x, y, 0, alpha);
						}
					}
				}
				else if (td.CheckVisible()) {
					seb = apdat_.resGame_.seb[31];
					rect = apdat_.GetBRectSeb(seb, x, y, frame);
					flagext = GetZListBitsFront(frontClips, rect);
					if (flagext != 0) {
						InsertGameObject(flagext, 7, -1, depth, 31, frame, x, y);
					}
					if (slopeIndex == -1) {
						seb = apdat_.resGame_.seb[22];
						rect = apdat_.GetBRectSeb(seb, x, y, 0);
						flagext = GetZListBitsFront(frontClips, rect);
						if (flagext != 0) {
							InsertGameObject(flagext, 3, -1, depth - 10000, 26, 0, x, y);
						}
					}
				}
				else {
					seb = apdat_.resGame_.seb[26];
					rect = apdat_.GetBRectSeb(seb, x, y, 0);
					flagext = GetZListBitsFront(frontClips, rect);
					if (flagext != 0) {
						InsertGameObject(flagext, 3, -1, depth - 10000, 26, 0, x, y, 0, alpha);
					}
				}
			}
			// The save_.ints[2] = 0 variant draws the slope overlay under the chip and the flat
			// marker with seb 26.
			if (cm.Check(16) && apdat_.save_.ints[2] == 0) {
				TerritoryData td2 = mc.GetTerritoryData();
				int slopeIndex2 = mc.GetSlopeIndex();
				if (slopeIndex2 != -1) {
					int frame3 = ((apdat_.save_.ints[23] / 6) % 2 * 2) + slopeIndex2;
					seb = apdat_.resGame_.seb[33];
					rect = apdat_.GetBRectSeb(seb, x, y, frame3);
					flagext = GetZListBitsFront(frontClips, rect);
					if (flagext != 0) {
						InsertGameObject(flagext, 3, -1, depth - 10000, 33, frame3, x, y);
					}
					frame3 = -1;
					if (slopeIndex2 == 0) {
						frame3 = 1;
					}
					if (slopeIndex2 == 1) {
						frame3 = 2;
					}
					if (frame3 != -1) {
						seb = apdat_.resGame_.seb[26];
						rect = apdat_.GetBRectSeb(seb, x, y, frame3);
						flagext = GetZListBitsFront(frontClips, rect);
						if (flagext != 0) {
							InsertGameObject(flagext, 3, -1, -10000, 26, frame3, x, y);
						}
					}
				}
				else {
					seb = apdat_.resGame_.seb[26];
					rect = apdat_.GetBRectSeb(seb, x, y, 0);
					flagext = GetZListBitsFront(frontClips, rect);
					if (flagext != 0) {
						InsertGameObject(flagext, 3, -1, -10000, 26, 0, x, y, 0, alpha);
					}
				}
			}
		}

		/// <summary>
		/// Returns 1 when the rect, given as x, y, width and height, overlaps frontClips, touching
		/// edges included. Otherwise, or for null frontClips, it returns 0. For example, clip
		/// (0,0,100,100) and rect (100,50,10,10) touch, so the result is 1.
		/// </summary>
		public int GetZListBitsFront(int[] frontClips, int[] rect) {
			if (frontClips == null) {
				return 0;
			}
			int f = 0;
			if (frontClips[0] <= rect[0] + rect[2] && frontClips[1] <= rect[1] + rect[3] && frontClips[0] + frontClips[2] >= rect[0] && frontClips[1] + frontClips[3] >= rect[1]) {
				f = 1;
			}
			return f;
		}

		/// <summary>
		/// Uses flag 0 and full alpha.
		/// </summary>
		public void InsertGameObjectLayer(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y, int layer) {
			InsertGameObjectLayer(zlistBits, type, id, depth, seb, frame, x, y, 0, layer, 255);
		}

		/// <summary>
		/// Uses full alpha.
		/// </summary>
		public void InsertGameObjectLayer(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y, int flag, int layer) {
			InsertGameObjectLayer(zlistBits, type, id, depth, seb, frame, x, y, flag, layer, 255);
		}

		/// <summary>
		/// Each set bit among the low four picks a target list. For example, 5 inserts into lists 0
		/// and 2, and 0 inserts nothing.
		/// </summary>
		public void InsertGameObjectLayer(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y, int flag, int layer, int alpha) {
			if (zlistBits == 0) {
				return;
			}
			for (int i = 0; i < 4; i++) {
				if (bririlin.unity.util.BitUtil.Check(zlistBits, 1 << i)) {
					apdat_.InsertGameObject(i, type, id, depth, seb, frame, x, y, flag, layer, alpha);
				}
			}
		}

		/// <summary>
		/// Forwards with flag 0 and alpha 255.
		/// </summary>
		public void InsertGameObject(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y) {
			InsertGameObject(zlistBits, type, id, depth, seb, frame, x, y, 0, 255);
		}

		/// <summary>
		/// Forwards with alpha 255.
		/// </summary>
		public void InsertGameObject(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y, int flag) {
			InsertGameObject(zlistBits, type, id, depth, seb, frame, x, y, flag, 255);
		}
	}
}
