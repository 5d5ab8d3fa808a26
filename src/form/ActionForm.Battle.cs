using bririlin.unity.graphics;
using bririlin.unity.ui;
using bririlin.unity.util;
using battle;
using data;

namespace form
{
	// ActionForm: the battle screen's frame (the fades around WarUpdate), its drawing,
	// the clock of the turns, the formation, the tactics, and the damage that lowers the troops.
	public partial class ActionForm : MyFormBase
	{
		public const int FADE_FRAMES = 10;
		public const int TURN_MAX = 3;
		public const int START_DATE = 480;		//	8時
		public const int SPACING_X = 18;		//	隊列の間隔
		public const int SPACING_Z = 15;
		public static readonly int[] FLIGHT_OF_TYPE = { 0, 1, 2, -1 };	//	兵種ごとの飛び道具
		public static readonly string[] RESULT_TEXT = { "勝利", "敗北" };

		// Whether this battle frame may skip drawing (the low fps setting).
		public bool CheckFrameSkip()
		{
			return frameSkip_;
		}

		// One frame: the fade in, the war, the fade out back to the village.
		public override bool Update()
		{
			base.Update();
			// The war does not run during the fade in. The soft-key labels come back when it ends.
			if (fadeType_ == FADE_IN) {
				if (++fadeFrame_ >= FADE_FRAMES) {
					fadeType_ = FADE_NONE;
					fadeFrame_ = 0;
					SetStateSoftLabel();
				}
				return true;
			}
			if (fadeType_ == FADE_OUT) {
				// After the fade out, the switch to the village form gives this frame's result.
				if (++fadeFrame_ < FADE_FRAMES) return true;
				fadeType_ = FADE_NONE;
				return formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
			}
			bool ret = WarUpdate();
			AgeEffects();
			isMorning_ = CheckMorning();
			nightRatio_ = isMorning_ ? 0 : 255;
			showDate_ = date_;
			return ret;
		}

		// Effects last their kind's frames, then go.
		private void AgeEffects()
		{
			// Walking backwards lets RemoveElementAt leave the entries not yet visited in place.
			for (int i = effects_.elementCount - 1; i >= 0; i--) {
				int[] e = (int[])((object[])effects_.elementData[i])[0];
				e[4]++;
				// An effect goes once its age passes 20.
				if (e[4] > 20) effects_.RemoveElementAt(i);
			}
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);
			apdat_.offGameScreen_.Draw(g);
			apdat_.offScreenBottomBar_.Draw(g);
			g.SetColor(255, 255, 255);
			if (state_ == STATE_WAR_TURN) {
				g.DrawStringBold(LF("11,,+1"), LT("第<0>合戦", warTurn_ + 1), VIEW_W / 2, VIEW_H / 2, 0, Graphics.HALIGN_CENTER);
			} else if (state_ == STATE_WAR_RESULT) {
				// -99 is a retreat, -1 a draw, and 0 or 1 index RESULT_TEXT.
				string result = warWinner_ == -99 ? "退却" : (warWinner_ == -1 ? "引き分け" : RESULT_TEXT[warWinner_]);
				g.DrawStringBold(LF("11,,+1"), result, VIEW_W / 2, VIEW_H / 2, 0, Graphics.HALIGN_CENTER);
			}
		}

		// The field: the scenery, the fighters, the flights and the effects, through the z-list.
		public bool RenderGameScreen(Graphics g, Offscreen offscreen)
		{
			// Z-list 0 is rebuilt every frame: cleared, filled, sorted, drawn.
			apdat_.ClearZSortObjects(0);
			drawCheckCount_++;
			MakeZObjects(camX_, 0, VIEW_X, VIEW_Y, VIEW_W, VIEW_H, g);
			apdat_.Zsort(0);
			apdat_.DrawZSortObjects(g, 0);
			return true;
		}

		// The bar at the bottom: each side's troops by soldier type.
		public bool RenderGameScreenB(Graphics g, Offscreen offscreen)
		{
			int top = view_.GetGameHeight() - BOTTOM_INFO_BAR;
			g.SetColor(0, 0, 0);
			g.FillRect(0, top, view_.GetGameWidth(), BOTTOM_INFO_BAR);
			for (int side = 0; side < 2; side++) {
				int x = side == 0 ? 4 : view_.GetGameWidth() / 2 + 4;
				g.SetColor(255, 255, 255);
				g.DrawString(LF("10,,+1"), warLords_[side].fname_, x, top + 4);
				for (int t = 0; t < 4; t++) {
					int y = top + 22 + t * 18;
					g.DrawString(LF("10,,+1"), LordData.SOLDIERTYPENAMES[t], x, y);
					g.DrawString(LF("10,,+1"), soldierPower_[side][t].ToString(), x + 110, y, Graphics.HALIGN_RIGHT);
				}
			}
			return true;
		}

		// The offscreen's place on the screen: {x, y, w, h}.
		public int[] GameScreenLayout()
		{
			return new int[] { VIEW_X, VIEW_Y, VIEW_W, VIEW_H };
		}

		// The retreat: the war ends as a retreat and the village comes back to the world map.
		public void Retire()
		{
			// warResultLord_ must take warLord_ before warLord_ is cleared.
			warWinner_ = -99;
			apdat_.warResult_ = -99;
			apdat_.warResultLord_ = apdat_.warLord_;
			apdat_.warLord_ = -1;
			apdat_.frmGame_.initState_ = GameForm.STATE_WORLD;
			ChangeState(STATE_WAR_RESULT);
			fadeType_ = FADE_OUT;
			fadeFrame_ = 0;
		}

		// The road of the stage that covers x.
		private int[] GetRoad(int x)
		{
			int[][] roads = stage_.roadList_;
			for (int i = 0; i < roads.Length; i++) {
				// A road covers [start, start + length). An x past every road gets the last road.
				// An empty road list would throw.
				if (roads[i][1] <= x && x < roads[i][1] + roads[i][2]) return roads[i];
			}
			return roads[roads.Length - 1];
		}

		public int GetGroundAltitude(int x)
		{
			return stage_ == null ? 0 : apdat_.stageObjectData_[GetRoad(x)[0]].altitude_;
		}

		// The clock of the turn: from the morning, a third of the day's light a turn; the last is the night.
		private void SetWarTime(int turn)
		{
			timeMax_ = TURN_MAX;
			startDate_ = START_DATE;
			SetTime(turn);
		}

		// Each side in its ranks: the front soldier type nearest the middle of the field, lanes across the depth.
		private void ResetFormation()
		{
			// Ranks from the front: foot, horse, bow, gun.
			int[] typeOrder = { 0, 3, 1, 2 };
			for (int side = 0; side < 2; side++) {
				// Side 0 forms left of the middle and extends left; side 1 forms right and extends
				// right.
				int front = side == 0 ? stage_.distance_ / 2 - FIRST_POSITION : stage_.distance_ / 2 + FIRST_POSITION;
				int dir = side == 0 ? -1 : 1;
				int offset = 0;
				foreach (int type in typeOrder) {
					int n = 0;
					for (int i = 0; i < allFighters_.elementCount; i++) {
						Fighter f = (Fighter)allFighters_.elementData[i];
						if (f.type_ != side || f.soldierType_ != type) continue;
						// With 3 lanes, 7 fighters fill lanes 0,1,2,0,1,2,0 in columns
						// 0,0,0,1,1,1,2.
						int lane = n % stage_.lines_;
						int column = n / stage_.lines_;
						f.battleX_ = front + dir * (offset + column * SPACING_X);
						// Lanes are centered on their band: lane 0 at z 7, lane 1 at z 22.
						f.battleZ_ = lane * SPACING_Z + SPACING_Z / 2;
						f.x_ = f.battleX_;
						f.z_ = f.battleZ_;
						f.dir_ = side == 0 ? Fighter.DIR_RIGHT : Fighter.DIR_LEFT;
						if (f.partner_ != null && f.partner_.type_ == 2) {
							f.partner_.x_ = f.x_;
							f.partner_.z_ = f.z_;
							f.partner_.dir_ = f.dir_;
						}
						n++;
					}
					// Three columns move the next type back 3 * 18 + 18 = 72. A type with no
					// fighters leaves no gap.
					if (n > 0) offset += ((n + stage_.lines_ - 1) / stage_.lines_) * SPACING_X + SPACING_X;
				}
			}
		}

		// Each side's tactics by soldier type: the corps skills its living fighters have, and how many of each kind.
		private void UpdateTactics()
		{
			for (int side = 0; side < 2; side++) {
				for (int type = 0; type < 4; type++) {
					updateTactics_result.RemoveAllElements();
					main.AppData.ArrayInit(tacticsTable_[side][type], 0);
					for (int i = 0; i < allFighters_.elementCount; i++) {
						Fighter f = (Fighter)allFighters_.elementData[i];
						SkillData skill = f.GetSkill();
						if (f.type_ != side || f.soldierType_ != type || f.hp_ <= 0 || skill == null || !skill.Check(2)) continue;
						// The post-increment counts every fighter with a skill type, but lists
						// that skill's id only for the first one.
						if (tacticsTable_[side][type][skill.type_]++ == 0) updateTactics_result.AddElement(new java.lang.JInteger(skill.id_));
					}
					tacticsList_[side][type] = apdat_.IntegerVectorToIntAry(updateTactics_result);
					// If the list has shrunk, the current choice goes back to the first.
					if (tacticsCurrent_[side][type] >= tacticsList_[side][type].Length) tacticsCurrent_[side][type] = 0;
				}
			}
		}

		// The pets and mounts whose partner has fallen leave the field.
		private void ErasePet()
		{
			// Backwards, because RemoveFighter shortens the list.
			for (int i = allFighters_.elementCount - 1; i >= 0; i--) {
				Fighter f = (Fighter)allFighters_.elementData[i];
				if (f.type_ == 2 && (f.partner_ == null || f.partner_.hp_ <= 0)) RemoveFighter(f);
			}
		}

		private int GetGridZ(int z)
		{
			return main.AppData.Clamp(z, 0, warGrid_.Length - 1);
		}

		private Fighter GetFrontFighter(Fighter fighter, int range, int gridZFrom, int gridZTo)
		{
			return GetFrontFighter(fighter, range, gridZFrom, gridZTo, -1);
		}

		// The nearest fighter ahead of the fighter (the way it faces) within range, in the rows, of the type (-1 any).
		public Fighter GetFrontFighter(Fighter fighter, int range, int gridZFrom, int gridZTo, int type)
		{
			Fighter nearest = null;
			// best starts past range, so any fighter within range qualifies. When two are equally
			// near, the first one found is kept.
			float best = range + 1;
			for (int i = 0; i < allFighters_.elementCount; i++) {
				Fighter f = (Fighter)allFighters_.elementData[i];
				if (f == fighter || f.type_ == 2 || f.hp_ <= 0 || (type != -1 && f.type_ != type)) continue;
				if (f.gridYi_ < gridZFrom || f.gridYi_ > gridZTo) continue;
				float dx = (f.x_ - fighter.x_) * (fighter.dir_ == Fighter.DIR_RIGHT ? 1 : -1);
				if (dx <= 0 || dx > range || dx >= best) continue;
				best = dx;
				nearest = f;
			}
			return nearest;
		}

		private void AddCommandAttack(Fighter fighter, bool aim)
		{
			AddCommandAttack(fighter, aim, false);
		}

		// The attack that fits the fighter: a shot (aimed at its target, or a volley straight ahead), or a blow.
		private void AddCommandAttack(Fighter fighter, bool aim, bool melee)
		{
			int flight = fighter.GetFlightModel();
			if (melee || flight == -1) {
				fighter.AddCommandAttack(14, aim ? fighter.actTarget_ : -1, -1);
			} else {
				fighter.AddCommandAttack(13, aim ? fighter.actTarget_ : -1, flight);
			}
		}

		// A fighter took damage: its side's soldiers of its type fall with their strength.
		public void OnDamage(Fighter fighter, int damage, bool critical)
		{
			// Pets and mounts under a rider count in no troop.
			if (fighter.type_ == 2 || fighter.CheckRideOn()) return;
			int side = fighter.type_;
			int type = fighter.soldierType_;
			soldierHp_[side][type] = main.AppData.ClampMin(soldierHp_[side][type] - damage, 0);
			int begin = soldierHpBegin_[side][type];
			// The long keeps max × hp from overflowing. Max 50, starting hp 400 and hp 13 give
			// (650 + 399) / 400 = 2.
			soldierPower_[side][type] = begin <= 0 ? 0 : (int)(((long)soldierPowerMax_[side][type] * soldierHp_[side][type] + begin - 1) / begin);	//	rounded up: 0 only when the strength is gone
			// With no living fighter of the type, the troop shows 0 even if hp is left.
			if (CountLiving(side, type) == 0) soldierPower_[side][type] = 0;
			soldierDamage_[side][type] += damage;
			soldierDamageFrame_[side][type] = 0;
			warDamage_[side] += damage;
			AddEffectDamagePoint((int)fighter.x_, (int)fighter.h_ + 30, (int)fighter.z_, damage, critical);
		}

		// The side's fighters of the type still standing.
		private int CountLiving(int side, int type)
		{
			int n = 0;
			for (int i = 0; i < allFighters_.elementCount; i++) {
				Fighter f = (Fighter)allFighters_.elementData[i];
				if (f.type_ == side && f.soldierType_ == type && f.hp_ > 0) n++;
			}
			return n;
		}
	}
}
