/*
 * Sets up a two-sided battle screen: Init clears the per-battle state, fills the tables in
 * warLords_ with side 0 (lordGeneral_ or lordVillage_) and side 1 (lord_), and turns each side's
 * soldier budget into rosters of Fighter objects. It then totals each side's hit points per
 * soldier type, picks one speaker character per side, and collects the player's force fighters
 * into villagers_. Last, it places the camera, expands the stage object placements into drawable
 * chips with a bucket index, and creates the offscreens. lord_ must be assigned before Init,
 * because the stage lookup reads lord_.field_. Most per-battle arrays are indexed as
 * [side][soldierType], with two sides and four soldier types.
 */
using System;
using System.Linq;
using java.lang;
using java.util;
using data;
using UnityEngine;
using bririlin.unity.util;
using bririlin.unity.graphics;
using main;
using battle;

namespace form
{
    public partial class ActionForm : MyFormBase
	{
		public const int STATE_WAR_READY = 0;

		public const int STATE_WAR_TURN = 1;

		public const int STATE_WAR = 2;

		public const int STATE_WAR_RESULT = 3;

		/// <summary>
		/// Equal to the 114 that Init subtracts from the game height to get VIEW_H.
		/// </summary>
		public const int BOTTOM_INFO_BAR = 114;

		private const int CAMERA_SPACE = 90;

		public const int FADE_NONE = -1;

		public const int FADE_IN = 0;

		public const int FADE_OUT = 1;

		public int state_ = 0;

		public int VIEW_X = 0;

		public int VIEW_Y = 0;

		/// <summary>
		/// Init multiplies this by three to get the 720-unit margin used when placing stage chips.
		/// </summary>
		public int VIEW_W = 240;

		public int VIEW_H = 0;

		public const int FIRST_POSITION = 60;

		public int camX_ = 0;

		public int camY_ = 0;

		public int frame_ = 0;

		public int loopCounter_ = 0;

		public data.LordData[] warLords_ = new data.LordData[2];

		public int mode_ = 0;

		private bool frameSkip_ = false;

		private int fpsTotal_ = 0;

		private int fpsCount_ = 0;

		private int fadeFrame_ = 0;

		private int fadeType_ = 0;

		internal int BASELINE = 0;

		public battle.Fighter[] system_managed_fighters_;

		public FastVector allFighters_;

		public FastVector[] fighters_;

		public FastVector flights_;

		public FastVector enemies_;

		public FastVector players_;

		public battle.Fighter[] villagers_;

		private int fighterId_ = 0;

		private FastVector script_;

		public data.LordData lord_;

		private int currentFighter_ = 0;

		private int currentFighterFrame_ = 0;

		public FastVector effects_;

		public FastVector pop_;

		private static int drawCheckCount_ = 1;

		/// <summary>
		/// Static and readonly, so every instance shares these pairs; the last row is two zeros.
		/// </summary>
		private static readonly int[][] softLabels_ = new int[][]
			{
				new int[]
				{
					12, 
					4
				}, 
				new int[]
				{
					17, 
					4
				}, 
				new int[]
				{
					17, 
					4
				}, 
				new int[2]
			};

		public const int EFFID_DAMAGEPOINT = 0;

		public const int EFFID_MOTION = 1;

		public const int EFFID_DAMAGE = 2;

		public const int EFFID_EXPLOSION = 3;

		public const int EFFID_DUST = 4;

		public const int EFFID_TORCH = 5;

		public const int EFFID_POWER = 6;

		public const int EFFID_HEAL = 7;

		public const int EFFID_HEALPOINT = 8;

		public const int EFFID_TACTICS = 9;

		public const int EFFID_GUARD = 10;

		public const int EFFID_POWERUP = 11;

		public const int EFFID_SKILLICON = 12;

		public const int EFFID_SKILLNAME = 13;

		/// <summary>
		/// The CHIP_ constants are the indices of the five-element chip arrays that Init builds:
		/// object id, x, z, height, and a slot Init leaves at 0. CHIP_END is the array length.
		/// </summary>
		private const int CHIP_STGOBJ = 0;

		private const int CHIP_X = 1;

		private const int CHIP_Z = 2;

		private const int CHIP_H = 3;

		private const int CHIP_CHECK = 4;

		private const int CHIP_END = 5;

		/// <summary>
		/// Equal to the 60-unit bucket width that Init uses for bspList_.
		/// </summary>
		private const int BSP_WIDTH = 60;

		public const int SCR_EVENT = 0;

		public const int SCR_WAIT = 1;

		public const int SCR_STATE = 2;

		public const int SCR_FADE_OUT = 3;

		public const int SCR_SPECIAL = 4;

		public const int ACTION_ATTACK = 0;

		public const int ACTION_SKILL = 1;

		public const int ACTION_GUARD = 2;

		public const int ACTION_SNEAK_ATTACK = 3;

		public const int ACTION_SNEAK_HIDDEN = 4;

		public const int ACTION_ESCAPE = 5;

		public battle.Fighter[] checkFighters_ = new battle.Fighter[10];

		/// <summary>
		/// Row k holds k+1 slot indices; each row extends the previous one by a single index.
		/// </summary>
		internal int[][] POSITIONS = new int[][]
			{
				new int[]
				{
					2
				}, 
				new int[]
				{
					2, 
					1
				}, 
				new int[]
				{
					2, 
					1, 
					3
				}, 
				new int[]
				{
					2, 
					1, 
					3, 
					0
				}, 
				new int[]
				{
					2, 
					1, 
					3, 
					0, 
					4
				}
			};

		internal int[][] POSITIONS2 = new int[][]
			{
				new int[]
				{
					1
				}, 
				new int[]
				{
					1, 
					0
				}, 
				new int[]
				{
					1, 
					0, 
					2
				}
			};

		private const int TIMEZONE_MORNING = 390;

		private const int TIMEZONE_NIGHT = 1110;

		private static long proTime_;

		private static long drawTime_;

		private static long showDrawTime_;

		public int time_ = 0;

		public int timeMax_ = 0;

		public int startTimezone_ = 0;

		public int startDate_ = 0;

		public int date_ = 0;

		public int showDate_ = 0;

		public int lastTime_ = 0;

		public int lastTimeCount_ = -1;

		/// <summary>
		/// Every stage object chip that Init places, in creation order.
		/// </summary>
		private int[][] stageChips_;

		/// <summary>
		/// One bucket per 60 units of stage distance; each bucket holds the same chip arrays as
		/// stageChips_, and a wide chip can appear in several buckets.
		/// </summary>
		private int[][][] bspList_;

		public int warMode_ = 0;

		public bool doubleCameraMode_ = false;

		public int[] doubleCameraX_ = new int[2];

		public int[] doubleCameraToX_ = new int[2];

		public int[] doubleCameraStartX_ = new int[2];

		/// <summary>
		/// The war and soldier arrays below all have two rows, one per side (index 0 or 1). The
		/// soldier arrays have four columns, one per soldier type.
		/// </summary>
		public int[] warDamage_ = new int[2];

		public int[] warDamageFrame_ = new int[2];

		private int[][] soldierHpBegin_ = JTool.MakeArray<int[][]>(new int[]
			{
				2, 
				4
			});

		/// <summary>
		/// Starts as a copy of soldierHpBegin_.
		/// </summary>
		private int[][] soldierHp_ = JTool.MakeArray<int[][]>(new int[]
			{
				2, 
				4
			});

		private int[][] soldierPower_ = JTool.MakeArray<int[][]>(new int[]
			{
				2, 
				4
			});

		/// <summary>
		/// After Init, this is a copy of soldierPower_ as it stood once both sides were counted.
		/// </summary>
		private int[][] soldierPowerMax_ = JTool.MakeArray<int[][]>(new int[]
			{
				2, 
				4
			});

		private int[][] soldierDamage_ = JTool.MakeArray<int[][]>(new int[]
			{
				2, 
				4
			});

		private int[][] soldierDamageFrame_ = JTool.MakeArray<int[][]>(new int[]
			{
				2, 
				4
			});

		private int[][] soldierPowerShow_ = JTool.MakeArray<int[][]>(new int[]
			{
				2, 
				4
			});

		public const int WARMODE_CAMERA_SPACE = 40;

		public const int WARMODE_TARGETCAMERA_SPACE = 60;

		public const int WARMODE_CAVALRYCAMERA_SPACE = 40;

		/// <summary>
		/// Matches the cell size of warGrid_, which Init sizes by dividing stage extents by 10.
		/// </summary>
		public const int WARGRID_H = 10;

		public const int WARGRID_W = 10;

		public const int WARATTACK_TIME_MAX = 120;

		public const int WARCAVALRY_SPEED = 16;

		private static readonly int[] WARACTION_ORDER = new int[]
			{
				2, 
				1, 
				0, 
				3
			};

		public const int WARTURN_MAX = 3;

		private bool warStatementFlag_ = true;

		private bool warReadySkip_ = false;

		public bririlin.unity.util.FastVector[][] warGrid_;

		public int warFrontLine_ = 0;

		public int warAttackTime_ = 0;

		public int warAttackCount_ = 0;

		internal int cameraBeginLimit_ = 0;

		internal int cameraLastLimit_ = 0;

		public int warWinner_ = 0;

		public int warTurn_ = 0;

		private battle.Fighter[][] shotAsigarus_;

		private int[] shotAsigaruCamera_;

		public int lastGameWidth_ = 0;

		public int[][][] tacticsList_;

		public int[][][] tacticsTable_;

		public int[][] tacticsCurrent_;

		public int[][] tacticsFrame_;

		public int[][][] tacticsIconPosition_;

		public int[][] tacticsPowerUpEffect_;

		public int[][] corpsInfoSkills_;

		public int[][] corpsInfoFighters_;

		/// <summary>
		/// The static buffers below are shared by every instance of this form.
		/// </summary>
		private static int[] updateTactics_list = new int[10];

		private static bririlin.unity.util.FastVector updateTactics_result = new bririlin.unity.util.FastVector();

		private static int[] getFormationPosition_tmp = new int[2];

		public const int CINFOSTATE_NONE = 0;

		public const int CINFOSTATE_OPEN = 1;

		public const int CINFOSTATE_CLOSE = 2;

		public const int CINFOSTATE_SHOW = 3;

		public const int CINFOFRAMELENGTH = 3;

		public const int PINCH_SCALE_PADDING = 40;

		public int corpsInfoState_ = 0;

		public int corpsInfoX_ = 0;

		public int corpsInfoY_ = 0;

		public int corpsInfoOpenFrame_ = 0;

		public int damageExplainFrame_ = 0;

		internal bririlin.unity.util.FastVector touchCameraPoint_ = new bririlin.unity.util.FastVector();

		internal int[] getGrid_result = new int[2];

		private data.StageData stage_ = null;

		private int morningRatio_ = 0;

		private int sunsetRatio_ = 0;

		private int nightRatio_ = 0;

		private bool isMorning_ = false;

		public int scale_ = 0;

		public int pinchScaleValue_ = 0;

		private int[] getScaleRange_tmp = new int[2];

		public bool isBuildTrack_ = false;

		public int buildDownX_ = 0;

		public int buildDownY_ = 0;

		public bool buildLock_ = false;

		public int touchBuildDragFrame_ = 0;

		public bool touchSkip_ = false;

		public bool touchCursorRevision_ = false;

		private int y1_ = 0;

		private bool clipFlag = false;

		private bool clipFlag2 = false;

		private int errLine_ = -1;

		public ActionForm() : base(3)
		{
		}

		/// <summary>
		/// Gives the state, war mode and errLine_ value, in that order, after a fixed prefix.
		/// </summary>
		public override string ToString()
		{
			return "ActionForm:" + this.state_ + "," + this.warMode_ + "," + this.errLine_;
		}

		public override bool Init()
		{
			// The base class resets first, and Init then reads apdat_, view_ and app_.
			base.Init();
			this.loopCounter_ = 0;
			this.frame_ = 0;
			this.fadeType_ = 0;
			this.camX_ = 0;
			this.camY_ = 0;
			this.currentFighter_ = -1;
			this.currentFighterFrame_ = -1;
			this.lastTimeCount_ = -1;
			this.time_ = 0;
			this.fighterId_ = 0;
			this.allFighters_ = new FastVector();
			// Three fighter lists; later, the villager collection searches fighters_[0] for the
			// force's fighters.
			this.fighters_ = new FastVector[3];
			for (int i = 0; i < this.fighters_.Length; i++)
			{
				this.fighters_[i] = new FastVector();
			}
			this.flights_ = new FastVector();
			this.enemies_ = new FastVector();
			this.players_ = new FastVector();
			this.villagers_ = new battle.Fighter[0];
			this.apdat_.objects_.RemoveAllElements();
			this.script_ = new FastVector();
			this.effects_ = new FastVector();
			this.pop_ = new FastVector();
			this.camX_ = 0;
			this.camY_ = 0;
			this.touchCameraPoint_ = new FastVector();
			this.warMode_ = 0;
			this.doubleCameraX_ = new int[2];
			this.doubleCameraMode_ = false;
			this.warStatementFlag_ = true;
			this.warReadySkip_ = false;
			this.warTurn_ = 0;
			this.damageExplainFrame_ = 0;
			this.lastGameWidth_ = 0;
			this.frameSkip_ = false;
			this.fpsTotal_ = 0;
			this.fpsCount_ = 0;
			this.corpsInfoState_ = 0;
			this.corpsInfoX_ = 0;
			this.corpsInfoY_ = 0;
			this.corpsInfoOpenFrame_ = 0;
			this.corpsInfoSkills_ = JTool.MakeArray<int[][]>(new int[]
				{
					4, 
					6
				});
			this.corpsInfoFighters_ = JTool.MakeArray<int[][]>(new int[]
				{
					4, 
					6
				});
			AppData.ArrayInit(this.corpsInfoSkills_, -1);
			// Finds the highest skill type_ and adds one, so tacticsTable_ has a slot for every
			// type from 0 to that maximum. For example, types 0 to 5 give 6; an empty skill table
			// gives 1.
			int skillTypeCount = 0;
			for (int j = 0; j < this.apdat_.skillData_.Length; j++)
			{
				if (this.apdat_.skillData_[j].type_ > skillTypeCount)
				{
					skillTypeCount = this.apdat_.skillData_[j].type_;
				}
			}
			skillTypeCount++;
			// The innermost dimension is 0, so each of these side and type entries starts as an
			// empty list.
			this.tacticsList_ = JTool.MakeArray<int[][][]>(new int[]
				{
					2, 
					4, 
					0
				});
			this.tacticsTable_ = JTool.MakeArray<int[][][]>(new int[]
				{
					2, 
					4, 
					skillTypeCount
				});
			this.tacticsCurrent_ = JTool.MakeArray<int[][]>(new int[]
				{
					2, 
					4
				});
			this.tacticsFrame_ = JTool.MakeArray<int[][]>(new int[]
				{
					2, 
					4
				});
			this.tacticsIconPosition_ = null;
			this.tacticsPowerUpEffect_ = JTool.MakeArray<int[][]>(new int[]
				{
					2, 
					0
				});
			this.shotAsigarus_ = JTool.MakeArray<battle.Fighter[][]>(new int[]
				{
					2, 
					0
				});
			this.shotAsigaruCamera_ = new int[2];
			this.stage_ = this.apdat_.stageData_[this.lord_.field_];
			this.scale_ = 100;
			this.pinchScaleValue_ = 120;
			if (this.lord_ != null)
			{
				this.BASELINE = -5;
				// The view height is the game height minus VIEW_Y and the 114-unit bottom bar.
				this.VIEW_H = this.view_.GetGameHeight() - this.VIEW_Y - 114;
				// In a corps battle, side 0 is the general lord; otherwise it is the village lord.
				// Side 1 is always lord_.
				if (this.lord_.CheckCorpsBattle())
				{
					this.warLords_[0] = this.apdat_.lordGeneral_;
				}
				else
				{
					this.warLords_[0] = this.apdat_.lordVillage_;
				}
				this.warLords_[1] = this.lord_;
				AppData.ArrayInit(this.warDamage_, 0);
				AppData.ArrayInit(this.warDamageFrame_, 0);
				AppData.ArrayInit(this.soldierDamage_, 0);
				AppData.ArrayInit(this.soldierDamageFrame_, 0);
				AppData.ArrayInit(this.soldierPowerShow_, 0);
				this.warWinner_ = -1;
				this.SetWarTime(0);
				this.ChangeState(STATE_WAR_READY);
				if (this.lord_.CheckCorpsBattle())
				{
					this.apdat_.PlaySe(12);
				}
				// For each side, this loop counts the soldier power, builds the member list for
				// each type, and creates the fighters.
				for (int side = 0; side < 2; side++)
				{
					data.LordData lordData = this.warLords_[side];
					AppData.ArrayInit(this.soldierPower_[side], 0);
					for (int powerIndex = 0; powerIndex < this.soldierPower_[side].Length; powerIndex++)
					{
						// Each soldier type's budget starts at the lord's maximum for that type.
						this.soldierPower_[side][powerIndex] = lordData.GetSoldierPowerMax(powerIndex);
					}
					// Each force character adds 1 to its soldier type. Equipment in slot 2 with
					// flag 512 makes the character count twice. A slot 3 item whose
					// equipSpecial_[0] is 1 also adds its companion (equipSpecial_[1]) for each
					// entry, but only when that companion fails Check(8).
					if (side == 0)
					{
						for (int forceIndex = 0; forceIndex < this.apdat_.warBattleForce_.Length; forceIndex++)
						{
							data.Character character = this.apdat_.characters_[this.apdat_.warBattleForce_[forceIndex]];
							int soldierType = character.GetSoldierType();
							int entryCount = 1;
							if (character.GetEquip(2) != null && character.GetEquip(2).Check(512))
							{
								entryCount = 2;
							}
							for (int entry = 0; entry < entryCount; entry++)
							{
								this.soldierPower_[side][soldierType]++;
								data.ItemData equip = character.GetEquip(3);
								if (equip != null && equip.equipSpecial_[0] == 1 && !this.apdat_.characters_[equip.equipSpecial_[1]].Check(8))
								{
									data.Character companion = this.apdat_.characters_[equip.equipSpecial_[1]];
									this.soldierPower_[side][companion.GetSoldierType()]++;
								}
							}
						}
					}
					// Each join entry is an [id, count] pair, and an id of -1 is skipped. The
					// count is added to the joined character's soldier type.
					int[][] joinCharacters = lordData.GetJoinCharacters();
					for (int joinIndex = 0; joinIndex < joinCharacters.Length; joinIndex++)
					{
						if (joinCharacters[joinIndex][0] != -1)
						{
							data.Character joinCharacter = this.apdat_.characters_[joinCharacters[joinIndex][0]];
							for (int joinCount = 0; joinCount < joinCharacters[joinIndex][1]; joinCount++)
							{
								this.soldierPower_[side][joinCharacter.GetSoldierType()]++;
							}
						}
					}
					// This copy is made after each side, so once the loop finishes it holds the
					// counts for both sides.
					this.soldierPowerMax_ = AppData.ArrayCopy(this.soldierPower_);
					// One member list per soldier type, holding character ids as JInteger.
					FastVector[] members = new FastVector[]
					{
						new FastVector(),
						new FastVector(),
						new FastVector(),
						new FastVector()
					};
					// Generated soldiers come only from a lord in a corps battle, or from side 1.
					if (lordData.CheckCorpsBattle() || side == 1)
					{
						for (int typeIndex = 0; typeIndex < lordData.soldiersChara_.Length; typeIndex++)
						{
							int power = lordData.GetSoldierPowerMax(typeIndex);
							if (power > 0 && lordData.soldiersChara_[typeIndex] != -1)
							{
								// series lists the characters that one soldier slot can be
								// promoted through, with ratioValue_ as each one's cost.
								data.Character[] series = data.Character.seriesTable_[lordData.soldiersChara_[typeIndex]];
								int soldierCount = 0;
								if (lordData.CheckCorpsBattle())
								{
									// A corps battle gets half as many soldiers for the same
									// power. For example, power 50 with soldierMax_ 20 gives
									// 50*20/200 = 5 soldiers, against 10 otherwise. The result is
									// clamped to between 1 and soldierMax_.
									soldierCount = AppData.Clamp(power * lordData.soldierMax_ / 200, 1, lordData.soldierMax_);
								}
								else
								{
									soldierCount = AppData.Clamp(power * lordData.soldierMax_ / 100, 1, lordData.soldierMax_);
								}
								if (soldierCount > 0)
								{
									// Three rows of slots: the first and last rows each get 25% of
									// the count, rounded down, and the middle row gets the rest.
									// For example, 10 soldiers split 2, 6, 2. Each slot holds an
									// index into series, where -1 means empty.
									int[][] ranks = new int[][]
										{
											new int[soldierCount * 25 / 100],
											null,
											null
										};
									ranks[2] = new int[ranks[0].Length];
									ranks[1] = new int[soldierCount - ranks[0].Length - ranks[2].Length];
									for (int rankRow = 0; rankRow < ranks.Length; rankRow++)
									{
										AppData.ArrayInit(ranks[rankRow], -1);
									}
									// When the budget cannot pay for the first series entry, one
									// first-rank member is still added, so the type is never
									// empty.
									if (power < (int)series[0].ratioValue_)
									{
										members[typeIndex].AddElement(new JInteger(series[0].id_));
									}
									else
									{
										// Promotion passes: rowLimit grows from 1 to 3, so row 0
										// is served first, then rows 0 and 1, then all rows. Each
										// pass raises every slot by one rank if the extra cost
										// fits: the full cost for rank 0, the difference in cost
										// after that. Only once all rows are open can a pass with
										// no promotion end the loop. For example, with costs 10
										// and 25, power 40 and 4 slots (1, 2, 1), the passes end
										// with row 0 at rank 1, one row-1 slot at rank 0, and 5
										// power left over.
										int rowLimit = 1;
										while (power > 0)
										{
											bool finished = rowLimit >= ranks.Length;
											for (int row = 0; row < rowLimit; row++)
											{
												for (int col = 0; col < ranks[row].Length; col++)
												{
													int nextRank = ranks[row][col] + 1;
													if (nextRank < series.Length)
													{
														int cost = 0;
														if (nextRank == 0)
														{
															cost = (int)series[nextRank].ratioValue_;
														}
														else
														{
															cost = (int)(series[nextRank].ratioValue_ - series[nextRank - 1].ratioValue_);
														}
														if (cost <= power)
														{
															power -= cost;
															ranks[row][col] = nextRank;
															finished = false;
														}
													}
												}
											}
											rowLimit = AppData.ClampMax(rowLimit + 1, ranks.Length);
											if (finished)
											{
												break;
											}
										}
										// Emits one member per filled slot, going row by row, at
										// the character its rank reached.
										for (int row = 0; row < ranks.Length; row++)
										{
											for (int col = 0; col < ranks[row].Length; col++)
											{
												if (ranks[row][col] != -1)
												{
													members[typeIndex].AddElement(new JInteger(series[ranks[row][col]].id_));
												}
											}
										}
									}
									// Spends any leftover power on extra members, each time taking
									// the last series entry reached before the first one that
									// costs more than what remains. In the example above, 5 is
									// below the cost of 10, so nothing more is added.
									while (power > 0 && power >= (int)series[0].ratioValue_)
									{
										data.Character best = null;
										for (int seriesIndex = 0; seriesIndex < series.Length; seriesIndex++)
										{
											if (power < (int)series[seriesIndex].ratioValue_)
											{
												break;
											}
											best = series[seriesIndex];
										}
										if (best == null)
										{
											break;
										}
										members[typeIndex].AddElement(new JInteger(best.id_));
										power -= (int)best.ratioValue_;
									}
								}
							}
						}
					}
					// Force characters join side 0 by their own soldier type, with the same double
					// entry and companion rules used in the count above.
					if (side == 0)
					{
						for (int forceIndex = 0; forceIndex < this.apdat_.warBattleForce_.Length; forceIndex++)
						{
							int charaId = this.apdat_.warBattleForce_[forceIndex];
							int forceSoldierType = this.apdat_.characters_[charaId].GetSoldierType();
							int entryCount = 1;
							if (this.apdat_.characters_[charaId].GetEquip(2) != null && this.apdat_.characters_[charaId].GetEquip(2).Check(512))
							{
								entryCount = 2;
							}
							for (int entry = 0; entry < entryCount; entry++)
							{
								members[forceSoldierType].AddElement(new JInteger(charaId));
								data.ItemData specialEquip = this.apdat_.characters_[charaId].GetEquip(3);
								if (specialEquip != null && specialEquip.equipSpecial_[0] == 1 && !this.apdat_.characters_[specialEquip.equipSpecial_[1]].Check(8))
								{
									data.Character companion = this.apdat_.characters_[specialEquip.equipSpecial_[1]];
									// A companion with no first formation takes the formation of
									// the character carrying it.
									if (companion.firstFormation_ == -1)
									{
										companion.formation_ = this.apdat_.characters_[charaId].formation_;
									}
									members[companion.GetSoldierType()].AddElement(new JInteger(specialEquip.equipSpecial_[1]));
								}
							}
						}
					}
					for (int joinIndex = 0; joinIndex < joinCharacters.Length; joinIndex++)
					{
						if (joinCharacters[joinIndex][0] != -1)
						{
							data.Character joinCharacter = this.apdat_.characters_[joinCharacters[joinIndex][0]];
							int joinSoldierType = joinCharacter.GetSoldierType();
							for (int joinCount = 0; joinCount < joinCharacters[joinIndex][1]; joinCount++)
							{
								members[joinSoldierType].AddElement(new JInteger(joinCharacter.id_));
							}
						}
					}
					for (int memberType = 0; memberType < members.Length; memberType++)
					{
						FastVector memberList = members[memberType];
						for (int memberIndex = 0; memberIndex < memberList.elementCount; memberIndex++)
						{
							data.Character memberCharacter = this.apdat_.characters_[((JInteger)memberList.elementData[memberIndex]).IntValue()];
							battle.Fighter fighter;
							// The fighter type is the side index, so 0 or 1.
							if (side == 0)
							{
								fighter = new battle.Fighter(0, memberCharacter.id_);
							}
							else
							{
								fighter = new battle.Fighter(1, memberCharacter.id_);
							}
							fighter.flag_ |= 2;
							fighter.soldierType_ = memberCharacter.GetSoldierType();
							fighter.warMode_ = true;
							// In a corps battle, about one fighter in three carries the lord's
							// flag. Village characters always get flag 99, which overrides that
							// choice.
							if (lordData.CheckCorpsBattle())
							{
								if (AppData.Random(3) == 0)
								{
									fighter.flagNo_ = lordData.flagNo_;
								}
								if (this.apdat_.characters_[fighter.chara_].CheckVillage())
								{
									fighter.flagNo_ = 99;
								}
							}
							// The pet below is positioned from fighter.x_ and z_, which are read
							// only after AddFighter.
							this.AddFighter(fighter);
							if (fighter.type_ == 1)
							{
								this.enemies_.AddElement(fighter);
							}
							data.Character pet = memberCharacter.GetPet();
							// A pet that passes Check(8) becomes its own type 2 fighter, 8 units
							// behind on x and 3 on z and facing the same way. The two fighters are
							// linked to each other through partner_.
							if (pet != null && pet.Check(8))
							{
								battle.Fighter petFighter = new battle.Fighter(2, pet.id_);
								petFighter.x_ = fighter.x_ - 8f;
								petFighter.z_ = fighter.z_ - 3f;
								petFighter.dir_ = fighter.dir_;
								this.AddFighter(petFighter);
								petFighter.partner_ = fighter;
								fighter.partner_ = petFighter;
							}
						}
					}
				}
				// Any fighter whose partner's character passes Check(8) is given posture 2.
				for (int fighterIndex = 0; fighterIndex < this.allFighters_.elementCount; fighterIndex++)
				{
					battle.Fighter partnered = (battle.Fighter)this.allFighters_.elementData[fighterIndex];
					if (partnered.partner_ != null && partnered.partner_.GetCharacter().Check(8))
					{
						partnered.posture_ = 2;
					}
				}
				// Riding fighters stay in allFighters_ but are taken out of the player and enemy
				// lists.
				for (int fighterIndex = this.allFighters_.elementCount - 1; fighterIndex >= 0; fighterIndex--)
				{
					battle.Fighter rider = (battle.Fighter)this.allFighters_.elementData[fighterIndex];
					if (rider.CheckRideOn())
					{
						this.players_.RemoveElement(rider);
						this.enemies_.RemoveElement(rider);
					}
				}
				// Grid cells are 10 units, and both sides round up. For example, distance 95 gives
				// 10 columns; 3 lines give 45 units, so 5 rows.
				this.warGrid_ = JTool.MakeArray<FastVector[][]>(new int[]
					{
						(this.stage_.distance_ + 10 - 1) / 10,
						(this.stage_.lines_ * 15 + 10 - 1) / 10
					});
				AppData.ArrayInit(this.soldierHpBegin_, 0);
				for (int fighterIndex = 0; fighterIndex < this.allFighters_.elementCount; fighterIndex++)
				{
					battle.Fighter counted = (battle.Fighter)this.allFighters_.elementData[fighterIndex];
					if (!counted.CheckRideOn())
					{
						// Riders are excluded. A type 0 fighter adds to row 0, and every other
						// type adds to row 1.
						this.soldierHpBegin_[(counted.type_ != 0) ? 1 : 0][counted.soldierType_] += counted.hp_;
					}
				}
				this.soldierHp_ = AppData.ArrayCopy(this.soldierHpBegin_);
				// Picks one speaker per side from the highest score: ratioValue_, plus 1000 if
				// Check(128) fails, times 100, plus a soldier type bonus (type 0 gets 4, 3 gets 3,
				// 2 gets 2, 1 gets 1). Type 3 characters have their score divided by 100. For
				// example, cost 30 without the flag on type 0 gives 103004.
				for (int lordIndex = 0; lordIndex < 2; lordIndex++)
				{
					FastVector sideFighters = (lordIndex != 0) ? this.enemies_ : this.players_;
					int bestScore = int.MinValue;
					data.Character talker = null;
					for (int fighterIndex = 0; fighterIndex < sideFighters.elementCount; fighterIndex++)
					{
						battle.Fighter candidate = (battle.Fighter)sideFighters.elementData[fighterIndex];
						data.Character candidateCharacter = candidate.GetCharacter();
						int score = (int)candidateCharacter.ratioValue_;
						if (!candidateCharacter.Check(128))
						{
							score += 1000;
						}
						score *= 100;
						if (candidate.soldierType_ == 0)
						{
							score += 4;
						}
						if (candidate.soldierType_ == 1)
						{
							score++;
						}
						if (candidate.soldierType_ == 2)
						{
							score += 2;
						}
						if (candidate.soldierType_ == 3)
						{
							score += 3;
						}
						if (candidateCharacter.type_ == 3)
						{
							score /= 100;
						}
						// A strict comparison, so on a tie the earlier fighter in the list wins.
						if (bestScore < score)
						{
							bestScore = score;
							talker = candidateCharacter;
						}
					}
					this.warLords_[lordIndex].talker_ = talker.id_;
				}
			}
			// Collects the fighters in fighters_[0] in force order; a character entered twice
			// contributes both of its fighters.
			Vector vector = new Vector();
			for (int forceIndex = 0; forceIndex < this.apdat_.warBattleForce_.Length; forceIndex++)
			{
				int forceCharaId = this.apdat_.warBattleForce_[forceIndex];
				for (int fighterIndex = 0; fighterIndex < this.fighters_[0].elementCount; fighterIndex++)
				{
					battle.Fighter ownFighter = (battle.Fighter)this.fighters_[0].elementData[fighterIndex];
					if (ownFighter.chara_ == forceCharaId)
					{
						vector.AddElement(ownFighter);
					}
				}
			}
			this.villagers_ = new battle.Fighter[vector.Size()];
			for (int villagerIndex = 0; villagerIndex < this.villagers_.Length; villagerIndex++)
			{
				this.villagers_[villagerIndex] = (battle.Fighter)vector.ElementAt(villagerIndex);
			}
			// ResetFormation runs once villagers_ is complete.
			this.ResetFormation();
			// Characters entered twice by the slot 2 flag are switched to state 2.
			for (int villagerIndex = 0; villagerIndex < this.villagers_.Length; villagerIndex++)
			{
				battle.Fighter villager = this.villagers_[villagerIndex];
				data.Character villagerCharacter = villager.GetCharacter();
				if (villagerCharacter.GetEquip(2) != null && villagerCharacter.GetEquip(2).Check(512))
				{
					villager.ChangeState(2);
				}
			}
			int headX = (int)this.GetHead().x_;
			int endX = (int)this.GetEnd().x_;
			// The camera end is held at least 120 units behind the head. For example, head 500 and
			// end 350 keep 350, so camX_ is 310; head 500 and end 450 give 380, so camX_ is 340.
			endX = AppData.ClampMax(headX - 120, endX);
			this.camX_ = endX - 40;
			FastVector chips = new FastVector();
			// Ceiling of distance over 60, so every part of the stage falls into a bucket.
			FastVector[] bspBuckets = new FastVector[(this.stage_.distance_ + 60 - 1) / 60];
			for (int bucketIndex = 0; bucketIndex < bspBuckets.Length; bucketIndex++)
			{
				bspBuckets[bucketIndex] = new FastVector();
			}
			data.StageData stageData = this.stage_;
			int[][][] objects_ = stageData.objects_;
			int[][][] referTable_ = stageData.referTable_;
			int[][] roadList_ = stageData.roadList_;
			int margin = this.VIEW_W * 3;
			for (int layer = 0; layer < objects_.Length; layer++)
			{
				for (int road = 0; road < roadList_.Length; road++)
				{
					// Roads with no placement for this layer are skipped. A placement whose first
					// value is -1 reuses the referTable_ entry for that layer and road.
					if (objects_[layer][road].Length == 0)
					{
						continue;
					}
					int[] placement = objects_[layer][road];
					if (placement[0] == -1)
					{
						placement = referTable_[layer][road];
					}
					// A placement holds an object id, an x offset, a z override (0 means use the
					// object's coord_[1]), an interval, and then x and z pairs from index 4
					// onward.
					int rangeBegin = roadList_[road][1];
					int rangeEnd = rangeBegin + roadList_[road][2];
					data.StageObjectData stageObjectData = this.apdat_.stageObjectData_[placement[0]];
					bool ignoreAltitude = stageObjectData.Check(2);
					int interval = placement[3];
					// An interval of 0 on an object with flag 4 repeats it at its own width.
					if (interval == 0 && stageObjectData.Check(4))
					{
						interval = stageObjectData.width_;
					}
					if (interval > 0)
					{
						// A repeating object stretches its range over the following roads whose
						// placement is -1, and road++ makes the outer loop skip those roads.
						for (int nextRoad = road + 1; nextRoad < roadList_.Length; nextRoad++)
						{
							if (objects_[layer][nextRoad].Length > 0 && objects_[layer][nextRoad][0] == -1)
							{
								rangeEnd = roadList_[nextRoad][1] + roadList_[nextRoad][2];
							}
							else
							{
								break;
							}
							road++;
						}
					}
					// Shrinks the range for objects with scroll_ above 1. For example, an end of
					// 2000 with scroll_ 2 becomes (2000-720)/2+720 = 1360; scroll_ 1 leaves it as
					// it is.
					rangeEnd = (rangeEnd - margin) / stageObjectData.scroll_ + margin;
					int baseX = rangeBegin + placement[1];
					while (true)
					{
						for (int offset = 4; offset < placement.Length; offset += 2)
						{
							int chipX = baseX + placement[offset];
							if (rangeBegin <= chipX && chipX < rangeEnd)
							{
								data.StageObjectData groundData = this.apdat_.stageObjectData_[this.GetRoad(chipX)[0]];
								// A chip is placed if its object scrolls at a different rate, if
								// the ground under it is flat, if the object ignores altitude, or
								// if the object has a variant for the ground's slope direction.
								if (stageObjectData.scroll_ > 1 || groundData.altitude_ == 0 || ignoreAltitude || (groundData.altitude_ > 0 && stageObjectData.slopeUp_ != -1) || (groundData.altitude_ < 0 && stageObjectData.slopeDown_ != -1))
								{
									int objectId = stageObjectData.id_;
									int chipHeight = 0;
									int chipZ = placement[offset + 1];
									// On a slope, the matching up or down variant is used in place
									// of the object.
									if (groundData.altitude_ > 0 && stageObjectData.slopeUp_ != -1)
									{
										objectId = stageObjectData.slopeUp_;
									}
									if (groundData.altitude_ < 0 && stageObjectData.slopeDown_ != -1)
									{
										objectId = stageObjectData.slopeDown_;
									}
									data.StageObjectData chipData = this.apdat_.stageObjectData_[objectId];
									if (placement[2] == 0)
									{
										chipZ += chipData.coord_[1];
									}
									else
									{
										chipZ += placement[2];
									}
									int[] chip = new int[5];
									chip[0] = objectId;
									chip[1] = chipX;
									chip[2] = chipZ;
									// Height is always 0 here.
									chip[3] = chipHeight;
									chips.AddElement(chip);
									// The left edge is extended by the margin, and both edges are
									// scaled by scroll_. Bucket indices are clamped to the valid
									// range, so chips past either end fall into the first or last
									// bucket.
									int left = (chipX + chipData.brect_[0] - margin) * stageObjectData.scroll_;
									int right = (chipX + chipData.brect_[0] + chipData.brect_[2]) * stageObjectData.scroll_;
									int firstBucket = AppData.Clamp(left / 60, 0, bspBuckets.Length - 1);
									int lastBucket = AppData.Clamp(right / 60, 0, bspBuckets.Length - 1);
									for (int bucket = firstBucket; bucket <= lastBucket; bucket++)
									{
										bspBuckets[bucket].AddElement(chip);
									}
								}
							}
						}
						// With no interval, each placement's pairs are laid down only once.
						if (interval == 0)
						{
							break;
						}
						baseX += interval;
						if (baseX >= rangeEnd)
						{
							break;
						}
					}
				}
			}
			// The growable lists are copied into plain arrays for stageChips_ and bspList_.
			this.stageChips_ = new int[chips.elementCount][];
			for (int chipIndex = 0; chipIndex < this.stageChips_.Length; chipIndex++)
			{
				this.stageChips_[chipIndex] = (int[])chips.elementData[chipIndex];
			}
			this.bspList_ = new int[bspBuckets.Length][][];
			for (int bucketIndex = 0; bucketIndex < this.bspList_.Length; bucketIndex++)
			{
				this.bspList_[bucketIndex] = new int[bspBuckets[bucketIndex].elementCount][];
				for (int chipIndex = 0; chipIndex < this.bspList_[bucketIndex].Length; chipIndex++)
				{
					this.bspList_[bucketIndex][chipIndex] = (int[])bspBuckets[bucketIndex].elementData[chipIndex];
				}
			}
			// Tactics are built only once every fighter exists.
			this.UpdateTactics();
			this.showDate_ = this.date_;
			// The previous game offscreen is disposed before it is replaced.
			if (this.apdat_.offGameScreen_ != null)
			{
				this.apdat_.offGameScreen_.Dispose();
			}
			this.apdat_.offGameScreen_ = Offscreen.CreateOffscreen(new Offscreen.RenderMethod(this.RenderGameScreen), null, new Offscreen.GetLayoutMethod(this.GameScreenLayout), 0);
			this.apdat_.offScreenBottomBar_ = Offscreen.CreateOffscreen(new Offscreen.RenderMethod(this.RenderGameScreenB), null, new Offscreen.GetLayoutMethod(this.GameScreenLayout), 0);
			// A fixed array holding allFighters_ as it stands at the end of setup.
			this.system_managed_fighters_ = new battle.Fighter[this.allFighters_.elementCount];
			for (int fighterIndex = 0; fighterIndex < this.allFighters_.elementCount; fighterIndex++)
			{
				this.system_managed_fighters_[fighterIndex] = (battle.Fighter)this.allFighters_.elementData[fighterIndex];
			}
			this.app_.SetOrientation(this.apdat_.sysSave_.ints[12]);
			this.SetTouchValue(393216, this.GetTouchValue(393216, 0));
			return true;
		}
	}
}
