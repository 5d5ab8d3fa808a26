/*
 * Each fighter works through script_, a queue of int-array commands whose [0] is a CMD_ code.
 * Update runs once a frame and carries out the commands at the head that finish at once. It stops
 * at a wait that is still counting, at a move, or at a war command that is still going on. Move is
 * called on its own; it steps toward the move command's point and removes that command on arrival.
 * UpdatePaintInfo then turns the position, state and frame into rows of paintInfo_, and the status
 * comes from the AppData character that chara_ indexes.
 */
using bririlin.unity.util;

namespace battle
{
	// A person on the battle field (and in the title's parade): a queue of commands, movement and its paint info.
	public partial class Fighter
	{
		public const int STATE_STAND = 0;
		public const int STATE_RUN = 1;
		public const int STATE_HIDE = 2;

		//	コマンド
		public const int CMD_MOVE = 0;
		public const int CMD_STATE = 1;
		public const int CMD_APPEAR = 2;
		public const int CMD_ROTATE = 3;
		public const int CMD_WAIT = 4;
		public const int CMD_DRAW = 5;
		public const int CMD_PUT = 6;
		public const int CMD_ATTACK = 7;
		public const int CMD_RELOAD = 8;
		public const int CMD_DAMAGE = 9;
		public const int CMD_GUARD = 10;
		public const int CMD_CHANT = 11;
		public const int CMD_HEAL = 12;
		public const int CMD_CHARGE = 20;

		public const int DIR_RIGHT = 1;
		public const int DIR_LEFT = 3;

		/// <summary>
		/// UpdatePaintInfo writes at most three rows (shadow, body and the appearing smoke), and
		/// paintNum_ counts how many are in use.
		/// </summary>
		public const int PAINT_MAX = 4;
		public const int SEB_BODY = 4;
		public const int SEB_SHADOW = 2;
		public const int SEB_SMOKE = 12;

		public int type_;				//	0=味方,1=敵,2=ペット・馬
		public int id_;
		public int chara_;				//	キャラの番号
		public float x_;
		public float z_;
		public float h_;
		public float vx_;
		public float vh_;
		public float maxSpeed_ = 4f;
		public float speed_ = 1f;
		public float moveSpeed_;
		public int flag_;				//	1=構え,2=参戦,8=タイトル
		public int state_;
		public int frame_;
		public int dir_ = DIR_RIGHT;
		public int appear_;				//	出現の煙の残りフレーム
		public int hp_;
		public int gridXi_;
		public int gridYi_;
		public int soldierType_;
		public int specialEquipNum_;
		public int posture_;			//	0=立ち,1=構え,2=騎乗
		public bool counterAttack_;
		public int actType_ = -1;
		public int actSkill_ = -1;
		public int actTarget_ = -1;
		public bool check_;
		public bool skillUsing_;
		public int warOffense_;
		public int warOffenseMax_;
		public float battleX_;
		public float battleZ_;
		public bool draw_ = true;
		public bool warMode_;
		public int flagNo_;				//	旗の番号
		public Fighter partner_;		//	乗っている動物、乗り手
		public int fukidashiNo_ = -1;
		public int fukidashiTime_;
		public int fukidashiDelay_;
		public int paintX_;
		public int paintY_;
		public int paintNum_;
		public int[][] paintInfo_;
		public FastVector script_ = new FastVector();

		/// <summary>
		/// chara_ must be set before the soldier type and the hp are read, since both reads go
		/// through GetCharacter.
		/// </summary>
		public Fighter(int type, int charaIndex)
		{
			type_ = type;
			chara_ = charaIndex;
			soldierType_ = GetCharacter().GetSoldierType();
			hp_ = GetCharacter().GetStatus(0);
			paintInfo_ = new int[PAINT_MAX][];
			for (int i = 0; i < PAINT_MAX; i++) {
				paintInfo_[i] = new int[9];
			}
		}

		public data.Character GetCharacter()
		{
			return main.AppData.GetInstance().characters_[chara_];
		}

		public bool Check(int bit)
		{
			return (flag_ & bit) != 0;
		}

		/// <summary>
		/// Resetting frame_ restarts the animation cycle that UpdatePaintInfo derives from it.
		/// </summary>
		public void ChangeState(int state)
		{
			state_ = state;
			frame_ = 0;
		}

		//------------------------------------------------------------------
		//	コマンド
		private void AddCommand(params int[] command)
		{
			script_.AddElement(command);
		}

		public void AddCommandWait(int frames)
		{
			AddCommand(CMD_WAIT, frames);
		}

		public void AddCommandState(int state)
		{
			AddCommand(CMD_STATE, state);
		}

		public void AddCommandAppear()
		{
			AddCommand(CMD_APPEAR);
		}

		public void AddCommandMove(int x, int z)
		{
			AddCommandMove(x, z, 0);
		}

		public void AddCommandMove(int x, int z, int mode)
		{
			AddCommand(CMD_MOVE, x, z, mode);
		}

		public int[] GetFirstScript()
		{
			return script_.elementCount == 0 ? null : (int[])script_.elementData[0];
		}

		// The index of the first command with the code, -1 when there is none.
		public int SearchScript(int code)
		{
			for (int i = 0; i < script_.elementCount; i++) {
				if (((int[])script_.elementData[i])[0] == code) return i;
			}
			return -1;
		}

		public void ClearScript()
		{
			script_.RemoveAllElements();
		}

		// Runs the commands at the head of the queue that finish at once, and counts down a wait.
		// False when the fighter is gone: it has fallen (and flies off the field, pop_).
		public bool Update()
		{
			frame_++;
			// A fallen fighter in war mode joins the war's pop_ only once, because the IndexOf
			// check keeps duplicates out, and Update returns false on every later frame.
			if (hp_ <= 0 && warMode_) {
				form.ActionForm war = main.AppData.GetInstance().frmAction_;
				if (war.pop_.IndexOf(this) == -1) war.pop_.AddElement(this);
				return false;
			}
			if (appear_ > 0) appear_--;
			// Example: with [WAIT 3, APPEAR] queued, the wait goes to 2 and then 1 on two frames;
			// on the third it reaches 0, is removed, and APPEAR runs in that same frame.
			while (script_.elementCount > 0) {
				int[] c = (int[])script_.elementData[0];
				switch (c[0]) {
				case CMD_WAIT:
					if (--c[1] > 0) return true;
					break;
				case CMD_STATE:
					ChangeState(c[1]);
					break;
				case CMD_APPEAR:
					if (state_ == STATE_HIDE) ChangeState(STATE_STAND);
					appear_ = 8;
					break;
				case CMD_MOVE:
					// The move stays at the head of the queue, and Move removes it once the
					// fighter arrives.
					if (state_ != STATE_RUN) ChangeState(STATE_RUN);
					return true;
				default:
					// A war command that returns false stays at the head and runs again next
					// frame.
					if (!UpdateCommand(c)) return true;
					break;
				}
				script_.RemoveElementAt(0);
			}
			return true;
		}

		// Steps toward the target of a move command: speeding up by speed_ a frame up to maxSpeed_.
		public bool Move()
		{
			int[] c = GetFirstScript();
			if (c == null || c[0] != CMD_MOVE) {
				moveSpeed_ = 0;
				vx_ = 0;
				return true;
			}
			float dx = c[1] - x_;
			float dz = c[2] - z_;
			float r = (float)System.Math.Sqrt(dx * dx + dz * dz);
			// The speed ramps up each frame; with speed_ 1 and maxSpeed_ 4 the steps are 1, 2, 3,
			// 4, 4.
			moveSpeed_ = System.Math.Min(moveSpeed_ + speed_, maxSpeed_);
			if (dx != 0) dir_ = dx > 0 ? DIR_RIGHT : DIR_LEFT;
			// When the remaining distance fits within one step, the fighter lands exactly on the
			// point instead of overshooting it.
			if (r <= moveSpeed_) {
				vx_ = dx;
				x_ = c[1];
				z_ = c[2];
				script_.RemoveElementAt(0);
				ChangeState(STATE_STAND);
				return true;
			}
			// The unit direction is scaled by the current speed, so a diagonal step is no longer
			// than a straight one.
			vx_ = dx / r * moveSpeed_;
			x_ += vx_;
			z_ += dz / r * moveSpeed_;
			return true;
		}

		// What to draw, moved by (offX, offY): [type, id (-1 = auto), depth, seb, frame, x, y, 0, image].
		public void UpdatePaintInfo(int offX, int offY)
		{
			paintNum_ = 0;
			if (state_ == STATE_HIDE) return;
			int sx = (int)x_ + offX;
			// A larger z draws higher on the screen, while paintX_ and paintY_ keep the position
			// without the offset.
			int sy = offY - (int)z_;
			paintX_ = (int)x_;
			paintY_ = -(int)z_ - (int)h_;
			// The shadow sorts one below the body and the smoke one above it, at a depth derived
			// from z.
			int depth = (int)(-z_ * 10);
			SetPaint(0, depth - 1, SEB_SHADOW, 0, sx, sy);
			// Running cycles frames 2 to 5, changing every two frames, and standing alternates 0
			// and 1 every eight frames; facing left adds 8.
			int bodyFrame = state_ == STATE_RUN ? 2 + frame_ / 2 % 4 : frame_ / 8 % 2;
			SetPaint(0, depth, SEB_BODY, (dir_ == DIR_RIGHT ? 0 : 8) + bodyFrame, sx, sy - (int)h_);
			// The smoke frame is 8 - appear_, so it advances as appear_ counts down.
			if (appear_ > 0) SetPaint(1, depth + 1, SEB_SMOKE, 8 - appear_, sx, sy - 8);
		}

		private void SetPaint(int type, int depth, int seb, int frame, int x, int y)
		{
			// Rows are reused and overwritten on each call, since paintNum_ restarts at 0 in
			// UpdatePaintInfo.
			int[] p = paintInfo_[paintNum_++];
			p[0] = type;
			p[1] = -1;
			p[2] = depth;
			p[3] = seb;
			p[4] = frame;
			p[5] = x;
			p[6] = y;
			p[7] = 0;
			p[8] = chara_;
		}

		public void Dispose()
		{
			ClearScript();
			paintNum_ = 0;
		}
	}
}
