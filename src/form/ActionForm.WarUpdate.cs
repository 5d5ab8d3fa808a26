/*
 * Advances one frame of the army battle. It sizes the view, picks music, rebuilds the spatial grid
 * of fighters and applies speed tactics. It then runs a state machine: a camera intro, a turn
 * pause, the war itself and the result. In the war state, warMode_ cycles per soldier group in
 * WARACTION_ORDER: pick the group and aim two split cameras, show tactic power-ups, run the
 * group's attack phase, pause, and finally pick a winner. Afterwards, in this order, fighters
 * update, cavalry charges resolve, projectiles are hit-tested against the grid and moved, finished
 * fighters are removed, thrown-off fighters fall and tactic icons rotate. Every later grid lookup
 * depends on the grid rebuilt at the start.
 */
using System;

using java.lang;
using java.util;

using main;
using battle;
using data;
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.unity.graph;
using bririlin.unity.math;
using bririlin.unity.m3d4.util3d;
using Config = cfg.MyConfig;

namespace form
{
	public partial class ActionForm : MyFormBase
	{
		/// <summary>
		/// Returns the result of Push when a sub form is opened during the ready or war state;
		/// every other path returns true.
		/// </summary>
		private bool WarUpdate()
		{
			// The view size is recomputed each frame from the game size minus the fixed offsets
			// and the bottom bar. For example, a game height of 320 with VIEW_Y 0 and a bar of 40
			// gives VIEW_H 280.
			VIEW_W = view_.GetGameWidth() - VIEW_X;
			VIEW_H = (view_.GetGameHeight() - VIEW_Y) - BOTTOM_INFO_BAR;
			// Track 9 is requested for corps battles and track 8 otherwise, and the request is
			// repeated every frame.
			if (lord_.CheckCorpsBattle())
			{
				apdat_.PlayBgm(9);
			}
			else
			{
				apdat_.PlayBgm(8);
			}
			// Debug shortcut, active only when DEBUG is on and PTW is off, during STATE_WAR and on
			// a key pulse. It deals 1000 damage to each living enemy (type_ 1) and zeroes the
			// enemy side's hp and power tallies. With enemy power at 0, the next sum check in war
			// mode 0 or 2 ends the battle.
			if ((Config.DEBUG && !Config.PTW && state_ == STATE_WAR) && canvas_.CheckKeyPulse(1))
			{
				for (int i = allFighters_.elementCount - 1; i >= 0; i--)
				{
					Fighter fighter = (Fighter)allFighters_.elementData[i];
					if (fighter.type_ == 1 && fighter.hp_ > 0)
					{
						fighter.Damage(1000, false, false, null, null);
					}
				}
				for (int index = 0; index < soldierHp_[1].Length; index++)
				{
					soldierHp_[1][index] = 0;
				}
				for (int index = 0; index < soldierPower_[1].Length; index++)
				{
					soldierPower_[1][index] = 0;
				}
			}
			// Cells are emptied but their vectors are kept, so occupied buckets are reused from
			// frame to frame instead of being reallocated.
			for (int gridZ = 0; gridZ < warGrid_.Length; gridZ++)
			{
				for (int gridX = 0; gridX < warGrid_[gridZ].Length; gridX++)
				{
					if (warGrid_[gridZ][gridX] != null)
					{
						warGrid_[gridZ][gridX].RemoveAllElementsKeep();
					}
				}
			}
			// Only living fighters of type_ 0 (players) or 1 (enemies) enter the grid. Dead
			// fighters and any other type are invisible to every grid scan later in this frame.
			for (int i = 0; i < allFighters_.elementCount; i++)
			{
				Fighter fighter = (Fighter)allFighters_.elementData[i];
				if (fighter.hp_ <= 0 || (fighter.type_ != 0 && fighter.type_ != 1))
				{
					continue;
				}
				// The cell is the integer x and z clamped to the grid bounds. For example, x_
				// 123.7 gives column 123, and x_ -5 gives column 0, so fighters off the edge share
				// the border cells.
				fighter.gridXi_ = AppData.Clamp((int)fighter.x_, 0, warGrid_[0].Length - 1);
				fighter.gridYi_ = AppData.Clamp((int)fighter.z_, 0, warGrid_.Length - 1);
				// Cells are created lazily, so a null cell means nothing has stood there yet;
				// every grid scan below skips null cells.
				if (warGrid_[fighter.gridYi_][fighter.gridXi_] == null)
				{
					warGrid_[fighter.gridYi_][fighter.gridXi_] = new FastVector();
				}
				warGrid_[fighter.gridYi_][fighter.gridXi_].AddElement(fighter);
			}
			// Speed is reset to the base of 7 every frame before the tactic bonuses below, so the
			// bonuses are re-added each frame and do not pile up.
			for (int i = 0; i < allFighters_.elementCount; i++)
			{
				Fighter fighter = (Fighter)allFighters_.elementData[i];
				fighter.maxSpeed_ = 7f;
				fighter.speed_ = fighter.maxSpeed_;
			}
			// tacticsList_[side][soldierType] holds skill ids. Skills of type 14 add their
			// data_[0] to the speed of that side's fighters of that soldier type. For example, two
			// such skills with data 2 and 3 give maxSpeed_ 7 + 5 = 12.
			for (int side = 0; side < tacticsList_.Length; side++)
			{
				for (int soldierType = 0; soldierType < tacticsList_[side].Length; soldierType++)
				{
					int speedUp = 0;
					for (int t = 0; t < tacticsList_[side][soldierType].Length; t++)
					{
						SkillData skill = apdat_.skillData_[tacticsList_[side][soldierType][t]];
						if (skill.type_ == 14)
						{
							speedUp += skill.data_[0];
						}
					}
					// No speed tactic for this side and type means there is nothing to apply, so
					// the fighter scan is skipped.
					if (speedUp == 0)
					{
						continue;
					}
					for (int i = 0; i < allFighters_.elementCount; i++)
					{
						Fighter fighter = (Fighter)allFighters_.elementData[i];
						if (fighter.soldierType_ != soldierType)
						{
							continue;
						}
						// Side 0 bonuses skip enemies and side 1 bonuses skip players. A fighter
						// of any other type_ with a matching soldier type receives both sides'
						// bonuses.
						if (side == 0 && fighter.type_ == 1)
						{
							continue;
						}
						if (side == 1 && fighter.type_ == 0)
						{
							continue;
						}
						fighter.maxSpeed_ += speedUp;
						fighter.speed_ = fighter.maxSpeed_;
					}
				}
			}
			// Ready state: the camera pans across the field before fighting starts. warMode_ 0
			// pans right to the enemy, and 1 pans back to the centre.
			if (state_ == STATE_WAR_READY)
			{
				int scrollSpeed = 1;
				// Frames per second are averaged over the intro. When the intro is skipped, an
				// average below WARCAVALRY_SPEED turns on frameSkip_. For example, a total of 300
				// over 20 frames gives an average of 15.
				fpsTotal_ += formMan_.GetFps();
				fpsCount_++;
				// Set by the skip key below; on the following frame this branch moves straight to
				// the turn pause.
				if (warReadySkip_)
				{
					if ((fpsCount_ > 0) && ((fpsTotal_ / fpsCount_) < WARCAVALRY_SPEED))
					{
						frameSkip_ = true;
					}
					ChangeState(STATE_WAR_TURN);
				}
				else
				{
					if (warMode_ == 0)
					{
						// The pan stops 200 to the left of the enemy rear. Its step is eased:
						// distance is the smaller of the camera's offset from the player head and
						// its remaining offset to span, so the pan is slow near both ends and fast
						// in the middle.
						int stopX = (int)GetEndEnemy().x_ - 200;
						int step = 5;
						int headX = (int)GetHead().x_;
						int enemyHeadX = (int)GetHeadEnemy().x_;
						// Example: headX 100, enemyHeadX 740 and camX_ 300 give fromHead 200 and
						// span 400, so distance is min(200, 200) = 200 and step is clamp(5 + 10,
						// 5, 20) = 15.
						int fromHead = camX_ - headX;
						int span = (enemyHeadX - headX) - 240;
						int distance = 0;
						if (fromHead < (span - fromHead))
						{
							distance = fromHead;
						}
						else
						{
							distance = span - fromHead;
						}
						step = AppData.Clamp(step + (distance / 20), 5, 20);
						camX_ = AppData.ClampMax(camX_ + step, stopX);
						// At the stop point, the code waits until no fighter has queued commands,
						// then counts 5 frames before moving on.
						if (camX_ >= stopX)
						{
							bool allIdle = true;
							for (int i = 0; i < allFighters_.elementCount; i++)
							{
								Fighter fighter = (Fighter)allFighters_.elementData[i];
								if (fighter.script_.elementCount > 0)
								{
									allIdle = false;
									break;
								}
							}
							if (allIdle)
							{
								frame_++;
								// The lord's statement script runs at most once, guarded by
								// warStatementFlag_. Resetting frame_ makes another 5 idle frames
								// pass after the script before the return pan.
								if (frame_ >= 5 && warStatementFlag_)
								{
									int[][] execScript = lord_.GetExecScript();
									if (execScript.Length > 0)
									{
										// Each ExecuteScript call in this method is preceded by
										// writing lord_.talker_ into save_.ints[13].
										apdat_.save_.ints[13] = lord_.talker_;
										apdat_.ExecuteScript(execScript, true, null, null, 0);
										frame_ = 0;
									}
									warStatementFlag_ = false;
								}
								if (frame_ >= 5)
								{
									warMode_ = 1;
									frame_ = 0;
								}
							}
						}
					}
					else if (warMode_ == 1)
					{
						// The return pan moves 40 per frame toward the camera position that
						// centres the stage. For example, distance_ 1200 and VIEW_W 480 give
						// centerX 360. Reaching it ends the intro.
						int centerX = (stage_.distance_ / 2) - (VIEW_W / 2);
						camX_ = AppData.ClampMin(camX_ - (40 * scrollSpeed), centerX);
						if (camX_ <= centerX)
						{
							ChangeState(STATE_WAR_TURN);
						}
					}
					// Fighters that scroll into view get their entrance once. Fighters with
					// Check(1) true or with queued commands are skipped, and setting flag_ bit 1
					// prevents a repeat.
					for (int i = 0; i < allFighters_.elementCount; i++)
					{
						Fighter fighter = (Fighter)allFighters_.elementData[i];
						if (fighter.Check(1) || fighter.script_.elementCount > 0)
						{
							continue;
						}
						if ((camX_ < fighter.x_) && (fighter.x_ < (camX_ + VIEW_W)))
						{
							Character character = fighter.GetCharacter();
							// Fighters whose slot 2 equipment carries flag 0x200 get command state
							// 0 and an appear command. All others wait 5 plus AppData.Random(3)
							// frames and then draw, which staggers the entrances.
							if ((character.GetEquip(2) != null) && character.GetEquip(2).Check(0x200))
							{
								fighter.flag_ |= 1;
								fighter.AddCommandState(0);
								fighter.AddCommandAppear();
							}
							else
							{
								fighter.AddCommandWait(5 + AppData.Random(3));
								fighter.AddCommandDraw();
							}
						}
					}
					// Soft label 12 with SELECT skips the intro. If the statement script has not
					// run yet, the camera jumps to the stop point and the script runs now, so
					// skipping never loses it.
					if (apdat_.IsPushSoftLabel(12, Key.SELECT))
					{
						warReadySkip_ = true;
						if (warStatementFlag_)
						{
							int[][] skipScript = lord_.GetExecScript();
							if (skipScript.Length > 0)
							{
								camX_ = (int)GetEndEnemy().x_ - 200;
								apdat_.save_.ints[13] = lord_.talker_;
								apdat_.ExecuteScript(skipScript, true, null, null, 0);
							}
							warStatementFlag_ = false;
						}
					}
					else if (apdat_.IsPushSoftLabel(4))
					{
						// Opening the sub form returns at once, so fighters, flights and tactics
						// are not updated on this frame.
						return Push(new SubForm(6, 5, 5));
					}
				}
			}
			else if (state_ == STATE_WAR_TURN)
			{
				// Turn pause: after 20 frames the war state starts or resumes.
				frame_++;
				if (frame_ >= 20)
				{
					ChangeState(STATE_WAR);
				}
			}
			else if (state_ == STATE_WAR)
			{
				// currentFighter_ is -1 until the first group is chosen; from then on,
				// currentFighterFrame_ counts frames.
				if (currentFighter_ != -1)
				{
					currentFighterFrame_++;
				}
				// Any change of warMode_ during this frame resets frame_ to 0 near the end of the
				// state, and each mode below counts from that reset.
				int prevWarMode = warMode_;
				// When the damage explanation countdown reaches zero with a positive
				// warDamage_[1], event 184 fires with that value as text.
				if (damageExplainFrame_ > 0)
				{
					damageExplainFrame_--;
					if ((damageExplainFrame_ <= 0) && (warDamage_[1] > 0))
					{
						apdat_.ExecEvent(184, JString.ValueOf(warDamage_[1]), null);
					}
				}
				// Mode 0 waits 10 frames, then picks the next group to act and sets up the split
				// cameras.
				if (warMode_ == 0)
				{
					frame_++;
					if (frame_ >= 10)
					{
						flights_.RemoveAllElements();
						// If either side has no soldier power left, the damage tallies are cleared
						// and mode 4 decides the winner.
						if ((AppData.Sum(soldierPower_[0]) == 0) || (AppData.Sum(soldierPower_[1]) == 0))
						{
							AppData.ArrayInit(warDamage_, 0);
							AppData.ArrayInit(warDamageFrame_, 0);
							AppData.ArrayInit(soldierDamage_, 0);
							AppData.ArrayInit(soldierDamageFrame_, 0);
							warMode_ = 4;
							return true;
						}
						// The loop moves through WARACTION_ORDER, calling SetWarActionGroup with
						// the next index and then reading WARACTION_ORDER[currentFighter_]. It
						// stops at the first group where either side still has power.
						while (true)
						{
							if ((currentFighter_ + 1) < WARACTION_ORDER.Length)
							{
								SetWarActionGroup(currentFighter_ + 1);
							}
							else
							{
								// After the last group, a new turn starts if fewer than 3 turns
								// have passed. For example, at warTurn_ 1 the next turn is 2; at
								// warTurn_ 2, (2 + 1) < 3 fails, so SetWarTime(3) runs and the
								// battle ends in mode 4.
								if ((warTurn_ + 1) < 3)
								{
									warTurn_++;
									SetWarTime(warTurn_);
									ChangeState(STATE_WAR_TURN);
									return true;
								}
								SetWarTime(3);
								AppData.ArrayInit(warDamage_, 0);
								AppData.ArrayInit(warDamageFrame_, 0);
								AppData.ArrayInit(soldierDamage_, 0);
								AppData.ArrayInit(soldierDamageFrame_, 0);
								warMode_ = 4;
								return true;
							}
							int action = WARACTION_ORDER[currentFighter_];
							if ((soldierPower_[0][action] > 0) || (soldierPower_[1][action] > 0))
							{
								break;
							}
						}
						// Both split cameras start from the single camera position. The start and
						// target arrays are copied from it so the easing in mode 1 begins without
						// a jump.
						ErasePet();
						ResetFormation();
						doubleCameraX_[0] = doubleCameraX_[1] = camX_;
						JSystem.Arraycopy(doubleCameraX_, 0, doubleCameraToX_, 0, doubleCameraX_.Length);
						JSystem.Arraycopy(doubleCameraX_, 0, doubleCameraStartX_, 0, doubleCameraX_.Length);
						int soldierType = WARACTION_ORDER[currentFighter_];
						Fighter playerFront = null;
						Fighter enemyFront = null;
						// fronts[side][soldierType] holds the foremost fighter of the acting type.
						// For players that is the largest x, because they advance right; for
						// enemies it is the smallest x.
						Fighter[][] fronts = JTool.MakeArray<Fighter[][]>(new int[] { 2, 4 });
						for (int i = 0; i < allFighters_.elementCount; i++)
						{
							Fighter fighter = (Fighter)allFighters_.elementData[i];
							if (fighter.soldierType_ != soldierType)
							{
								continue;
							}
							if (fighter.type_ == 0)
							{
								if ((playerFront == null) || (playerFront.x_ < fighter.x_))
								{
									playerFront = fighter;
								}
								if ((fronts[0][soldierType] == null) || (fronts[0][soldierType].x_ < fighter.x_))
								{
									fronts[0][soldierType] = fighter;
								}
							}
							if (fighter.type_ == 1)
							{
								if ((enemyFront == null) || (fighter.x_ < enemyFront.x_))
								{
									enemyFront = fighter;
								}
								if ((fronts[1][soldierType] == null) || (fighter.x_ < fronts[1][soldierType].x_))
								{
									fronts[1][soldierType] = fighter;
								}
							}
						}
						if (fronts[0][soldierType] != null)
						{
							playerFront = fronts[0][soldierType];
						}
						if (fronts[1][soldierType] != null)
						{
							enemyFront = fronts[1][soldierType];
						}
						// The camera targets sit relative to the fronts, with offset 40 for type 3
						// and 60 otherwise. For example, an enemy front at 800 with type 3 gives
						// doubleCameraToX_[1] = 760.
						int offset = 60;
						if (soldierType == 3)
						{
							offset = 40;
						}
						if (playerFront != null)
						{
							doubleCameraToX_[0] = ((int)playerFront.x_) - (WARATTACK_TIME_MAX - offset);
						}
						if (enemyFront != null)
						{
							doubleCameraToX_[1] = ((int)enemyFront.x_) - offset;
						}
						// From here on the two entries of doubleCameraX_ are eased, tracked and
						// clamped separately.
						doubleCameraMode_ = true;
						if (currentFighter_ >= WARACTION_ORDER.Length)
						{
							ChangeState(STATE_WAR);
						}
					}
				}
				else if (warMode_ == 1)
				{
					// Mode 1 computes its camera targets on its first frame only.
					if (frame_ == 0)
					{
						int soldierType = WARACTION_ORDER[currentFighter_];
						// Tactic power-ups are shown only on turn 0. Each side collects its
						// tactics for this type whose skill passes Check(4) into
						// tacticsPowerUpEffect_.
						if (warTurn_ == 0)
						{
							for (int side = 0; side < tacticsList_.Length; side++)
							{
								FastVector powerUps = new FastVector();
								for (int t = 0; t < tacticsList_[side][soldierType].Length; t++)
								{
									SkillData skill = apdat_.skillData_[tacticsList_[side][soldierType][t]];
									if (skill.Check(4))
									{
										powerUps.AddElement(new JInteger(tacticsList_[side][soldierType][t]));
									}
								}
								tacticsPowerUpEffect_[side] = apdat_.IntegerVectorToIntAry(powerUps);
								if (powerUps.elementCount == 0)
								{
									continue;
								}
								// If the side has power-ups, its camera aims at the midpoint of
								// its members of this type minus 60, nudged 10 right for players
								// and 10 left for enemies. For example, members spanning 300 to
								// 400 give 350 - 60 + 10 = 300.
								int count = 0;
								// The float limits start beyond any stage position, so the first
								// member sets both minX and maxX.
								float minX = 2.1474836E+09f;
								float maxX = -2.1474836E+09f;
								FastVector members = (side != 0) ? enemies_ : players_;
								for (int i = 0; i < members.elementCount; i++)
								{
									Fighter fighter = (Fighter)members.elementData[i];
									if (fighter.soldierType_ != soldierType)
									{
										continue;
									}
									if (fighter.x_ < minX)
									{
										minX = fighter.x_;
									}
									if (fighter.x_ > maxX)
									{
										maxX = fighter.x_;
									}
									count++;
								}
								// With no members of this type, the power-up list is emptied, so
								// mode 10 shows nothing for that side and the switch to mode 10
								// below ignores it.
								if (count == 0)
								{
									tacticsPowerUpEffect_[side] = new int[0];
								}
								else
								{
									doubleCameraToX_[side] = (int)((minX + ((maxX - minX) / 2f)) - 60f);
									if (side == 0)
									{
										doubleCameraToX_[side] += 10;
									}
									else
									{
										doubleCameraToX_[side] -= 10;
									}
								}
							}
						}
						// For soldier type 0, the fighters that fire their slot 3 equipment are
						// those with charges left and equipSpecial_[0] of 0; they are collected
						// per side into shotAsigarus_.
						if (soldierType == 0)
						{
							FastVector[] shooters = new FastVector[] { new FastVector(), new FastVector() };
							for (int i = 0; i < allFighters_.elementCount; i++)
							{
								Fighter fighter = (Fighter)allFighters_.elementData[i];
								if ((fighter.soldierType_ != soldierType) || (fighter.specialEquipNum_ == 0))
								{
									continue;
								}
								ItemData equip = fighter.GetEquip(3);
								if (equip.equipSpecial_[0] != 0)
								{
									continue;
								}
								if (fighter.type_ == 0)
								{
									shooters[0].AddElement(fighter);
								}
								else
								{
									shooters[1].AddElement(fighter);
								}
							}
							for (int side = 0; side < shooters.Length; side++)
							{
								shotAsigarus_[side] = new Fighter[shooters[side].elementCount];
								for (int i = 0; i < shooters[side].elementCount; i++)
								{
									shotAsigarus_[side][i] = (Fighter)shooters[side].elementData[i];
								}
								// int.MaxValue marks a side with no such fighters; the camera
								// focus code in mode 2 tests for this value.
								shotAsigaruCamera_[side] = int.MaxValue;
								if (shotAsigarus_[side].Length == 0)
								{
									continue;
								}
								// The player camera target is 20 left of the rearmost shooter. On
								// turn 0 without power-ups, the camera target moves left to it if
								// that is further left. For example, shooters at 210 and 250 give
								// 190.
								if (side == 0)
								{
									shotAsigaruCamera_[side] = int.MaxValue;
									for (int i = 0; i < shotAsigarus_[side].Length; i++)
									{
										if (shotAsigarus_[side][i].x_ < shotAsigaruCamera_[side])
										{
											shotAsigaruCamera_[side] = (int)shotAsigarus_[side][i].x_;
										}
									}
									shotAsigaruCamera_[side] -= 20;
									if ((warTurn_ == 0) && (tacticsPowerUpEffect_[side].Length == 0) && (shotAsigaruCamera_[side] < doubleCameraToX_[side]))
									{
										doubleCameraToX_[side] = shotAsigaruCamera_[side];
									}
								}
								else
								{
									// The enemy target is 80 left of the enemy shooter with the
									// largest x, and it only ever pushes the camera further right.
									shotAsigaruCamera_[side] = int.MinValue;
									for (int i = 0; i < shotAsigarus_[side].Length; i++)
									{
										if (shotAsigaruCamera_[side] < shotAsigarus_[side][i].x_)
										{
											shotAsigaruCamera_[side] = (int)shotAsigarus_[side][i].x_;
										}
									}
									shotAsigaruCamera_[side] -= 80;
									if ((warTurn_ == 0) && (tacticsPowerUpEffect_[side].Length == 0) && (doubleCameraToX_[side] < shotAsigaruCamera_[side]))
									{
										doubleCameraToX_[side] = shotAsigaruCamera_[side];
									}
								}
							}
						}
					}
					// Each camera is eased from its start to its target, driven by frame_. The
					// mode ends after frame 5, moving to mode 10 when any power-up is shown on
					// turn 0 and to mode 2 otherwise.
					for (int i = 0; i < doubleCameraX_.Length; i++)
					{
						doubleCameraX_[i] = Graph.Easing(doubleCameraStartX_[i], doubleCameraToX_[i], 5, frame_, 80);
					}
					frame_++;
					if (frame_ > 5)
					{
						warMode_ = 2;
						if ((warTurn_ == 0) && ((tacticsPowerUpEffect_[0].Length > 0) || (tacticsPowerUpEffect_[1].Length > 0)))
						{
							warMode_ = 10;
						}
					}
				}
				else if (warMode_ == 10)
				{
					// Mode 10 plays the power-up display. On frame 1, each member of a side with
					// power-ups gets a power-up effect. Members whose character is not of type 3
					// also chant for 20.
					frame_++;
					if (frame_ == 1)
					{
						int soldierType = WARACTION_ORDER[currentFighter_];
						for (int side = 0; side < tacticsList_.Length; side++)
						{
							if (tacticsPowerUpEffect_[side].Length == 0)
							{
								continue;
							}
							FastVector members = (side != 0) ? enemies_ : players_;
							for (int i = 0; i < members.elementCount; i++)
							{
								Fighter fighter = (Fighter)members.elementData[i];
								if (fighter.soldierType_ != soldierType)
								{
									continue;
								}
								Character character = fighter.GetCharacter();
								if (character.type_ != 3)
								{
									fighter.AddCommandChant(20);
								}
								AddEffectPowerUp(fighter.id_, 31, -2);
								// One skill icon per power-up is stacked at offsets -8, -11, -14
								// and so on; for example, the third icon (s = 2) sits at -14.
								for (int s = 0; s < tacticsPowerUpEffect_[side].Length; s++)
								{
									AddEffectSkillIcon(fighter.id_, -8 - (s * 3), apdat_.skillData_[tacticsPowerUpEffect_[side][s]].icon_);
								}
							}
						}
					}
					// The display lasts at least 10 frames and continues until every effect has
					// finished.
					if ((frame_ >= 10) && (effects_.elementCount == 0))
					{
						warMode_ = 2;
						// Event 173 fires only once. It shows the player's type 7 tactic with the
						// highest id for this soldier type, together with the name of a player
						// fighter of this type whose own skill has that id, joined by a tab.
						if (!apdat_.CheckAlreadyEvent(173))
						{
							int soldierType = WARACTION_ORDER[currentFighter_];
							SkillData bestSkill = null;
							for (int t = 0; t < tacticsList_[0][soldierType].Length; t++)
							{
								SkillData skill = apdat_.skillData_[tacticsList_[0][soldierType][t]];
								if (skill.type_ == 7)
								{
									if ((bestSkill == null) || (bestSkill.id_ < skill.id_))
									{
										bestSkill = skill;
									}
								}
							}
							if (bestSkill != null)
							{
								Fighter user = null;
								for (int i = 0; i < players_.elementCount; i++)
								{
									Fighter fighter = (Fighter)players_.elementData[i];
									if (fighter.soldierType_ != soldierType)
									{
										continue;
									}
									SkillData skill = fighter.GetSkill();
									if ((skill != null) && (skill.id_ == bestSkill.id_))
									{
										user = fighter;
										break;
									}
								}
								apdat_.ExecEvent(173, user.GetCharacter().name_ + "\t" + bestSkill.name_, null);
							}
						}
					}
				}
				else if (warMode_ == 2)
				{
					// Mode 2 is the attack phase of the acting soldier type. Its behaviour depends
					// on the type: 1 and 2 fire volleys, 0 fights melee with a time limit, and 3
					// charges.
					int soldierType = WARACTION_ORDER[currentFighter_];
					// After frame 20, fighters with charges left and slot 3 equipSpecial_[0] of 2
					// heal once their missing hp reaches equipSpecial_[1] percent of max hp.
					if (frame_ > 20)
					{
						for (int i = 0; i < allFighters_.elementCount; i++)
						{
							Fighter fighter = (Fighter)allFighters_.elementData[i];
							ItemData equip = fighter.GetEquip(3);
							if ((fighter.specialEquipNum_ <= 0) || (equip.equipSpecial_[0] != 2))
							{
								continue;
							}
							int[] firstScript = fighter.GetFirstScript();
							int command = (firstScript != null) ? firstScript[0] : -1;
							int maxHp = fighter.GetStatus(0);
							// Example: max hp 200 and 30 percent give a threshold of 60. At hp
							// 130, 70 is missing, so heal = min(60, 70) = 60.
							if ((maxHp - fighter.hp_) < ((maxHp * equip.equipSpecial_[1]) / 100))
							{
								continue;
							}
							int heal = AppData.ClampMax((maxHp * equip.equipSpecial_[1]) / 100, maxHp - fighter.hp_);
							// Idle fighters, and those whose first command is 0 or 4, drop their
							// commands and queue a heal that uses up one charge.
							if ((command == -1) || (command == 0) || (command == 4))
							{
								fighter.ClearScript();
								fighter.AddCommandHeal(heal);
								fighter.specialEquipNum_--;
							}
							else if (command == 20)
							{
								// A fighter whose first command is 20 is healed directly, without
								// interrupting it and without using up a charge.
								fighter.Heal(heal);
							}
						}
					}
					// Types 1 and 2 fire volleys. On frame 5, type 2 fighters in posture 0 take
					// posture 1; on frame 15, the whole group attacks; on frame 60, posture 1
					// returns to 0. Posture also changes hit height in the flight test below.
					if ((soldierType == 2) || (soldierType == 1))
					{
						if (frame_ == 5)
						{
							for (int i = 0; i < allFighters_.elementCount; i++)
							{
								Fighter fighter = (Fighter)allFighters_.elementData[i];
								if ((fighter.soldierType_ == soldierType) && (fighter.soldierType_ == 2) && (fighter.posture_ == 0))
								{
									fighter.posture_ = 1;
								}
							}
						}
						if (frame_ == 15)
						{
							for (int i = 0; i < allFighters_.elementCount; i++)
							{
								Fighter fighter = (Fighter)allFighters_.elementData[i];
								if (fighter.soldierType_ != soldierType)
								{
									continue;
								}
								AddCommandAttack(fighter, false);
							}
						}
						if (frame_ == 60)
						{
							for (int i = 0; i < allFighters_.elementCount; i++)
							{
								Fighter fighter = (Fighter)allFighters_.elementData[i];
								if ((fighter.soldierType_ == soldierType) && (fighter.posture_ == 1))
								{
									fighter.posture_ = 0;
								}
							}
						}
						// Each camera follows the foremost tracked flight heading toward the other
						// side, moving 2/3 of the gap to flight x - 60 and never backing off. For
						// example, camera 100 and a flight at 310 give 100 + 150 * 100 / 150 =
						// 200.
						Fighter playerEnd = GetEnd();
						Fighter enemyEnd = GetEndEnemy();
						Flight rightFlight = null;
						Flight leftFlight = null;
						for (int i = 0; i < flights_.elementCount; i++)
						{
							Flight flight = (Flight)flights_.elementData[i];
							if ((flight.mode_ != 0) || !flight.track_)
							{
								continue;
							}
							if (flight.toDir_ == 1)
							{
								if ((rightFlight == null) || (rightFlight.x_ < flight.x_))
								{
									rightFlight = flight;
								}
							}
							if (flight.toDir_ == 3)
							{
								if ((leftFlight == null) || (flight.x_ < leftFlight.x_))
								{
									leftFlight = flight;
								}
							}
						}
						if ((rightFlight != null) && (enemyEnd != null))
						{
							doubleCameraX_[0] = AppData.ClampMin(doubleCameraX_[0] + ((int)(rightFlight.x_ - 60f - doubleCameraX_[0]) * 100) / 150, doubleCameraX_[0]);
						}
						if ((leftFlight != null) && (playerEnd != null))
						{
							doubleCameraX_[1] = AppData.ClampMax(doubleCameraX_[1] + ((int)(leftFlight.x_ - 60f - doubleCameraX_[1]) * 100) / 150, doubleCameraX_[1]);
						}
						// Camera 0 stops 100 short of the enemy rear, and camera 1 stays at least
						// at the player rear minus 20, so neither camera pans past the armies.
						if (enemyEnd != null)
						{
							doubleCameraX_[0] = AppData.ClampMax(doubleCameraX_[0], ((int)enemyEnd.x_) - 100);
						}
						if (playerEnd != null)
						{
							doubleCameraX_[1] = AppData.ClampMin(doubleCameraX_[1], ((int)playerEnd.x_) - 20);
						}
						// After frame 60, the volley ends in mode 3 once no flight is still in
						// flight (mode_ 0).
						if (frame_ > 60)
						{
							bool landed = true;
							for (int i = 0; i < flights_.elementCount; i++)
							{
								Flight flight = (Flight)flights_.elementData[i];
								if (flight.mode_ == 0)
								{
									landed = false;
									break;
								}
							}
							if (landed)
							{
								warMode_ = 3;
							}
						}
					}
					else if (soldierType == 0)
					{
						// Type 0 runs on a timer: warAttackTime_ counts down to 0, and -1 means it
						// is not running. Once both sides have lost all power of this type, the
						// remaining time is cut to at most 20.
						if (warAttackTime_ != -1)
						{
							warAttackTime_ = AppData.ClampMin(warAttackTime_ - 1, 0);
							if ((warAttackTime_ > 20) && (soldierPower_[0][soldierType] == 0) && (soldierPower_[1][soldierType] == 0))
							{
								warAttackTime_ = 20;
							}
						}
						// The phase times out only when the timer reaches 0, and never when
						// lord_.type_ is 0.
						bool timeUp = warAttackTime_ == 0;
						if (lord_.type_ == 0)
						{
							timeUp = false;
						}
						// On frame 5, the type 0 fighters that fire their slot 3 equipment attack:
						// command 14 for flight types 4 and 5, and 13 otherwise. The timer starts
						// on frame 10.
						if (frame_ == 5)
						{
							for (int i = 0; i < allFighters_.elementCount; i++)
							{
								Fighter fighter = (Fighter)allFighters_.elementData[i];
								if ((fighter.soldierType_ != soldierType) || (fighter.specialEquipNum_ == 0))
								{
									continue;
								}
								ItemData equip = fighter.GetEquip(3);
								if (equip.equipSpecial_[0] != 0)
								{
									continue;
								}
								FlightData flightData = apdat_.flightData_[equip.shot_];
								if ((flightData.type_ == 4) || (flightData.type_ == 5))
								{
									fighter.AddCommandAttack(14);
								}
								else
								{
									fighter.AddCommandAttack(13);
								}
							}
						}
						if (frame_ == 10)
						{
							warAttackTime_ = WARATTACK_TIME_MAX;
						}
						Fighter playerHead = GetHead();
						Fighter enemyHead = GetHeadEnemy();
						// On time-up, fighters of other types drop a leading command 0 or 4.
						if (timeUp)
						{
							for (int i = 0; i < allFighters_.elementCount; i++)
							{
								Fighter fighter = (Fighter)allFighters_.elementData[i];
								if ((fighter.soldierType_ == soldierType) || (fighter.script_.elementCount == 0))
								{
									continue;
								}
								int command = fighter.GetFirstScript()[0];
								if ((command == 4) || (command == 0))
								{
									fighter.ClearScript();
								}
							}
						}
						// After frame 10, the melee logic runs for fighters that are idle or on
						// command 0. First it notes whether each side has any off-group fighter
						// counterattacking.
						if ((frame_ > 10) && !timeUp)
						{
							bool playerCounter = false;
							bool enemyCounter = false;
							for (int i = 0; i < allFighters_.elementCount; i++)
							{
								Fighter fighter = (Fighter)allFighters_.elementData[i];
								if ((fighter.soldierType_ != soldierType) && fighter.counterAttack_)
								{
									if (fighter.type_ == 0)
									{
										playerCounter = true;
									}
									else
									{
										enemyCounter = true;
									}
								}
							}
							for (int i = 0; i < allFighters_.elementCount; i++)
							{
								Fighter fighter = (Fighter)allFighters_.elementData[i];
								int[] firstScript = fighter.GetFirstScript();
								int command = (firstScript != null) ? firstScript[0] : -1;
								if ((command != -1) && (command != 0))
								{
									continue;
								}
								// Off-group ranged fighters fire at an opposing head within 200 if
								// the front fighter in their grid row within 200 is hostile. After
								// firing, type 2 fighters reload and wait 60, and others wait 20.
								Fighter opponentHead = (fighter.type_ != 0) ? playerHead : enemyHead;
								if ((fighter.soldierType_ != soldierType) && !fighter.CheckShortRange() && (opponentHead != null) && (JMath.Abs(opponentHead.x_ - fighter.x_) <= 200f))
								{
									Fighter front = GetFrontFighter(fighter, 200, fighter.gridYi_, fighter.gridYi_);
									if ((front != null) && (front.type_ != fighter.type_))
									{
										fighter.ClearScript();
										fighter.actType_ = 0;
										AddCommandAttack(fighter, true);
										if (fighter.soldierType_ == 2)
										{
											fighter.AddCommandReload();
											fighter.AddCommandWait(60);
										}
										else
										{
											fighter.AddCommandWait(20);
										}
										continue;
									}
								}
								// Off-group fighters switch counterattack on and off with
								// hysteresis. With the 40 margin when their side already
								// counterattacks, they join when the head is closer than 100 and
								// leave beyond 110. A friendly fighter within WARATTACK_TIME_MAX
								// ahead also ends it.
								if (fighter.soldierType_ != soldierType)
								{
									int margin = 0;
									if (((fighter.type_ == 0) && playerCounter) || ((fighter.type_ == 1) && enemyCounter))
									{
										margin = 40;
									}
									Fighter ahead = GetFrontFighter(fighter, WARATTACK_TIME_MAX, fighter.gridYi_, fighter.gridYi_);
									if ((ahead != null) && (ahead.type_ == fighter.type_))
									{
										fighter.counterAttack_ = false;
									}
									else if (fighter.counterAttack_)
									{
										if ((opponentHead == null) || (JMath.Abs(opponentHead.x_ - fighter.x_) > (70 + margin)))
										{
											fighter.counterAttack_ = false;
										}
									}
									else if ((opponentHead != null) && (JMath.Abs(opponentHead.x_ - fighter.x_) < (60 + margin)))
									{
										fighter.counterAttack_ = true;
									}
								}
								// Off-group fighters that are not counterattacking drop their
								// commands. Group members and counterattackers look for a target.
								if ((fighter.soldierType_ != soldierType) && !fighter.counterAttack_)
								{
									fighter.ClearScript();
								}
								else
								{
									bool blocked = false;
									Fighter nearest = null;
									int nearestDistance = int.MaxValue;
									Fighter target = null;
									int targetDistance = int.MaxValue;
									int reach = fighter.GetReach();
									Fighter other = null;
									// The grid scan runs only when the opposing head, moved by its
									// velocity, is already within reach.
									if (fighter.type_ == 0)
									{
										if ((enemyHead != null) && ((enemyHead.x_ + enemyHead.vx_) < (fighter.x_ + reach)))
										{
											other = enemyHead;
										}
									}
									else if ((playerHead != null) && ((fighter.x_ - reach) < (playerHead.x_ + playerHead.vx_)))
									{
										other = playerHead;
									}
									if (other != null)
									{
										// The scan covers the columns from the fighter to its
										// reach on its facing side, across all rows. check_ stops
										// a fighter from being counted twice, and checkFighters_
										// records every fighter flagged.
										int checkCount = 0;
										int fromGridX = fighter.gridXi_;
										int toGridX = fighter.gridXi_;
										if (fighter.dir_ == 1)
										{
											toGridX = GetGridX((int)fighter.x_ + reach);
										}
										else
										{
											fromGridX = GetGridX((int)fighter.x_ - reach);
										}
										for (int gridX = fromGridX; gridX <= toGridX; gridX++)
										{
											for (int gridZ = 0; gridZ < warGrid_.Length; gridZ++)
											{
												FastVector cell = warGrid_[gridZ][gridX];
												if (cell == null)
												{
													continue;
												}
												for (int c = 0; c < cell.elementCount; c++)
												{
													other = (Fighter)cell.elementData[c];
													if (other.check_)
													{
														continue;
													}
													other.check_ = true;
													// The record array grows by 5 when full, so it only
													// ever grows to fit the largest scan.
													if (checkCount >= checkFighters_.Length)
													{
														Fighter[] grown = new Fighter[checkFighters_.Length + 5];
														JSystem.Arraycopy(checkFighters_, 0, grown, 0, checkFighters_.Length);
														checkFighters_ = grown;
													}
													checkFighters_[checkCount] = other;
													checkCount++;
													if (other == fighter)
													{
														continue;
													}
													// Candidates must be on the other side and face the
													// other way.
													if ((fighter.type_ == other.type_) || (other.dir_ == fighter.dir_))
													{
														continue;
													}
													// Two picks are made. nearest is the lowest |dx| +
													// |dz| within reach. target is the lowest |dx| +
													// 2|dz| at any range and replaces nearest when
													// chosen. For example, dx 30 with dz 10 scores 40
													// and 50, and dx 20 with dz 20 scores 40 and 60;
													// ties keep the first fighter found.
													int dx = (int)((other.x_ + other.vx_) - fighter.x_);
													int absDx = JMath.Abs(dx);
													int score = absDx + (int)FastMath.Abs(other.z_ - fighter.z_);
													if ((score < nearestDistance) && (absDx <= reach))
													{
														nearestDistance = score;
														nearest = other;
													}
													score = absDx + ((int)FastMath.Abs(other.z_ - fighter.z_) * 2);
													if (score < targetDistance)
													{
														targetDistance = score;
														target = other;
													}
												}
											}
										}
										// The flags are cleared before the next fighter's scan;
										// otherwise its scan would skip every fighter flagged
										// here.
										for (int c = 0; c < checkCount; c++)
										{
											checkFighters_[c].check_ = false;
										}
									}
									// With nothing in reach, a friendly fighter within 45 ahead
									// blocks the way, and the fighter stops instead of pushing
									// into it.
									if (nearest == null)
									{
										other = GetFrontFighter(fighter, 45, fighter.gridYi_, fighter.gridYi_, fighter.type_);
										if (other != null)
										{
											blocked = true;
										}
									}
									if (nearest != null)
									{
										if (target != null)
										{
											nearest = target;
										}
										fighter.ClearScript();
										// On time-up a target only clears commands, so no new
										// attack is queued.
										if (!timeUp)
										{
											fighter.GetArmsType();
											int skillType = fighter.GetSkillType();
											// Type 2 skill holders that fight at short range try
											// their active skill first. While the skill is in use,
											// the attack uses actType_ 1 and the skill id;
											// otherwise it is a plain attack with random short
											// waits before and after.
											if ((skillType == 2) && fighter.CheckShortRange())
											{
												fighter.UseActiveSkill();
											}
											if ((skillType == 2) && fighter.skillUsing_)
											{
												fighter.actType_ = 1;
												fighter.actSkill_ = fighter.GetSkill().id_;
												fighter.actTarget_ = nearest.id_;
												AddCommandAttack(fighter, false);
												fighter.AddCommandWait(2 + AppData.Random(3));
											}
											else
											{
												fighter.actType_ = 0;
												fighter.actTarget_ = nearest.id_;
												fighter.AddCommandWait(AppData.Random(3));
												AddCommandAttack(fighter, true, true);
												fighter.AddCommandWait(2 + AppData.Random(3));
											}
										}
									}
									else if (blocked)
									{
										fighter.ClearScript();
									}
									else if (fighter.script_.elementCount == 0)
									{
										// With no target and no commands, group members and
										// counterattackers march to the far edge (players to
										// distance_, enemies to 0), keeping their row.
										if ((fighter.soldierType_ == soldierType) || fighter.counterAttack_)
										{
											if (!timeUp)
											{
												if (fighter.type_ == 0)
												{
													fighter.AddCommandMove(stage_.distance_, (int)fighter.z_, 0);
												}
												else if (fighter.type_ == 1)
												{
													fighter.AddCommandMove(0, (int)fighter.z_, 0);
												}
											}
										}
									}
								}
							}
						}
						// When the two half-width views overlap, every flight stops being tracked,
						// so the cameras no longer follow shots across a shared view.
						int leftCamera = doubleCameraX_[0];
						int rightCamera = doubleCameraX_[1];
						if (doubleCameraX_[0] > doubleCameraX_[1])
						{
							leftCamera = doubleCameraX_[1];
							rightCamera = doubleCameraX_[0];
						}
						if (BririlinMath.CheckHitRect(leftCamera, 0, VIEW_W / 2, 240, rightCamera, 0, VIEW_W / 2, 240))
						{
							for (int i = 0; i < flights_.elementCount; i++)
							{
								Flight flight = (Flight)flights_.elementData[i];
								flight.track_ = false;
							}
						}
						// The camera focus comes from the fronts of the acting group and from its
						// foremost tracked flights.
						Fighter playerFront = null;
						Fighter enemyFront = null;
						Flight rightFlight = null;
						Flight leftFlight = null;
						for (int i = 0; i < allFighters_.elementCount; i++)
						{
							Fighter fighter = (Fighter)allFighters_.elementData[i];
							if (fighter.soldierType_ != soldierType)
							{
								continue;
							}
							if (fighter.type_ == 0)
							{
								if ((playerFront == null) || (playerFront.x_ < fighter.x_))
								{
									playerFront = fighter;
								}
							}
							if (fighter.type_ == 1)
							{
								if ((enemyFront == null) || (fighter.x_ < enemyFront.x_))
								{
									enemyFront = fighter;
								}
							}
						}
						for (int i = 0; i < flights_.elementCount; i++)
						{
							Flight flight = (Flight)flights_.elementData[i];
							if ((flight.shooter_.soldierType_ != soldierType) || (flight.mode_ != 0) || !flight.track_)
							{
								continue;
							}
							if (flight.toDir_ == 1)
							{
								if ((rightFlight == null) || (rightFlight.x_ < flight.x_))
								{
									rightFlight = flight;
								}
							}
							if (flight.toDir_ == 3)
							{
								if ((leftFlight == null) || (flight.x_ < leftFlight.x_))
								{
									leftFlight = flight;
								}
							}
						}
						// leftX is the focus for camera 0 and rightX the focus for camera 1. They
						// start at the stage ends, which mean "no focus", so a camera moves only
						// when a focus was found.
						float leftX = 0f;
						float rightX = stage_.distance_;
						if ((playerFront != null) && (leftX < playerFront.x_))
						{
							leftX = playerFront.x_;
						}
						if ((enemyFront != null) && (enemyFront.x_ < rightX))
						{
							rightX = enemyFront.x_;
						}
						// The shooter positions hold focus during the first 10 frames, or up to 30
						// while a shot from that side is in the air.
						if ((shotAsigaruCamera_[0] != int.MaxValue) && (shotAsigaruCamera_[0] < leftX))
						{
							if ((frame_ <= 10) || ((frame_ <= 30) && (rightFlight != null)))
							{
								leftX = shotAsigaruCamera_[0];
							}
						}
						if ((shotAsigaruCamera_[1] != int.MaxValue) && (rightX < shotAsigaruCamera_[1]))
						{
							if ((frame_ <= 10) || ((frame_ <= 30) && (leftFlight != null)))
							{
								rightX = shotAsigaruCamera_[1];
							}
						}
						if ((rightFlight != null) && (leftX < rightFlight.x_))
						{
							leftX = rightFlight.x_;
						}
						if ((leftFlight != null) && (leftFlight.x_ < rightX))
						{
							rightX = leftFlight.x_;
						}
						// Each camera moves 1/3 of the gap to focus - 60. For example, camera 100
						// with leftX 400 moves by 240 * 100 / 300 = 80, to 180.
						if (leftX > 0f)
						{
							doubleCameraX_[0] = doubleCameraX_[0] + ((int)(leftX - 60f - doubleCameraX_[0]) * 100) / 300;
						}
						if (rightX < stage_.distance_)
						{
							doubleCameraX_[1] = doubleCameraX_[1] + ((int)(rightX - 60f - doubleCameraX_[1]) * 100) / 300;
						}
						// On time-up, the phase waits while any fighter's first command is a
						// chant, then clears every script and ends in mode 3.
						if (timeUp)
						{
							bool poweringUp = false;
							for (int i = 0; i < allFighters_.elementCount; i++)
							{
								Fighter fighter = (Fighter)allFighters_.elementData[i];
								int[] firstScript = fighter.GetFirstScript();
								if ((firstScript != null) && (firstScript[0] == Fighter.CMD_CHANT))
								{
									poweringUp = true;
									break;
								}
							}
							if (!poweringUp)
							{
								for (int i = 0; i < allFighters_.elementCount; i++)
								{
									Fighter fighter = (Fighter)allFighters_.elementData[i];
									fighter.ClearScript();
								}
								warMode_ = 3;
							}
						}
					}
					else if (soldierType == 3)
					{
						// Type 3 charges. On frame 5, each charger gets offense equal to status 4,
						// draws, waits 10 and charges toward the far edge at WARCAVALRY_SPEED.
						if (frame_ == 5)
						{
							for (int i = 0; i < allFighters_.elementCount; i++)
							{
								Fighter fighter = (Fighter)allFighters_.elementData[i];
								if (fighter.soldierType_ != soldierType)
								{
									continue;
								}
								fighter.warOffenseMax_ = fighter.warOffense_ = fighter.GetStatus(4);
								fighter.AddCommandDraw();
								fighter.AddCommandWait(10);
								if (fighter.type_ == 0)
								{
									fighter.AddCommandCharge(stage_.distance_, (int)fighter.z_, 1, 2, WARCAVALRY_SPEED, true);
								}
								else if (fighter.type_ == 1)
								{
									fighter.AddCommandCharge(0, (int)fighter.z_, 1, 2, WARCAVALRY_SPEED, true);
								}
							}
						}
						// A spent charger (offense 0) whose first command is code 20, with element
						// 9 equal to 1 and element 3 at most 100, is sent back to battleX_ at
						// speed 8, shifted 2 in z, and then turned to face direction 1 (players)
						// or 3 (enemies).
						if (frame_ >= 5)
						{
							for (int i = 0; i < allFighters_.elementCount; i++)
							{
								Fighter fighter = (Fighter)allFighters_.elementData[i];
								if ((fighter.soldierType_ != soldierType) || (fighter.warOffense_ > 0))
								{
									continue;
								}
								int[] firstScript = fighter.GetFirstScript();
								if ((firstScript != null) && (firstScript[0] == 20) && (firstScript[9] == 1) && (firstScript[3] <= 100))
								{
									fighter.ClearScript();
									fighter.z_ += 2f;
									fighter.AddCommandCharge((int)fighter.battleX_, (int)fighter.z_, 1, 2, 8, false);
									if (fighter.type_ == 0)
									{
										fighter.AddCommandRotate(1);
									}
									else
									{
										fighter.AddCommandRotate(3);
									}
								}
							}
							// Ranged fighters of other types fire at a charger of this type within
							// 240 ahead in their row. They hold fire when a friendly ranged
							// fighter is in front of them.
							for (int i = 0; i < allFighters_.elementCount; i++)
							{
								Fighter fighter = (Fighter)allFighters_.elementData[i];
								if ((fighter.soldierType_ == soldierType) || fighter.CheckShortRange())
								{
									continue;
								}
								int[] firstScript = fighter.GetFirstScript();
								int command = (firstScript != null) ? firstScript[0] : -1;
								if ((command != -1) && (command != 0))
								{
									continue;
								}
								Fighter ally = GetFrontFighter(fighter, 240, fighter.gridYi_, fighter.gridYi_, fighter.type_);
								if ((ally != null) && !ally.CheckShortRange())
								{
									continue;
								}
								Fighter rival = GetFrontFighter(fighter, 240, fighter.gridYi_, fighter.gridYi_, (fighter.type_ != 0) ? 0 : 1);
								if ((rival == null) || (rival.soldierType_ != soldierType))
								{
									continue;
								}
								fighter.ClearScript();
								fighter.actType_ = 0;
								AddCommandAttack(fighter, true, false);
								if (fighter.soldierType_ == 2)
								{
									fighter.AddCommandReload();
									fighter.AddCommandWait(30);
								}
								else
								{
									fighter.AddCommandWait(10);
								}
							}
							// The charge phase ends in mode 3 once every charger has zero offense
							// and none still runs a code 20 command with element 9 set.
							bool finished = true;
							for (int i = 0; i < allFighters_.elementCount; i++)
							{
								Fighter fighter = (Fighter)allFighters_.elementData[i];
								if (fighter.soldierType_ != soldierType)
								{
									continue;
								}
								int[] firstScript = fighter.GetFirstScript();
								if ((fighter.warOffense_ > 0) || ((firstScript != null) && (firstScript[0] == 20) && (firstScript[9] == 1)))
								{
									finished = false;
									break;
								}
							}
							if (finished)
							{
								warMode_ = 3;
							}
						}
						// Camera 0 follows the player front at -80 and camera 1 the enemy front at
						// -40, each moving 2/3 of the gap. Camera 0 only moves forward and camera
						// 1 only moves backward.
						Fighter playerFront = null;
						Fighter enemyFront = null;
						for (int i = 0; i < allFighters_.elementCount; i++)
						{
							Fighter fighter = (Fighter)allFighters_.elementData[i];
							if (fighter.soldierType_ != soldierType)
							{
								continue;
							}
							if (fighter.type_ == 0)
							{
								if ((playerFront == null) || (playerFront.x_ < fighter.x_))
								{
									playerFront = fighter;
								}
							}
							if (fighter.type_ == 1)
							{
								if ((enemyFront == null) || (fighter.x_ < enemyFront.x_))
								{
									enemyFront = fighter;
								}
							}
						}
						if (playerFront != null)
						{
							doubleCameraX_[0] = AppData.ClampMin(doubleCameraX_[0] + ((int)(playerFront.x_ - 80f - doubleCameraX_[0]) * 100) / 150, doubleCameraX_[0]);
						}
						if (enemyFront != null)
						{
							doubleCameraX_[1] = AppData.ClampMax(doubleCameraX_[1] + ((int)(enemyFront.x_ - 40f - doubleCameraX_[1]) * 100) / 150, doubleCameraX_[1]);
						}
					}
					// frame_ increases after the type branches, so their frame checks see the
					// value from before this increase.
					frame_++;
					// Once either side's total power is 0, the phase ends at once in mode 3.
					if ((AppData.Sum(soldierPower_[0]) == 0) || (AppData.Sum(soldierPower_[1]) == 0))
					{
						warMode_ = 3;
						frame_ = 10;
					}
				}
				else if (warMode_ == 3)
				{
					// Mode 3 pauses 20 frames before mode 0 picks the next group.
					frame_++;
					if (frame_ >= 20)
					{
						warMode_ = 0;
					}
				}
				else if (warMode_ == 4)
				{
					// Mode 4 picks the winner after 10 frames: 0 when enemy power is 0, 1 when
					// player power is 0, and -1 otherwise. The enemy check comes first, so if both
					// are 0 the player wins.
					frame_++;
					if (frame_ >= 10)
					{
						int playerPower = AppData.Sum(soldierPower_[0]);
						int enemyPower = AppData.Sum(soldierPower_[1]);
						if (enemyPower == 0)
						{
							warWinner_ = 0;
						}
						else if (playerPower == 0)
						{
							warWinner_ = 1;
						}
						else
						{
							warWinner_ = -1;
						}
						if (warWinner_ == 0)
						{
							apdat_.PlayJingle(15);
						}
						else if (warWinner_ == 1)
						{
							apdat_.PlayJingle(WARCAVALRY_SPEED);
						}
						// After a loss or draw against lord types 1 or 3, a reinforcement may be
						// granted, scaled by how long it has been since the last one.
						if ((lord_.type_ == 1) || (lord_.type_ == 3))
						{
							if ((warWinner_ == 1) || (warWinner_ == -1))
							{
								// The elapsed count combines save slots 5, 6 and 7. For example,
								// 1, 2 and 3 give 48 + 8 + 3 = 59. sinceLast is measured from the
								// count stored in slot 47.
								int elapsed = (apdat_.save_.ints[5] * 12 * 4) + (apdat_.save_.ints[6] * 4) + apdat_.save_.ints[7];
								int sinceLast = elapsed - apdat_.save_.ints[47];
								// rate is eased from 100 to 500. gain is its hundreds, plus one
								// with a chance equal to the remainder in percent; for example,
								// rate 250 gives 2, or 3 half the time.
								int rate = Graph.Easing(100, 500, 8, sinceLast, 0);
								int gain = rate / 100;
								if (AppData.Random(100) < (rate % 100))
								{
									gain++;
								}
								// Only soldier types whose power maximum is above 0 and below the
								// limit can be picked, each with equal weight. A chosen value of
								// -1 means no type can be picked.
								int[] weights = new int[4];
								for (int index = 0; index < 4; index++)
								{
									int soldierPowerMax = apdat_.lordGeneral_.GetSoldierPowerMax(index);
									if ((soldierPowerMax >= apdat_.lordGeneral_.GetSoldierPowerMaxLimit()) || (soldierPowerMax <= 0))
									{
										continue;
									}
									weights[index] = 100;
								}
								int chosen = AppData.RandomChoice(weights);
								if (chosen != -1)
								{
									int first = 0;
									if (apdat_.save_.ints[54] == 0)
									{
										first = 1;
									}
									// gain is capped at the room left under the limit. Slot 54
									// counts grants even when gain is 0, and the popup's last
									// value is 1 only on the first grant.
									gain = AppData.ClampMax(gain, apdat_.lordGeneral_.GetSoldierPowerMaxLimit() - apdat_.lordGeneral_.GetSoldierPowerMax(chosen));
									if (gain > 0)
									{
										apdat_.AddPopupScriptBuffer(new int[] { AppData.SCRIPT_REINFORCE, chosen, gain, first }, -1, null);
									}
									apdat_.save_.ints[54]++;
								}
								// The count is stored after every loss or draw with these lord
								// types, even when no type could be picked.
								apdat_.save_.ints[47] = elapsed;
							}
						}
						if (lord_.type_ == 3)
						{
							apdat_.save_.ints[53] = 172800;
						}
						ErasePet();
						ChangeState(STATE_WAR_RESULT);
						return true;
					}
				}
				// Except in mode 4, both cameras are clamped between 40 behind the player rear and
				// a bound derived from the enemy rear. When a side has no fighters, its limit
				// keeps its last value.
				if (warMode_ != 4)
				{
					Fighter playerEnd = GetEnd();
					Fighter enemyEnd = GetEndEnemy();
					if (playerEnd != null)
					{
						cameraBeginLimit_ = ((int)playerEnd.x_) - 40;
					}
					if (enemyEnd != null)
					{
						cameraLastLimit_ = (((int)enemyEnd.x_) - WARATTACK_TIME_MAX) + 40;
					}
					for (int i = 0; i < doubleCameraX_.Length; i++)
					{
						doubleCameraX_[i] = AppData.Clamp(doubleCameraX_[i], cameraBeginLimit_, cameraLastLimit_);
					}
				}
				// This is where mode changes reset frame_ to 0, whatever frame_ a branch set
				// before changing mode.
				if (warMode_ != prevWarMode)
				{
					frame_ = 0;
				}
				// Soft label 4 opens a sub form and skips the rest of this frame.
				if (apdat_.IsPushSoftLabel(4))
				{
					return Push(new SubForm(6));
				}
			}
			else if (state_ == STATE_WAR_RESULT)
			{
				// Result state: an open dialog is dropped and a fade starts, and that frame does
				// nothing else.
				if (dialog_ != null)
				{
					fadeType_ = 1;
					dialog_ = null;
					return true;
				}
				frame_++;
				// On frame 1 of the result, the camera centres on the winning side's head. The
				// winners march off toward the far edge at speed 6, and split view ends.
				if (frame_ == 1)
				{
					if (warWinner_ == 0)
					{
						Fighter head = GetHead(true);
						if (head != null)
						{
							camX_ = (int)head.x_ - (VIEW_W / 2);
						}
						for (int i = 0; i < allFighters_.elementCount; i++)
						{
							Fighter fighter = (Fighter)allFighters_.elementData[i];
							if (fighter.type_ == 0)
							{
								fighter.ClearScript();
								fighter.AddCommandMove(stage_.distance_, (int)fighter.z_, 6);
							}
						}
						doubleCameraMode_ = false;
					}
					else if (warWinner_ == 1)
					{
						Fighter enemyHead = GetHeadEnemy(true);
						if (enemyHead != null)
						{
							camX_ = (int)enemyHead.x_ - (VIEW_W / 2);
						}
						for (int i = 0; i < allFighters_.elementCount; i++)
						{
							Fighter fighter = (Fighter)allFighters_.elementData[i];
							if (fighter.type_ == 1)
							{
								fighter.ClearScript();
								fighter.AddCommandMove(0, (int)fighter.z_, 6);
							}
						}
						doubleCameraMode_ = false;
					}
					else if (warWinner_ == -1)
					{
						// On a draw, both sides retreat to their own edges: players to 0, enemies
						// to distance_. Idle fighters put away, wait 5 and walk with 2; busy ones
						// drop their commands and move with 5.
						for (int i = 0; i < allFighters_.elementCount; i++)
						{
							Fighter fighter = (Fighter)allFighters_.elementData[i];
							if ((fighter.type_ != 0) && (fighter.type_ != 1))
							{
								continue;
							}
							int toX = 0;
							if (fighter.type_ != 0)
							{
								toX = stage_.distance_;
							}
							if (fighter.script_.elementCount == 0)
							{
								fighter.AddCommandPut();
								fighter.AddCommandWait(5);
								fighter.AddCommandMove(toX, (int)fighter.z_, 2);
							}
							else
							{
								fighter.ClearScript();
								fighter.AddCommandMove(toX, (int)fighter.z_, 5);
							}
						}
					}
				}
				// The result is committed after 60 frames, or after 30 when warWinner_ is -99.
				// Every outcome hands control back by setting initState_ on the game form.
				if ((warWinner_ == -99) ? (frame_ >= 30) : (frame_ >= 60))
				{
					apdat_.warResultLord_ = apdat_.warLord_;
					apdat_.warResult_ = warWinner_;
					if (warWinner_ == -1)
					{
						fadeType_ = 1;
						apdat_.warLord_ = -1;
						apdat_.frmGame_.initState_ = 7;
					}
					else if (warWinner_ == 0)
					{
						// A win runs the lord's win script for lord types 1, 4 and 5. The next
						// game state depends on the lord type, and types outside 1 to 5 leave
						// initState_ unchanged.
						if ((lord_.type_ == 1) || (lord_.type_ == 4) || (lord_.type_ == 5))
						{
							apdat_.save_.ints[13] = lord_.talker_;
							apdat_.ExecuteScript(lord_.GetWinScript(), true, null, null, 0);
						}
						fadeType_ = 1;
						apdat_.warLord_ = -1;
						if (lord_.type_ == 1)
						{
							apdat_.frmGame_.initState_ = 8;
						}
						else if (lord_.type_ == 2)
						{
							apdat_.frmGame_.initState_ = 10;
						}
						else if (lord_.type_ == 3)
						{
							apdat_.frmGame_.initState_ = 7;
						}
						else if (lord_.type_ == 4)
						{
							apdat_.frmGame_.initState_ = 8;
						}
						else if (lord_.type_ == 5)
						{
							apdat_.frmGame_.initState_ = 8;
						}
					}
					else if (warWinner_ == 1)
					{
						if (lord_.CheckCorpsBattle())
						{
							apdat_.ExecEvent(127);
						}
						apdat_.save_.ints[13] = lord_.talker_;
						apdat_.ExecuteScript(lord_.loseScript_, true, null, null, 0);
						fadeType_ = 1;
						apdat_.frmGame_.initState_ = 7;
						apdat_.warLord_ = -1;
					}
					// After a lost or drawn corps battle, event 171 fires the first time and event
					// 172 the second; later results fire neither.
					if ((warWinner_ == -1) || (warWinner_ == 1))
					{
						if (lord_.CheckCorpsBattle())
						{
							if (!apdat_.CheckAlreadyEvent(171))
							{
								apdat_.ExecEvent(171);
							}
							else if (!apdat_.CheckAlreadyEvent(172))
							{
								apdat_.ExecEvent(172);
							}
						}
					}
				}
			}
			// Fighters whose Update returns false are collected, and their removal waits until
			// after the flight and Move passes, so allFighters_ keeps its size while those passes
			// run.
			FastVector removed = null;
			for (int i = allFighters_.elementCount - 1; i >= 0; i--)
			{
				Fighter fighter = (Fighter)allFighters_.elementData[i];
				if (!fighter.Update())
				{
					if (removed == null)
					{
						removed = new FastVector();
					}
					removed.AddElement(fighter);
				}
			}
			// Charge collisions are resolved during mode 2 of a type 3 group from frame 5 on,
			// after the fighters have updated.
			if ((state_ == STATE_WAR) && (warMode_ == 2) && (WARACTION_ORDER[currentFighter_] == 3) && (frame_ >= 5))
			{
				// Only type 3 fighters that run a code 20 command with element 9 set and still
				// have offense take part.
				FastVector[] chargers = new FastVector[] { new FastVector(), new FastVector() };
				for (int i = 0; i < allFighters_.elementCount; i++)
				{
					Fighter fighter = (Fighter)allFighters_.elementData[i];
					if (fighter.soldierType_ != 3)
					{
						continue;
					}
					int[] firstScript = fighter.GetFirstScript();
					if ((firstScript == null) || (firstScript[0] != 20) || (firstScript[9] == 0) || (fighter.warOffense_ == 0))
					{
						continue;
					}
					if (fighter.type_ == 0)
					{
						chargers[0].AddElement(fighter);
					}
					else if (fighter.type_ == 1)
					{
						chargers[1].AddElement(fighter);
					}
				}
				// A bubble sort puts player chargers in descending x and enemy chargers in
				// ascending x, so the leading rider on each side spends its offense first.
				for (int side = 0; side < chargers.Length; side++)
				{
					for (int a = 0; a < (chargers[side].elementCount - 1); a++)
					{
						for (int b = chargers[side].elementCount - 1; b > a; b--)
						{
							Fighter prev = (Fighter)chargers[side].elementData[b - 1];
							Fighter next = (Fighter)chargers[side].elementData[b];
							if (((side == 0) && (prev.x_ < next.x_)) || ((side == 1) && (next.x_ < prev.x_)))
							{
								AppData.ArrayChange(chargers[side], b - 1, b);
							}
						}
					}
				}
				// Pair keys of cavalry-against-cavalry clashes already resolved, so a clash found
				// from both sides deals damage only once.
				FastVector clashed = new FastVector();
				for (int side = 0; side < chargers.Length; side++)
				{
					for (int n = 0; n < chargers[side].elementCount; n++)
					{
						Fighter charger = (Fighter)chargers[side].elementData[n];
						if (charger.hp_ <= 0)
						{
							continue;
						}
						// A charger more than 60 past the opposing rear has broken through. Its
						// offense ends, and element 5 of its charge command is zeroed.
						bool passed = false;
						if (side == 0)
						{
							Fighter enemyEnd = GetEndEnemy();
							if ((enemyEnd == null) || ((enemyEnd.x_ + 60f) < charger.x_))
							{
								passed = true;
							}
						}
						else
						{
							Fighter playerEnd = GetEnd();
							if ((playerEnd == null) || (charger.x_ < (playerEnd.x_ - 60f)))
							{
								passed = true;
							}
						}
						if (passed)
						{
							int[] chargeScript = charger.GetFirstScript();
							if ((chargeScript != null) && (chargeScript[0] == 20) && (chargeScript[9] == 1))
							{
								chargeScript[5] = 0;
							}
							charger.warOffense_ = 0;
						}
						else
						{
							// The search covers rows within 10 in z and columns within
							// WARCAVALRY_SPEED in x. A hit is a living opponent within 10 in z
							// whose relative x changes sign over this step. For example, a charger
							// at 100 moving +8 against a fighter at 105 moving -2 goes from -5 to
							// +5.
							int fromGridZ = GetGridZ(((int)charger.z_) - 10);
							int toGridZ = GetGridZ(((int)charger.z_) + 10);
							int fromGridX = GetGridX(((int)charger.x_) - WARCAVALRY_SPEED);
							int toGridX = GetGridX(((int)charger.x_) + WARCAVALRY_SPEED);
							FastVector hits = null;
							FastVector hitDistances = null;
							for (int gridX = fromGridX; gridX <= toGridX; gridX++)
							{
								for (int gridZ = fromGridZ; gridZ <= toGridZ; gridZ++)
								{
									FastVector cell = warGrid_[gridZ][gridX];
									if (cell == null)
									{
										continue;
									}
									for (int c = 0; c < cell.elementCount; c++)
									{
										Fighter other = (Fighter)cell.elementData[c];
										if ((charger.type_ == other.type_) || (other.hp_ <= 0))
										{
											continue;
										}
										if (JMath.Abs(charger.z_ - other.z_) > 10f)
										{
											continue;
										}
										float before = charger.x_ - other.x_;
										float after = (charger.x_ + charger.vx_) - (other.x_ + other.vx_);
										if (((before >= 0f) && (after < 0f)) || ((after >= 0f) && (before < 0f)))
										{
											if (hits == null)
											{
												hits = new FastVector();
											}
											if (hitDistances == null)
											{
												hitDistances = new FastVector();
											}
											hits.AddElement(other);
											hitDistances.AddElement(new JInteger((int)JMath.Abs(after)));
										}
									}
								}
							}
							if (hits == null)
							{
								continue;
							}
							// Hits are bubble-sorted by |after| in descending order, so the hit
							// furthest apart after the step is handled first.
							for (int a = 0; a < (hits.elementCount - 1); a++)
							{
								for (int b = hits.elementCount - 1; b > a; b--)
								{
									if (((JInteger)hitDistances.elementData[b - 1]).IntValue() < ((JInteger)hitDistances.elementData[b]).IntValue())
									{
										AppData.ArrayChange(hits, b - 1, b);
										AppData.ArrayChange(hitDistances, b - 1, b);
									}
								}
							}
							for (int h = 0; h < hits.elementCount; h++)
							{
								Fighter other = (Fighter)hits.elementData[h];
								// Player ids are not shifted and enemy ids are shifted by their
								// type times WARCAVALRY_SPEED, so the same two riders give the
								// same key whichever side finds the clash.
								long pair = (charger.id_ << (charger.type_ * WARCAVALRY_SPEED)) | (other.id_ << (other.type_ * WARCAVALRY_SPEED));
								if (other.soldierType_ == 3)
								{
									bool already = false;
									for (int k = 0; k < clashed.elementCount; k++)
									{
										if (((JLong)clashed.elementData[k]).LongValue() == pair)
										{
											already = true;
											break;
										}
									}
									if (already)
									{
										continue;
									}
								}
								// dealt is warOffenseMax_ divided by 4 against cavalry (1
								// otherwise), at least 1, and capped by the remaining offense and
								// the victim's hp. For example, max 80 with 30 left gives 30
								// against infantry and 20 against cavalry. Only cavalry hit back,
								// by the same rule.
								int divisor = 1;
								if (other.soldierType_ == 3)
								{
									divisor = 4;
								}
								int dealt = AppData.ClampMax(AppData.ClampMin(charger.warOffenseMax_ / divisor, 1), charger.warOffense_);
								if (other.hp_ < dealt)
								{
									dealt = other.hp_;
								}
								int taken = 0;
								if (other.soldierType_ == 3)
								{
									taken = AppData.ClampMax(AppData.ClampMin(other.warOffenseMax_ / divisor, 1), other.warOffense_);
								}
								if (charger.hp_ < taken)
								{
									taken = charger.hp_;
								}
								// A hit that deals nothing either way is skipped and is not
								// recorded as clashed.
								if ((dealt == 0) && (taken == 0))
								{
									continue;
								}
								if (other.soldierType_ == 3)
								{
									clashed.AddElement(new JLong(pair));
								}
								// Damage uses up offense. A victim that is not a short-range
								// fighter and has a chant queued is interrupted with a 10 frame
								// damage command.
								if (dealt > 0)
								{
									charger.warOffense_ = AppData.ClampMin(charger.warOffense_ - dealt, 0);
									other.Damage(dealt, false, true, true, charger, null);
									if (!other.CheckShortRange() && (other.SearchScript(Fighter.CMD_CHANT) != -1))
									{
										other.ClearScript();
										other.AddCommandDamage(10);
									}
								}
								if (taken > 0)
								{
									other.warOffense_ = AppData.ClampMin(other.warOffense_ - taken, 0);
									charger.Damage(taken, false, true, true, other, null);
									if (!charger.CheckShortRange() && (charger.SearchScript(Fighter.CMD_CHANT) != -1))
									{
										charger.ClearScript();
										charger.AddCommandDamage(10);
									}
								}
								// Element 5 of each surviving rider's charge command is eased from
								// 800 to 1600 by its remaining share of offense, and set to 0 when
								// offense is spent.
								if ((other != null) && (other.soldierType_ == 3) && (other.hp_ > 0))
								{
									int[] otherScript = other.GetFirstScript();
									if (other.warOffense_ == 0)
									{
										otherScript[5] = 0;
									}
									else
									{
										otherScript[5] = Graph.Easing(800, 1600, other.warOffenseMax_, other.warOffense_, 0);
									}
								}
							}
							if ((charger != null) && (charger.hp_ > 0))
							{
								int[] chargerScript = charger.GetFirstScript();
								if (charger.warOffense_ == 0)
								{
									chargerScript[5] = 0;
								}
								else
								{
									chargerScript[5] = Graph.Easing(800, 1600, charger.warOffenseMax_, charger.warOffense_, 0);
								}
							}
						}
					}
				}
			}
			// Flights still in the air (mode_ 0) are hit-tested along a box swept from the current
			// to the next position, with z widened by 5, over the grid cells it covers.
			for (int i = flights_.elementCount - 1; i >= 0; i--)
			{
				Flight flight = (Flight)flights_.elementData[i];
				if (flight.mode_ != 0)
				{
					continue;
				}
				float nextX = flight.x_ + flight.vx_;
				float nextZ = flight.z_ + flight.vz_;
				float nextH = flight.h_ + flight.vh_;
				int minZ;
				int maxZ;
				int minX;
				int maxX;
				if (flight.z_ <= nextZ)
				{
					minZ = (int)flight.z_;
					maxZ = (int)nextZ;
				}
				else
				{
					minZ = (int)nextZ;
					maxZ = (int)flight.z_;
				}
				if (flight.x_ <= nextX)
				{
					minX = (int)flight.x_;
					maxX = (int)nextX;
				}
				else
				{
					minX = (int)nextX;
					maxX = (int)flight.x_;
				}
				int fromGridX = GetGridX(minX);
				int toGridX = GetGridX(maxX);
				int fromGridZ = GetGridZ(minZ - 5);
				int toGridZ = GetGridZ(maxZ + 5);
				// The height test applies only when CheckWarMode is true and the flight has
				// noticeable gravity, so only arcing shots can pass over a fighter.
				bool checkHeight = CheckWarMode() && (JMath.Abs(flight.gravity_) >= 0.001f);
				Fighter hit = null;
				float hitDistance = float.MaxValue;
				for (int gridZ = fromGridZ; gridZ <= toGridZ; gridZ++)
				{
					for (int gridX = fromGridX; gridX <= toGridX; gridX++)
					{
						FastVector cell = warGrid_[gridZ][gridX];
						if (cell == null)
						{
							continue;
						}
						for (int c = 0; c < cell.elementCount; c++)
						{
							Fighter fighter = (Fighter)cell.elementData[c];
							// Fighters of type 2, dead fighters and the shooter's own side cannot
							// be hit.
							if ((fighter.type_ == 2) || (fighter.hp_ <= 0) || (flight.shooter_.type_ == fighter.type_))
							{
								continue;
							}
							// For rightward flights, the fighter must be ahead, and the flight's
							// next x must pass the fighter's next x. On the first test collision_
							// is false, so the check is instead that the fighter is not behind the
							// shooter, which lets a shot hit a fighter standing on its spawn
							// point.
							if (flight.toDir_ == 1)
							{
								if ((flight.collision_ && (fighter.x_ < flight.x_)) || (nextX <= (fighter.x_ + fighter.vx_)))
								{
									continue;
								}
								if (!flight.collision_ && (fighter.x_ < flight.shooter_.x_))
								{
									continue;
								}
							}
							else
							{
								if ((flight.collision_ && (flight.x_ < fighter.x_)) || ((fighter.x_ + fighter.vx_) <= nextX))
								{
									continue;
								}
								if (!flight.collision_ && (fighter.x_ > flight.shooter_.x_))
								{
									continue;
								}
							}
							// A fighter's top is 25 high, 23 in posture 1 and 30 in posture 2. For
							// example, a fighter at h 0 in posture 1 is missed by a flight whose
							// next height is 24.
							if (checkHeight)
							{
								int height = 25;
								if (fighter.posture_ == 1)
								{
									height = 23;
								}
								else if (fighter.posture_ == 2)
								{
									height = 30;
								}
								if ((fighter.h_ + height) < nextH)
								{
									continue;
								}
							}
							// Among the candidates within 15 in z, the one closest in z is hit.
							float distanceZ = FastMath.Abs(fighter.z_ - flight.z_);
							if ((distanceZ < 15f) && (distanceZ < hitDistance))
							{
								hitDistance = distanceZ;
								hit = fighter;
							}
						}
					}
				}
				// After its first test, the flight only hits fighters ahead of its current x.
				flight.collision_ = true;
				if (hit == null)
				{
					continue;
				}
				FlightData flightData = apdat_.flightData_[flight.modelId_];
				int skillType = hit.GetSkillType();
				ItemData shield = hit.GetEquip(2);
				// A hit is deflected by skill type 6, a shield with flag 0x100, skill type 4
				// against flight type 0, or skill type 5 against flights with flag 1. Deflected
				// shots stay in the list and fall.
				if ((skillType == 6) || ((shield != null) && shield.Check(0x100)) || ((skillType == 4) && (flightData.type_ == 0)) || ((skillType == 5) && flightData.Check(1)))
				{
					apdat_.PlaySe(18);
					bool guard = true;
					if ((shield != null) && shield.Check(0x100))
					{
						guard = false;
					}
					// A deflected shot starts at least 22 high. Type 0 shots pop up at 6 with
					// speed divided by 5 and triple gravity; others pop up at 4 at half speed.
					int groundHeight = 0;
					if (flight.h_ < (groundHeight + 22))
					{
						flight.h_ = groundHeight + 22;
					}
					if (flightData.type_ == 0)
					{
						flight.mode_ = 1;
						flight.frame_ = 0;
						flight.vh_ = 6f;
						flight.vx_ /= 5f;
						flight.vz_ /= 5f;
						flight.gravity_ *= 3f;
					}
					else
					{
						flight.mode_ = 1;
						flight.frame_ = 0;
						flight.vh_ = 4f;
						flight.vx_ /= 2f;
						flight.vz_ /= 2f;
					}
					// Shield deflections play no guard animation. Otherwise an idle fighter guards
					// for 4 frames if its type is acting and 15 if not; a fighter whose first
					// command is 0 switches to a 4 frame guard.
					if (guard && hit.script_.elementCount == 0)
					{
						if (WARACTION_ORDER[currentFighter_] == hit.soldierType_)
						{
							hit.AddCommandGuard(4);
						}
						else
						{
							hit.AddCommandGuard(15);
						}
					}
					else if (guard)
					{
						int[] hitScript = hit.GetFirstScript();
						if (hitScript[0] == 0)
						{
							hit.ClearScript();
							hit.AddCommandGuard(4);
						}
					}
				}
				else
				{
					// A hit that is not deflected may explode at screen point (x, -z - h) with
					// depth (z - 1) * 100. It deals the shooter's offense against this target and
					// removes the flight; the loop runs backward, so the removal does not shift
					// flights still to be tested.
					if (apdat_.flightData_[flight.modelId_].CheckExplosion())
					{
						AddEffectExplosion((int)flight.x_, (int)(-flight.z_ - flight.h_), (int)((hit.z_ - 1f) * 100f), 4);
					}
					hit.Damage(flight.shooter_.CalcTargetOffense(hit, flight.offense_), flight.critical_, true, null, flight);
					flights_.RemoveElementAt(i);
				}
			}
			// Moves every flight. Landed shots (mode 2) and falling shots (mode 1) are removed
			// after 200 frames. A falling shot reaching height 0 lands with all motion stopped.
			for (int i = flights_.elementCount - 1; i >= 0; i--)
			{
				Flight flight = (Flight)flights_.elementData[i];
				flight.Update();
				if (flight.mode_ == 2)
				{
					if (flight.frame_ > 200)
					{
						flights_.RemoveElementAt(i);
						continue;
					}
				}
				else if (flight.mode_ == 1)
				{
					int groundHeight = 0;
					if (flight.h_ <= groundHeight)
					{
						flight.h_ = groundHeight;
						flight.mode_ = 2;
						flight.gravity_ = 0f;
						flight.vx_ = flight.vz_ = flight.vh_ = 0f;
					}
					if (flight.frame_ > 200)
					{
						flights_.RemoveElementAt(i);
						continue;
					}
				}
				else if (flight.toDir_ == 1)
				{
					// A rightward shot past the enemy rear is dropped once it is more than 140
					// beyond camera 0, and a leftward shot past the player rear once it is 20 left
					// of camera 1.
					Fighter enemyEnd = GetEndEnemy();
					if ((enemyEnd == null) || (enemyEnd.x_ < flight.x_))
					{
						if ((doubleCameraX_[0] + 140) < flight.x_)
						{
							flights_.RemoveElementAt(i);
							continue;
						}
					}
				}
				else if (flight.toDir_ == 3)
				{
					Fighter playerEnd = GetEnd();
					if ((playerEnd == null) || (flight.x_ < playerEnd.x_))
					{
						if (flight.x_ < (doubleCameraX_[1] - 20))
						{
							flights_.RemoveElementAt(i);
							continue;
						}
					}
				}
				// Any flight more than 20 outside the stage or below ground is removed; landed
				// shots sit at exactly 0 and stay.
				if ((flight.x_ < -20f) || ((stage_.distance_ + 20) < flight.x_) || (flight.h_ < 0f))
				{
					flights_.RemoveElementAt(i);
				}
			}
			// Move runs after the flights, and a false result schedules removal together with the
			// fighters collected from Update.
			for (int i = allFighters_.elementCount - 1; i >= 0; i--)
			{
				Fighter fighter = (Fighter)allFighters_.elementData[i];
				if (!fighter.Move())
				{
					if (removed == null)
					{
						removed = new FastVector();
					}
					removed.AddElement(fighter);
				}
			}
			if (removed != null)
			{
				for (int i = 0; i < removed.elementCount; i++)
				{
					// An exception from one removal is caught and ignored, so the remaining
					// fighters are still removed.
					try
					{
						RemoveFighter((Fighter)removed.elementData[i]);
					}
					catch (Exception)
					{
					}
				}
			}
			// Fighters in pop_ follow a simple arc: vh_ drops by 2 each frame, and they are
			// removed below ground. For example, starting at h 0 with vh_ 10, the heights are 10,
			// 18, 24, 28, 30, 30, 28, 24, 18, 10, 0, and the frame after reaches -12 and is
			// removed.
			for (int i = pop_.elementCount - 1; i >= 0; i--)
			{
				Fighter popped = (Fighter)pop_.elementData[i];
				popped.frame_++;
				popped.x_ += popped.vx_;
				popped.h_ += popped.vh_;
				popped.vh_ -= 2f;
				int groundHeight = 0;
				if (popped.h_ < groundHeight)
				{
					pop_.RemoveElementAt(i);
				}
			}
			UpdateTactics();
			// Each tactic list with entries moves its shown tactic forward every 20 frames and
			// wraps around. For example, with 3 tactics the index goes 0, 1, 2, 0. The loop bounds
			// assume tacticsList_ is 2 by 4.
			for (int side = 0; side < 2; side++)
			{
				for (int soldierType = 0; soldierType < 4; soldierType++)
				{
					if (tacticsList_[side][soldierType].Length > 0)
					{
						tacticsFrame_[side][soldierType]++;
						if (tacticsFrame_[side][soldierType] >= 20)
						{
							tacticsCurrent_[side][soldierType] = (tacticsCurrent_[side][soldierType] + 1) % tacticsList_[side][soldierType].Length;
							tacticsFrame_[side][soldierType] = 0;
						}
					}
				}
			}
			return true;
		}
	}
}
