/*
 * Advances the main game screen by one frame. It first resizes the view areas and clears per-frame
 * script arguments. It then returns early if a dialog is open, or if this form is no longer on top
 * after the first frame. Next it runs the timed animation for the current state_; frame_ counts
 * the frames and ChangeState ends the animation. In states 0 and 7 it also drains queued scripts
 * and events, advances game time, and updates every human and updating building. It reads keys on
 * the first frame of a tick, then refreshes buildings whose surrounding influence was marked
 * invalid.
 */
namespace form
{
	using System;
	using main;
	using java.lang;
	using java.util;
	using bririlin.common;
	using Config = cfg.MyConfig;
	using bririlin.unity.graph;
	using bririlin.unity.util;
	using data;
	using game;
	
	using String = System.String;
	
	public partial class GameForm:MyFormBase
	{
		/// <summary>
		/// Returns true early when a dialog is shown, a build track is still animating, a form
		/// script ran, or the form is inactive. Returns false when frameCount is above zero and
		/// another form is on top. Returns the Push result when the trial or one-time setup dialog
		/// is pushed. Otherwise it returns Key()'s result on frame zero, or true.
		/// </summary>
		private bool UpdateStep(int frameCount, bool skip)
		{
			/** ビューの大きさを調整 */
			VIEW_W = view_.GetGameWidth() - VIEW_X;
			// View sizes are recomputed from the current game size every step, so a change in
			// window size takes effect on the next frame.
			VIEW_H = view_.GetGameHeight() - VIEW_Y;
			AppData.WORLDVIEW_W = view_.GetGameWidth() - AppData.WORLDVIEW_X;
			// The world view height also reserves a further fixed 94 pixels below the world view
			// origin.
			AppData.WORLDVIEW_H = view_.GetGameHeight() - AppData.WORLDVIEW_Y - 94;

			// errLine_ is set to checkpoint values as the step advances, recording the last stage
			// entered.
			errLine_ = 1;

			// These script argument fields are reset to their empty values (-1 or null) before any
			// script runs this frame, so values set on an earlier frame are not seen again.
			apdat_.scriptArgCharacter_ = -1;
			apdat_.scriptArgMapChip_ = null;
			apdat_.scriptArgVisitMoney_ = -1;
			apdat_.scriptArgVisitSatisfaction_ = -1;

			errLine_ = 2;
			
			/** ダイアログが表示されていれば描画の必要はない */
			if (dialog_ != null)
				return true;
			
			/** 最初のフレームのみキーが反応しない */
			if (frameCount > 0 && formMan_.GetTopForm() != this)
				return false;
			
			errLine_ = 5;

            // ints[8] holds seconds into the current day, since the end-of-day checks below
            // compare it against 86400. For example, 45000 seconds gives hour 12, which delayed
            // events are matched against.
            int hours = this.apdat_.save_.ints[8] / 3600;
			
			/** フレームを更新する */
			frame_ = (frame_ + 1)%System.Int32.MaxValue;
			apdat_.save_.ints[23] = (apdat_.save_.ints[23] + 1)%System.Int32.MaxValue;
			
			// The focused human is dropped once its state_ is 1 or 4, or once it is no longer in
			// allHumans_. This keeps later code from holding a removed human.
			if (focus_ != null)
			{
				if (focus_.state_ == 4 || focus_.state_ == 1 
						 || apdat_.allHumans_.IndexOf(focus_) == - 1)
					focus_ = null;
			}
			
			int x, y;
			// While catching, or while a build track animates, the cursor eases from its start
			// point toward a target. The target is either above the caught human's head (y minus
			// 10, minus h_, minus its height) or 30/15 pixels into the caught map chip.
			// Graph.Easing uses 5 steps indexed by catchFrame_.
			if (state_ == STATE_CATCH || isBuildTrack_)
			{
				if (catchHuman_ != null)
				{
					x = (int) catchHuman_.x_;
					y = (int) catchHuman_.y_ - 10 - catchHuman_.h_ - catchHuman_.GetHeight();
				}
				else
				{
					x = catchMapChip_.GetDrawX() + 30;
					y = catchMapChip_.GetDrawY() + 15;
				}
				x = Graph.Easing(catchStartCursorX_, x, 5, catchFrame_, 0);
				y = Graph.Easing(catchStartCursorY_, y, 5, catchFrame_, 0);
				SetCursor(x, y);
				cursorHideWait_ = 40;
				// catchFrame_ runs 0 to 5, so the animation lasts six frames. A catch then returns
				// to STATE_NORMAL, while a build track only clears its flag.
				if (++catchFrame_ >= 6)
				{
					if (state_ == STATE_CATCH)
					{
						ChangeState(STATE_NORMAL);
                    }
					else
						isBuildTrack_ = false;
                }
            }
            // While the build track animation is running, no other simulation runs.
            if (isBuildTrack_)
                return true;

            // Capture pre-increments catchFrame_, so the easing toward the territory's center chip
            // sees steps 1 to 5. Territory id 2 shifts the target 60 pixels right.
            if (state_ == GameForm.STATE_CAPTURE)
			{
				TerritoryData territory = captureTerritory_;
				MapChip mc = apdat_.map_.mapchips_[territory.center_[1]][territory.center_[0]];
				if (++catchFrame_ < 6)
				{
					x = mc.GetDrawX() + 30;
					y = mc.GetDrawY() + 15;
					if (territory.id_ == 2)
						x += 60;
					x = Graph.Easing(catchStartCursorX_, x, 5, catchFrame_, 0);
					y = Graph.Easing(catchStartCursorY_, y, 5, catchFrame_, 0);
					SetCursor(x, y);
					cursorHideWait_ = 40;
				}
				
				// The capture completes at frame_ 30, whatever the cursor step. The territory is
				// marked captured and event 133 runs with its name.
				if (frame_ >= 30)
				{
					territory.capture_ = true;
					apdat_.ExecEvent(133, territory.name_, null);
					this.ChangeState(STATE_NORMAL);
				}
            }

            // The cursor eases toward the chip two rows below the view top and three columns left
            // of the view's left edge. The map is indexed [row][column], as with center_[1] and
            // center_[0] above.
            if (GameForm.STATE_TERRITORY_ENABLE == this.state_)
            {
                if (++catchFrame_ < 6)
                {
                    MapChip mc = apdat_.map_.mapchips_[apdat_.map_.mcViewTop_ + 2][apdat_.map_.mcViewLeft_ - 3];
                    x = mc.GetDrawX() + 30;
                    y = mc.GetDrawY() + 15;
                    x = Graph.Easing(catchStartCursorX_, x, 5, catchFrame_, 0);
                    y = Graph.Easing(catchStartCursorY_, y, 5, catchFrame_, 0);
                    SetCursor(x, y);
                    cursorHideWait_ = 40;
                }

                // At frame 20 the map's territory numbering is rebuilt and the offscreen buffer
                // redrawn. Frame 40 then fires event 168 and ends the state.
                if (frame_ == 20)
                {
					// 占領設定が表示されるようになるフラグを立てる
                    apdat_.save_.ints[11] |= 128;
					// 地図に占領地かの番号を描く
					apdat_.map_.UpdateFindTerritory();
                    ResetOffscreen();
                }

                if (frame_ >= 40)
                {
                    apdat_.ExecEvent(168, null, null);
                    this.ChangeState(STATE_NORMAL);
                }
            }
            // Humans in group 0 that still have script 23 queued get an extra Update(-1) here. The
            // main human update below does not run in this state. The state ends on the first
            // frame none of them has script 23 left.
            if (GameForm.STATE_JOIN == this.state_)
            {
				bool b = true;
                for (int i = 0; i < apdat_.humans_[0].elementCount; i++)
                {
                    Human human = (Human)apdat_.humans_[0].elementData[i];
					int j = human.SearchScript(23);
					if (j != -1)
					{
	                    human.Update(-1);
						b = false;
					}
                }
				
				if (b)
				{
                    this.ChangeState(STATE_NORMAL);
				}
			}
			// Casket opening runs in three phases on frame_, each resetting frame_ to 0. Mode 0
			// waits 10 frames. Mode 1 ends at frame 25. Mode 2 destroys the casket at frame 20.
			if (this.state_ == GameForm.STATE_CASKET)
			{
				if (casketMode_ == 0)
				{
					if (this.frame_ == 10)
					{
						casketMode_ = 1;
						this.frame_ = 0;
					}
				}
				else if (casketMode_ == 1)
				{
					// frame_ is pinned at 17 on every step here. Mode 1 only reaches 25 if frame_
					// is moved past 18 elsewhere.
					if (this.frame_ == 18)
					{
						this.frame_ = 17;
					}
					if (this.frame_ >= 25)
					{
						casketMode_ = 2;
						this.frame_ = 0;
					}
				}
				else if (casketMode_ == 2)
				{
					if (this.frame_ >= 20)
					{
						// After the casket is destroyed, the neighbor-building cache is cleared
						// because the surroundings of nearby chips changed.
						apdat_.map_.Destruct(casket_);
						this.ChangeState(STATE_NORMAL);
						apdat_.map_.ClearAroundBuildingsCache();
					}
				}
			}
			// Effects advance on every step that got past the early returns, whatever the state.
			apdat_.UpdateEffect();
			apdat_.UpdateEffect3D();

#region territory construction
			// 資源地の開発
			if (state_ == STATE_TERRITORY)
			{
				// 領地ハイライト
                if (this.frame_ == 4)
				{
					// At frame 4, every chip of the territory gets a highlight effect at its drawn
					// position and altitude.
					for (int i = 0; i < territory_.mapchips_.Size(); i++)
					{
						MapChip mc = (MapChip) this.territory_.mapchips_.ElementAt(i);
						this.apdat_.AddEffectTerritory(mc.drawX_, mc.drawY_, mc.GetAltitudeHeight());
					}
				}
				// 建築
				if (this.frame_ == 10)
				{
                    // At frame 10 the territory's chips are built. A model-51 chip is destroyed
                    // unless its ground model has flag 16. A chip with flag 4096 and also flag
                    // 262144 is replaced by model 105 at the same cell. Other flagged chips
                    // register their building in the per-id and per-type model tables.
                    for (int l = 0; l < this.territory_.mapchips_.Size(); l++)
                    {
                        MapChip mapchip = (MapChip) this.territory_.mapchips_.ElementAt(l);
						data.ChipModel model = mapchip.GetModel();
                        if (mapchip.GetModelId() == 51)
                        {
                            if (!this.apdat_.chipModels_[mapchip.groundModel_].Check(16))
                                this.apdat_.map_.Destruct(mapchip);
                        }
                        else if (mapchip.Check(4096))
						{
							if (mapchip.Check(262144))
							{
								// The cell coordinates are read before Destruct so the replacement
								// can be built on the same cell.
								x = mapchip.xi_;
								y = mapchip.yi_;
								apdat_.map_.Destruct(mapchip);
								apdat_.map_.Build(105, x, y, true);
							}
							else
							{
	                            Building building = mapchip.GetBuilding();
	                            this.apdat_.map_.modelTable_[building.model_.id_].AddElement(building);
	                            this.apdat_.map_.modelTypeTable_[building.model_.type_].AddElement(building);
	                            if (building != null && building.model_.type_ == ChipModel.TYPE_LANDMARK)
	                            {
	                                // ints[49] counts landmarks built. The first one sets the
	                                // 40-frame ints[50] countdown, which is consumed further
	                                // below.
	                                this.apdat_.save_.ints[49]++;
	                                if (this.apdat_.save_.ints[49] == 1)
	                                    this.apdat_.save_.ints[50] = 40;
                            	}
                            	if (building != null && building.model_.Check(2048) && building.model_.state_ == 0)
                            	{
	                                // When the building's model has flag 2048 and is in state 0,
	                                // the chip's model moves to state 1. Fields and type-9 models
	                                // then fire their one-time event. The event text holds the
	                                // model name, a tab, and the name of the item in data_[0].
	                                model.ChangeState(1);
	                                if (model.new_)
	                                    model.new_ = false;
		                            if (model.type_ == ChipModel.TYPE_FIELD && !apdat_.CheckAlreadyEvent(148))
									{
										apdat_.ExecEvent(148, model.name_ + "\t" + apdat_.itemData_[model.data_[0]].name_);
									}
	                                if (model.type_ == 9 && !apdat_.CheckAlreadyEvent(149))
	                                {
	                                    apdat_.ExecEvent(149, model.name_ + "\t" + this.apdat_.itemData_[model.data_[0]].name_);
									}
								}
							}
						}
                    }
                    // Route costs are recomputed over the territory's rect_ after all chips are
                    // built, so paths see the new buildings.
                    this.apdat_.map_.UpdateNeighborRouteCost(this.territory_.rect_[0], this.territory_.rect_[1],
                            this.territory_.rect_[2], this.territory_.rect_[3]);
                }
				
                if (this.frame_ == 10)
                {
					apdat_.map_.UpdateFindTerritory();
				}
				//画面更新
                if (this.frame_ >= 19)
				{
					this.apdat_.map_.ClearAroundBuildingsCache();
					try
					{
						this.apdat_.ExecEvent(110, this.territory_.name_);
					}
					catch (System.Exception)
					{
                    }

                    this.apdat_.ExecuteScript(this.territory_.execsScript_, true, null, null, 0);
					ChangeState(STATE_NORMAL);
					apdat_.map_.UpdateEntrance();
				}
			}
	
            // 資源モード
            if (7 == this.state_)
            {
				// In state 7 only the world focus counter advances here. The shared simulation
				// below runs too.
				this.worldFocusFrame_++;
			}

#endregion

            // States 0 and 7 run the full simulation.
            if (0 == this.state_ || 7 == this.state_)
            {
				errLine_ = 10;
				// スクリプト実行
                if (this.script_.elementCount > 0)
                {
					// A queued form script runs alone. The rest of the simulation is skipped until
					// the script queue is empty.
					Script();
					return true;
                }

				// Only one buffered popup script is taken per frame, and only when no popup
				// message is showing. Each entry holds the script, a JInteger popup id and a name.
				// An empty name runs the script with its flag set to true and adds no popup.
				// Otherwise a popup with that id and name is added after the script runs.
				if (apdat_.popupMessages_.elementCount == 0 && apdat_.popupScriptBuffer_.elementCount > 0)
				{
					object[] buf = (object[]) apdat_.popupScriptBuffer_.elementData[0];
					apdat_.popupScriptBuffer_.RemoveElementAt(0);
					String name = (String) buf[2];
					apdat_.ExecuteScript((int[]) buf[0], name.Length == 0, null, null);

					if (name.Length > 0)
					{
						int popupId = ((JInteger) buf[1]).IntValue();
						apdat_.AddPopupMessage(popupId, (String) buf[2]);
					}
				}
				
				// 遅延イベント処理
				for (int i = this.apdat_.delayEvents_.elementCount, j = 0; j < i; j++)
				{
					// The bound i is taken before the loop. Events added by scripts run inside the
					// loop are not visited until the next frame.
					DelayEvent delayEvent = (DelayEvent)this.apdat_.delayEvents_.elementData[j];
					// An event with hour_ set waits until the current hour equals it. hour_ is
					// then cleared, so its wait_ countdown runs on every later frame.
					if (delayEvent.hour_ != -1)
					{
						if (hours == delayEvent.hour_)
							delayEvent.hour_ = -1;
						else
							continue;
					}
					delayEvent.wait_--;
					if (delayEvent.wait_ <= 0)
					{
						// After removal, j and i both step back so the element shifted into slot j
						// is not skipped. For example, with 3 events and removal at j=1, the loop
						// continues with j=1 and i=2, which now points at the former third event.
						this.apdat_.delayEvents_.RemoveElementAt(j);
						j--;
						i--;

						// ints[13] is set to the event's rider character before its script runs.
						this.apdat_.save_.ints[13] = delayEvent.rideChara_;
						this.apdat_.ExecuteScript(this.apdat_.GetDelayScript(delayEvent.delayId_), true, delayEvent.args_, delayEvent.argi_, delayEvent.line_);
					}
				}
				
				// チェック処理
				errLine_ = 13;
				// Every level-1 checker is tested each frame. The scan stops as soon as a popup
				// message or buffered popup script is pending.
				apdat_.checkScriptIndex_[1] = 0;
				BaseData[] checkers = apdat_.checkScriptData_[1];
                for (int i = 0; i < checkers.Length; i++)
                {
					if (apdat_.popupMessages_.elementCount > 0 || apdat_.popupScriptBuffer_.elementCount > 0)
						break;
                    if (checkers[i].CheckNotFind())
                    {
                        checkers[i].CheckTerm();
                    }
                }

                // Levels 2 and up are scanned only when the wait has counted down. Each level
                // keeps its position in checkScriptIndex_ across frames. The first check that
                // passes sets a new wait of 40 plus AppData.Random(40), and its index is not
                // advanced. A level whose index reaches its length is skipped from then on.
                if (apdat_.checkScriptWait_ > 0)
                {
                    apdat_.checkScriptWait_--;
                }
                else
                {
					int[] indexes =apdat_.checkScriptIndex_;
					bool found = false;
                    for (int k = 2; !found && k < apdat_.checkScriptData_.Length; k++)
                    {
                        BaseData[] levelCheckers = apdat_.checkScriptData_[k];
                        while (indexes[k] < levelCheckers.Length)
                        {
                            BaseData check = levelCheckers[indexes[k]];
                            if (check.CheckNotFind() && check.CheckTerm())
                            {
                                apdat_.checkScriptWait_ = 40 + AppData.Random(40);
                                found = true;
                                break;
                            }
                            indexes[k]++;
                        }
                    }
                }
				
                // Work that must happen once per tick runs only for frameCount 0: advancing two
                // shared sprite animations and the debug money key.
                if (0 == frameCount)
                {
                    apdat_.resCom_.seb[10].Frame();
                    apdat_.resCom_.seb[11].Frame();

                    if (Config.DEBUG_MONEYUP && canvas_.CheckKeyRepeat(bririlin.unity.ui.Key.POUND))
                    {
                        apdat_.save_.lngs[0] += 100000;
                    }
                }

                if (!apdat_.CheckAlreadyEvent(139) && apdat_.Check(32))
                {
                    apdat_.ExecEvent(139);
                }

                // While event 145 has not run, ints[32] counts frames during which any type-0
                // character is in state 1. At 200 such frames event 145 fires.
                if (apdat_.eventNum_[145] == 0)
                {
                    bool find = false;
                    for (int i = 0; i < apdat_.characters_.Length; i++)
                    {
                        if (apdat_.characters_[i].type_ == 0 && apdat_.characters_[i].state_ == 1)
                        {
                            find = true;
                            break;
                        }
                    }
                    if (find)
                    {
                        if (++apdat_.save_.ints[32] >= 200)
                        {
                            apdat_.ExecEvent(145);
                        }
                    }
                }

                // Until event 161 has run, the first category-4 item with stock triggers it with
                // that item's name.
                if (!apdat_.CheckAlreadyEvent(161))
                {
                    for (int i = 0; i < apdat_.itemData_.Length; i++)
                    {
                        if (apdat_.itemData_[i].category_ == 4 && apdat_.itemData_[i].stock_ > 0)
                        {
                            apdat_.ExecEvent(161, apdat_.itemData_[i].name_);
                            break;
                        }
                    }
                }
				
				// 七夕花火の打ち上げ
				for (int i = apdat_.fireworks_.elementCount - 1; i >= 0; i--)
				{
					// Fireworks are walked from the end so RemoveElementAt(i) does not shift
					// entries not yet visited. Each int[] holds a kind, a counter, a duration, a
					// cell in slots 4 and 5, and a height in slot 6.
					int[] firework = (int[]) apdat_.fireworks_.elementData[i];
					// 上がるだけ
					if (firework[0] == 0)
					{
						// A kind-0 firework stays for its duration plus twice the frame count of
						// sprite 43 before removal.
						if (++firework[1] >= firework[2] + apdat_.resGame_.seb[43].GetMaxFrame() * 2)
						{
							apdat_.fireworks_.RemoveElementAt(i);
						}
					}
					// 上がって花火
					else if (firework[0] == 1)
					{
						// A kind-1 firework pays 10 money when its duration ends. It shows a
						// surplus effect at its cell, raised by its height plus 20.
						if (++firework[1] >= firework[2])
						{
							int money = 10;
							apdat_.AddMoney(money, 2);
							
							int[] point = apdat_.map_.GetCellLocation(firework[4], firework[5]);
							apdat_.AddEffectSurplus(point[0], point[1], firework[4], firework[5] - firework[6] - 20, money);
							
							apdat_.fireworks_.RemoveElementAt(i);
						}
					}
				}
				
				// 東方
				if (this.apdat_.save_.ints[50] > 0)
				{
					// The countdown set by the first landmark ends here. A balloon appears on the
					// first landmark and event 152 runs. With no landmark left, eventNum_[152] is
					// reset to 0 instead.
					this.apdat_.save_.ints[50]--;
					if (this.apdat_.save_.ints[50] <= 0)
					{
						if (this.apdat_.map_.modelTypeTable_[ChipModel.TYPE_LANDMARK].Size() > 0)
						{
							Building building = (Building) apdat_.map_.modelTypeTable_[ChipModel.TYPE_LANDMARK].ElementAt(0);
							building.SetFukidashi(8, 40);
							apdat_.ExecEvent(152);// 東から始めましょう!!
						}
						else
						{
							apdat_.eventNum_[152] = 0;
						}
					}
				}

                if (this.apdat_.lordEvents_.elementCount > 0)
                {
					// The head of the lord event queue runs when lordEventWait_ counts down to
					// zero. With no wait running, the wait is armed for 2000 frames once fewer
					// than two lords are in state 1 with flag 1. With two or more, the queue keeps
					// waiting.
					if (this.apdat_.lordEventWait_ > 0)
					{
						if (--this.apdat_.lordEventWait_ <= 0)
						{
							int seqId = ((JInteger)this.apdat_.lordEvents_.elementData[0]).IntValue();
							this.apdat_.lordEvents_.RemoveElementAt(0);
							apdat_.ExecEvent(seqId);
						}
					}
					else
					{
						int lordCount = 0;
						for (int i = 0; i < this.apdat_.lordData_.Length; i++)
						{
							LordData lord = this.apdat_.lordData_[i];

							if (lord.state_ == 1 && lord.Check(1))
							{
								lordCount++;
							}
						}
						if (lordCount < 2)
						{
							this.apdat_.lordEventWait_ = 2000;
						}
					}
				}

				// 国統一報酬
				if (!this.apdat_.CheckAlreadyEvent(176))
				{
                    // Only type-1 lords other than lordGeneral_ are considered, and all of them
                    // must be in state 2. With no such lords, allConquered stays true.
                    bool allConquered = true;
                    for (int i = 0; i < this.apdat_.lordData_.Length; i++)
                    {
                        if (this.apdat_.lordData_[i].type_ != 1 || this.apdat_.lordData_[i] == this.apdat_.lordGeneral_)
                        {
                            continue;
                        }

                        if (this.apdat_.lordData_[i].state_ != 2)
                        {
                            allConquered = false;
                            break;
                        }
                    }

                    if (allConquered)
                    {
                        // The date is folded into one number as year*48 + month*4 + ints[7]. For
                        // example, year 3, month 5 and 2 gives 144 + 20 + 2 = 166.
                        this.apdat_.save_.ints[56] = this.apdat_.save_.ints[5] * 12 * 4
                                                   + this.apdat_.save_.ints[6] * 4 + this.apdat_.save_.ints[7];
                        this.apdat_.ExecEvent(176, YEN(50000), new int[] { 50000 });
                    }
                }

                // 時間経過処理
                int sec = 120 * 2;
				// Each simulation step advances game time by 240 seconds.
				this.ProgressTime(sec, frameCount);
				errLine_ = 14;
                
#region trial version time limitation
				if (Config.TRIAL_VERSION)
				{
					int year = apdat_.save_.ints[5];
					int month = apdat_.save_.ints[6];
					int day = apdat_.save_.ints[7];
					int seconds = apdat_.save_.ints[8];
					// The limit is hit after year 1, after month 2 of year 1, or when the 240
					// seconds of this step would end day 3 of month 2 in year 1. Three talk forms
					// are pushed, then a final dialog tagged DLGID_TESTLIMIT.
					if (year > 1 || year == 1 && month > 2 || year == 1 && month == 2 && day == 3 && seconds + sec >= 86400)
					{
						// 庶民の最初のセリフ
						Push(SubForm.MakeTalkForm(0, "おつかれさまでした。\nここでLite版は終了となります", null));
						Push(SubForm.MakeTalkForm(0, "なお製品版では年数制限なく心ゆくまでゲームが遊べ、天下統一を目指せます。", null));
						Push(SubForm.MakeTalkForm(0, "このあと正式版のサイトにアクセスすることが出来ます。", null));
						dialog_ = SubForm.MakeTalkForm(0, "それではまた会いましょう。", null);
                        dialog_.dialogId_ = DLGID_TESTLIMIT;
						return Push(dialog_);
					}
				}
#endregion

                // This fires once, when this step ends day 3 of month 2 in year 15. ints[14] is
                // set first so it cannot repeat. The system save is written before event 101 runs
                // and SubForm 13 is pushed.
                if (0 == apdat_.save_.ints[14] 
					&& 15 == apdat_.save_.ints[5] 
					&& 2 == apdat_.save_.ints[6] 
					&& 3 == apdat_.save_.ints[7] 
					&& (apdat_.save_.ints[8] + sec) >= 86400)
                {
                    apdat_.save_.ints[14] = 1;
                    // 占領設定画面
                    apdat_.sysSave_.ints[11] = 1;
                    apdat_.SaveSystem();
					// 領地赤くなる：占領可能な領地の紹介です
					apdat_.ExecEvent(101, apdat_.save_.strs[0] + "\t" + 16, null);
					return this.Push(new SubForm(13));
                }

                errLine_ = 15;
                if (apdat_.save_.ints[53] > 0)
                {
                    // ints[53] counts down in game seconds and is clamped at 0. For example, 500
                    // becomes 260, then 20, then 0, and the popup appears on the step that reaches
                    // 0.
                    apdat_.save_.ints[53] = AppData.ClampMin(apdat_.save_.ints[53] - sec, 0);
                    if (apdat_.save_.ints[53] <= 0)
                    {
                        apdat_.AddPopupMessage(0, "合戦演習場の準備が出来ました");
                    }
                }

                // An inactive form stops here, so travelers, humans and buildings are not updated.
                if (!this.Active())
                {
                    return (true);
                }

                // 状態更新
                AppearTraveler();

                Human human = null;
                Vector removals = null;
				
                int i2 = -1;

                // Humans are controlled from the last index down. An exception stops the pass, so
                // humans at lower indexes are not controlled this frame. The failing human is
                // removed if Check(2) holds. Otherwise it is detached from its house and workshop,
                // and its queue and script are cleared.
                try
                {
					i2 = apdat_.allHumans_.elementCount - 1;
					for (; i2 >= 0; i2--)
                    {
                        Human human1 = human = (Human)apdat_.allHumans_.elementData[i2];
                        human1.Control(i2);
                    }
                } catch (System.Exception e)
                {
                    if (Config.PRINT)
                    {
                        Log.Info(e);
                        apdat_.AddErrorLog("human.control[" + i2 + "]でｴﾗｰが発生");
                        apdat_.AddErrorLog("" + human.characterIndex_ + ":" + human.GetCharacter().name_ + ":state=" + human.state_ + (human.GetFirstScript() == null?"":":scr=" + human.GetFirstScript()[0]));
                    }
                    if (human.Check(2))
                    {
                        apdat_.RemoveHuman(human);
                    }
                    else
                    {
                        if (human.house_ != null && human.house_.human_ == human)
                        {
                            human.house_ = null;
                        }
                        human.SetWorkshop(null);
                        human.ClearQueue();
                        human.ClearScript();
                        human.Check(0);
                    }
                }

                errLine_ = 134;
                // In the second pass, humans whose Update returns false are collected instead of
                // removed. Active humans record their position.
                try
                {
					i2 = apdat_.allHumans_.elementCount - 1;
					for (; i2 >= 0; i2--)
                    {
                        Human human1 = human = (Human)apdat_.allHumans_.elementData[i2];
                        var isHumanActive = human1.Update(-1);
                        if (!isHumanActive)
                        {
                            if (removals == null)
                            {
                                removals = new Vector();
                            }
                            removals.AddElement(human1);
                        }
                        else
                        {
                            human1.RecordPosition();
                        }
                    }
                }
                catch (System.Exception e)
                {
                    if (Config.PRINT)
                    {
                        Log.Info(e);
                        apdat_.AddErrorLog("human.update[" + i2 + "]でｴﾗｰが発生");
                        apdat_.AddErrorLog("" + human.characterIndex_ + ":" + human.GetCharacter().name_ + ":state=" + human.state_ + (human.GetFirstScript() == null?"":":scr=" + human.GetFirstScript()[0]));
                    }
                    if (human.Check(2))
                    {
                        apdat_.RemoveHuman(human);
                    }
                    else
                    {
                        if (human.house_ != null && human.house_.human_ == human)
                        {
                            human.house_ = null;
                        }
                        human.SetWorkshop(null);
                        human.ClearQueue();
                        human.ClearScript();
                        human.Check(0);
                    }
                }
                errLine_ = 135;
                // Each removal gets its own try, so one failing removal does not stop the others.
                if (removals != null)
                {
                    for (int j = 0; j < removals.Size(); j++)
                    {
                        try
                        {
                            apdat_.RemoveHuman((Human) removals.ElementAt(j));
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }

                errLine_ = 22;
                bool changed = false;
                // map_.update_ is false while buildings update and true again afterwards. A
                // building that throws is dropped from updateBuildings_, and k steps back so the
                // next building is not skipped.
                apdat_.map_.update_ = false;
                for (int k = 0; k < apdat_.map_.updateBuildings_.Size(); k++)
                {
                    try
                    {
                        Building building = (Building) apdat_.map_.updateBuildings_.ElementAt(k);
                        if (building.Update())
                        {
                            changed = true;
                        }
                    }
                    catch (System.Exception)
                    {
                        apdat_.map_.updateBuildings_.RemoveElementAt(k);
                        k--;
                    }
                }
                apdat_.map_.update_ = true;
                // If any building reported a change, the cache clear and redraw happen once for
                // the whole frame.
                if (changed)
                {
                    apdat_.map_.ClearAroundBuildingsCache();
                    ResetOffscreen();
                }

				// ポップアップメッセージ更新
				apdat_.UpdatePopupMessage();
			}
			else if (1 == this.state_)
			{
				// State 1 only counts down the build effect wait.
				if (this.buildEffectWait_ > 0)
				{
					this.buildEffectWait_--;
				}
			}

#region event service

            else if (8 == this.state_)
            {
                // In state 8 the world map opens a lord's area. Casket entries hold a phase in
                // slot 1 and a timer in slot 2. The timer advances on every frame for entries
                // whose phase is neither 0 nor -1.
                int sx = this.worldEndCursor_[0];
                int sy = this.worldEndCursor_[1];
                for (int i = 0; i < this.worldOpenCasket_.Length; i++)
                {
                    if (worldOpenCasket_[i][1] == 0 || worldOpenCasket_[i][1] == -1)
                    {
                        continue;
                    }
                    this.worldOpenCasket_[i][2]++;
                }
                if (this.worldOpenMode_ == 0)
                {
                    // In mode 0 the cursor eases over frames 5 to 15, so easing steps 0 to 10.
                    // Smoke appears on frames 1, 5 and so on up to 25. The explosion comes at 40,
                    // the caskets start at 41, and the mode changes at 50 with no caskets or at 60
                    // with caskets.
                    if (frame_ >= 5 && frame_ <= 15)
                    {
                        this.SetCursor(Graph.Easing(this.worldBeginCursor_[0], this.worldEndCursor_[0], 10, frame_ - 5, 0), Graph.Easing(this.worldBeginCursor_[1], this.worldEndCursor_[1], 10, frame_ - 5, 0));

                        if (frame_ == 15)
                        {
                            this.worldFocusId_ = this.openLord_.id_;
                        }
                    }
                    if (this.frame_ <= 25 && this.frame_ % 4 == 1)
                    {
                        this.apdat_.AddEffectWorldSmoke(sx - 5 + AppData.Random(10), sy, 5 + AppData.Random(6));
                    }
                    if (this.frame_ == 40)
                    {
                        this.apdat_.AddEffectWorldExplosion(sx, sy, 0);
                    }
                    if (this.frame_ == 41)
                    {
                        for (int i = 0; i < this.worldOpenCasket_.Length; i++)
                        {
                            this.worldOpenCasket_[i][1] = 1;
                            this.worldOpenCasket_[i][2] = 0;
                        }
                    }
                    if (this.frame_ == 50 && this.worldOpenCasket_.Length == 0)
                    {
                        this.worldOpenMode_ = 1;
                        this.frame_ = 0;
                    }
                    if (this.frame_ == 60 && this.worldOpenCasket_.Length > 0)
                    {
                        this.worldOpenMode_ = 2;
                        this.frame_ = 0;
                    }
                }
                else if (this.worldOpenMode_ == 1)
                {
                    // For a type-1 lord, roads update at frame 10. At frame 25 the reward events
                    // run, the state returns to the world, and prizes are queued into the popup
                    // script buffer.
                    if (this.openLord_.type_ == 1)
                    {
                        if (this.frame_ == 10)
                        {
                            this.apdat_.WorldMapRoadUpdate();
                            this.ResetOffscreenWorld();
                        }
                        if (this.frame_ == 25)
                        {
                            int rewardMoney = (this.openLord_.GetRewardMoney());

                            this.apdat_.ExecEvent(126, this.openLord_.fname_);

                            this.apdat_.ExecEvent(153, YEN(rewardMoney), new int[] { rewardMoney });

                            this.ChangeState(STATE_WORLD);

                            // 未入手アイテムを得る
                            for (int i = 0; i < openLord_.winItems_.Length; i++)
                            {
                                // A win item with id -1 queues its money amount. The same entry is
                                // still passed to CheckGetWinItem, and its item is queued when
                                // that returns false.
                                if (openLord_.winItems_[i][0] == -1) this.apdat_.AddPopupScriptBuffer(new int[] { AppData.SCRIPT_MONEY, openLord_.winItems_[i][1] }, -1, null);	// 財宝
                                // 入手状態取得
                                bool got = openLord_.CheckGetWinItem(i);
                                if (!got)
                                {
                                    this.apdat_.AddPopupScriptBuffer(new int[] { AppData.SCRIPT_ITEM, openLord_.winItems_[i][0] }, -1, null);
                                }
                            }

                            // 未加入武将を得る
                            for (int i = 0; i < openLord_.lordlessChara_.Length; i++)
                            {
                                Character chara = apdat_.characters_[this.openLord_.lordlessChara_[i]];
                                // Only characters in state 0 are queued to join.
                                if (chara.state_ == 0)
                                {
                                    this.apdat_.AddPopupScriptBuffer(new int[] { AppData.SCRIPT_CHARA, chara.id_ }, -1, null);
                                }
                            }

                            // 版権武将登场
                            if (this.openLord_.customer_ != -1)
                            {
                                Character chara = apdat_.characters_[this.openLord_.customer_];
                                chara.ChangeState(1);
                                chara.appearTime_ = 200;
                            }

                            // Every lord's power is recomputed after the change, then the soldier
                            // ratio is updated.
                            for (int i = 0; i < apdat_.lordData_.Length; i++)
                            {
                                LordData lord = this.apdat_.lordData_[i];
                                lord.UpdatePower();
                            }

                            apdat_.UpdateLordSoldierRatio();
                        }
                    }
                    // A type-4 lord grants its items, characters and customer right away, without
                    // waiting for a frame.
                    if (this.openLord_.type_ == 4)
					{
						ChangeState(STATE_WORLD);
						// 未入手アイテムを得る
						for (int i = 0; i < this.openLord_.winItems_.Length; i++)
						{
							// 入手状態取得
							bool got = this.openLord_.CheckGetWinItem(i);
							if (!got)
							{
								this.apdat_.AddPopupScriptBuffer(new int[]{AppData.SCRIPT_ITEM, openLord_.winItems_[i][0]}, - 1, null);
							}
						}
						
						// 未加入武将を得る
						for (int i = 0; i < this.openLord_.lordlessChara_.Length; i++)
						{
							Character chara = this.apdat_.characters_[openLord_.lordlessChara_[i]];
							if (chara.state_ == 0)
							{
								this.apdat_.AddPopupScriptBuffer(new int[]{AppData.SCRIPT_CHARA, chara.id_}, - 1, null);
							}
						}
						
						// 版権武将登场
						if (this.openLord_.customer_ != - 1)
						{
							Character chara = this.apdat_.characters_[openLord_.customer_];
							chara.ChangeState(1);
							chara.appearTime_ = 200;
						}
					}
					// 防衛戦突破
					if (this.openLord_.type_ == 5)
					{
		                // Only the first item with flag 256 is examined, since the loop breaks
		                // after it. The defense is won only if that item has no stock and no
		                // village character has it in equip slot 2.
		                bool win = true;
        		        for (int i = 0; i < this.apdat_.itemData_.Length; i++)
        		        {
        		            ItemData item = this.apdat_.itemData_[i];
        		            if (!item.Check(256))
        		                continue;
        		            if (item.stock_ > 0)
        		                win = false;
        		            for (int j = 0; j < this.apdat_.characters_.Length; j++)
        		            {
						        if (apdat_.characters_[j].CheckVillage() && apdat_.characters_[j].equip_[2] == item.id_)
						        {
        		                    win = false;
        		                    break;
                            	}
                        	}
                            break;
                        }

						if (win)
						{
                            this.apdat_.ExecEvent(177);
                        }
                        else
                        {
							int lostMoney = 50000;
		                    // 防衛失敗
		                    this.apdat_.ExecEvent(178, YEN(lostMoney), new int[] { lostMoney });
                        }
						this.ChangeState(STATE_WORLD);
                    }

                }
                else if (this.worldOpenMode_ == 2)
                {
                    // Mode 2 opens the current casket: phase 2 at frame 5, then mode 3 at frame
                    // 15.
                    if (this.frame_ == 5)
                    {
                        this.worldOpenCasket_[this.worldOpenCasketIndex_][1] = 2;
                        this.worldOpenCasket_[this.worldOpenCasketIndex_][2] = 0;
                    }
                    if (this.frame_ == 15)
                    {
                        this.worldOpenMode_ = 3;
                        this.frame_ = 0;
                    }
                }
                else if (this.worldOpenMode_ == 3)
                {
                    // As in the casket state, frame_ is pinned at 17 here. Frames 21 and 25 are
                    // reached only if frame_ is moved past 18 elsewhere.
                    if (this.frame_ == 18)
                    {
                        this.frame_ = 17;
                    }
                    if (this.frame_ == 21)
                    {
                        this.worldOpenCasket_[this.worldOpenCasketIndex_][1] = 3;
                        this.worldOpenCasket_[this.worldOpenCasketIndex_][2] = 0;
                    }
                    if (this.frame_ == 25)
                    {
                        // After each casket the next one is opened. After the last, every casket
                        // enters phase 4 and mode 4 runs.
                        this.worldOpenCasketIndex_++;
                        this.frame_ = 0;
						
                        if (this.worldOpenCasketIndex_ < this.worldOpenCasket_.Length)
                        {
                            this.worldOpenMode_ = 2;
                        }
                        else
                        {
                            this.worldOpenMode_ = 4;

                            for (int i = 0; i < worldOpenCasket_.Length; i++)
                            {
                                this.worldOpenCasket_[i][1] = 4;
                                this.worldOpenCasket_[i][2] = 0;
                            }
                        }
                    }
                }
                else if (this.worldOpenMode_ == 4)
                {
                    // Mode 4 returns to mode 1 after 20 frames, which then grants the rewards.
                    // Sound 17 plays once, on the frame when a phase-4 casket's timer reaches 10.
                    if (this.frame_ >= 20)
                    {
                        this.worldOpenMode_ = 1;
                        this.frame_ = 0;
                    }
                    for (int i = 0; i < this.worldOpenCasket_.Length; i++)
                    {
                        if (this.worldOpenCasket_[i][1] == 4 && this.worldOpenCasket_[i][2] == 10)
                        {
                            this.apdat_.PlaySe(17);
                            break;
                        }
                    }
                }
            }
            else if (9 == this.state_)
            {
                // State 9 eases the cursor and shows an explosion at frame 20. No state change
                // happens in this method.
                int sx = this.worldEndCursor_[0];
                int sy = this.worldEndCursor_[1];
                if (frame_ >= 5 && frame_ <= 15)
                {
                    this.SetCursor(Graph.Easing(this.worldBeginCursor_[0], this.worldEndCursor_[0], 10, frame_ - 5, 0), Graph.Easing(this.worldBeginCursor_[1], this.worldEndCursor_[1], 10, frame_ - 5, 0));
                }
                if (this.frame_ == 20)
                {
                    this.apdat_.AddEffectWorldExplosion(sx, sy, 0);
                }
            }
            else if (GameForm.STATE_WORLD_ANIMAL == this.state_)
            {
                int sx = this.worldEndCursor_[0];
                int sy = this.worldEndCursor_[1];
                if (frame_ >= 5 && frame_ <= 15)
                {
                    this.SetCursor(
						Graph.Easing(this.worldBeginCursor_[0], this.worldEndCursor_[0], 10, frame_ - 5, 0), 
						Graph.Easing(this.worldBeginCursor_[1], this.worldEndCursor_[1], 10, frame_ - 5, 0));
                }
                if (this.frame_ == 20)
                {
                    this.apdat_.AddEffectWorldExplosion(sx, sy, 0);
                }
                if (frame_ == 40)
                {
                    // At frame 40 the lord's win script runs with its talker in ints[13]. The
                    // script is then scanned for a goal character: opcode 9 gives the character in
                    // equipSpecial_[1] of the named item, and opcode 15 gives the named character
                    // directly. The last match wins.
                    int[][] script = openLord_.GetWinScript();
                    this.apdat_.save_.ints[13] = openLord_.talker_;
                    this.apdat_.ExecuteScript(script, true, null, null, 0);
					
                    Character goal = null;
                    for (int i = 0; i < script.Length; i++)
                    {
						if (script[i][0] == 9)
						{
							goal = apdat_.characters_[apdat_.itemData_[script[i][1]].equipSpecial_[1]];
						}
						else if (script[i][0] == 15)
						{
							goal = apdat_.characters_[script[i][1]];
						}
                    }
                    // A type-3 goal shows its one-time event 186 and pushes SubForm 47 listing the
                    // goal's id.
                    if (goal != null && goal.type_ == 3)
                    {
                        if (!apdat_.CheckAlreadyEvent(186))
                        {
                            apdat_.ExecEvent(186, goal.name_);
                        }
                        SubForm form = new SubForm(47);
                        form.list1_ = new int[] { goal.id_ };
                        this.Push(form);
                    }
                    this.ChangeState(STATE_WORLD);
                }
            }
#endregion

			/** メインコマンド選択待ち */
			bool ret = true;
			// Keys are read only on frame zero and never in STATE_JOIN. Otherwise ret stays true.
			if (frameCount == 0)
			{
                if (state_ != STATE_JOIN)
				ret = Key();
			}

			try
			{
				// Buildings flagged invalid are refreshed from the end. An exception is logged and
				// skips the rest.
				for (int i = apdat_.map_.invalidBuildings_.Size() - 1; i >= 0; i--)
				{
					Building building = (Building) apdat_.map_.invalidBuildings_.ElementAt(i);
					if (building.invalidAroundInfluence_)
					{
						building.UpdateAroundInfluence(true);
					}
				}
			}
			catch (System.Exception e)
			{
				if (Config.PRINT)
				{
					Log.Info(e);
				}
			}

			// The invalid list is cleared even after an exception, so flagged buildings are not
			// retried on the next frame.
			if (apdat_.map_.invalidBuildings_.Size() > 0)
			{
				apdat_.map_.invalidBuildings_.RemoveAllElements();
			}

            return ret;
		}
    }
}
