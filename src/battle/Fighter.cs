using System.Collections.Generic;

namespace battle
{
	// A person on the battle field (and in the title's parade): a queue of commands, movement and its paint info.
	public partial class Fighter
	{
		public const int STATE_STAND = 0;
		public const int STATE_RUN = 1;
		public const int STATE_HIDE = 2;

		public const int CMD_WAIT = 0;
		public const int CMD_STATE = 1;
		public const int CMD_APPEAR = 2;
		public const int CMD_MOVE = 3;

		public const int PAINT_MAX = 4;
		public const int SEB_BODY = 4;
		public const int SEB_SHADOW = 2;
		public const int SEB_SMOKE = 12;

		public int side_;				//	0=味方,1=敵,2=ペット
		public int charaIndex_;
		public data.Character chara_;
		public float x_;
		public float z_;
		public float h_;
		public float maxSpeed_ = 4f;
		public float speed_ = 1f;
		public float moveSpeed_;
		public int flag_;
		public int state_;
		public int frame_;
		public int dir_ = 1;			//	1=右,-1=左
		public int appear_;				//	出現の煙の残りフレーム
		public int flagNo_;				//	旗の番号
		public Fighter partner_;		//	乗っている動物、乗り手
		public int posture_;			//	2=騎乗
		public int soldierType_;
		public bool warMode_;
		public int paintNum_;
		public int[][] paintInfo_;
		private readonly List<int[]> commands_ = new List<int[]>();

		public Fighter(int side, int charaIndex)
		{
			side_ = side;
			charaIndex_ = charaIndex;
			chara_ = main.AppData.GetInstance().characters_[charaIndex];
			soldierType_ = chara_.GetSoldierType();
			paintInfo_ = new int[PAINT_MAX][];
			for (int i = 0; i < PAINT_MAX; i++) {
				paintInfo_[i] = new int[9];
			}
		}

		public data.Character GetCharacter()
		{
			return chara_;
		}

		public void ChangeState(int state)
		{
			state_ = state;
			frame_ = 0;
		}

		public void AddCommandWait(int frames)
		{
			commands_.Add(new int[] { CMD_WAIT, frames });
		}

		public void AddCommandState(int state)
		{
			commands_.Add(new int[] { CMD_STATE, state });
		}

		public void AddCommandAppear()
		{
			commands_.Add(new int[] { CMD_APPEAR });
		}

		public void AddCommandMove(int x, int z)
		{
			commands_.Add(new int[] { CMD_MOVE, x, z });
		}

		public int GetCommandCount()
		{
			return commands_.Count;
		}

		// Runs the commands at the head of the queue that finish at once, and counts down a wait.
		public void Update()
		{
			frame_++;
			if (appear_ > 0) appear_--;
			while (commands_.Count > 0) {
				int[] c = commands_[0];
				switch (c[0]) {
				case CMD_WAIT:
					if (--c[1] > 0) return;
					break;
				case CMD_STATE:
					ChangeState(c[1]);
					break;
				case CMD_APPEAR:
					if (state_ == STATE_HIDE) ChangeState(STATE_STAND);
					appear_ = 8;
					break;
				case CMD_MOVE:
					if (state_ != STATE_RUN) ChangeState(STATE_RUN);
					return;
				}
				commands_.RemoveAt(0);
			}
		}

		// Steps toward the target of a move command: speeding up by speed_ a frame up to maxSpeed_.
		public void Move()
		{
			if (commands_.Count == 0 || commands_[0][0] != CMD_MOVE) {
				moveSpeed_ = 0;
				return;
			}
			int[] c = commands_[0];
			float dx = c[1] - x_;
			float dz = c[2] - z_;
			float r = (float)System.Math.Sqrt(dx * dx + dz * dz);
			moveSpeed_ = System.Math.Min(moveSpeed_ + speed_, maxSpeed_);
			if (dx != 0) dir_ = dx > 0 ? 1 : -1;
			if (r <= moveSpeed_) {
				x_ = c[1];
				z_ = c[2];
				commands_.RemoveAt(0);
				ChangeState(STATE_STAND);
				return;
			}
			x_ += dx / r * moveSpeed_;
			z_ += dz / r * moveSpeed_;
		}

		// What to draw, moved by (offX, offY): [type, id (-1 = auto), depth, seb, frame, x, y, 0, image].
		public void UpdatePaintInfo(int offX, int offY)
		{
			paintNum_ = 0;
			if (state_ == STATE_HIDE) return;
			int sx = (int)x_ + offX;
			int sy = offY - (int)z_;
			int depth = (int)(-z_ * 10);
			SetPaint(0, depth - 1, SEB_SHADOW, 0, sx, sy);
			int bodyFrame = state_ == STATE_RUN ? 2 + frame_ / 2 % 4 : frame_ / 8 % 2;
			SetPaint(0, depth, SEB_BODY, (dir_ == 1 ? 0 : 8) + bodyFrame, sx, sy - (int)h_);
			if (appear_ > 0) SetPaint(1, depth + 1, SEB_SMOKE, 8 - appear_, sx, sy - 8);
		}

		private void SetPaint(int type, int depth, int seb, int frame, int x, int y)
		{
			int[] p = paintInfo_[paintNum_++];
			p[0] = type;
			p[1] = -1;
			p[2] = depth;
			p[3] = seb;
			p[4] = frame;
			p[5] = x;
			p[6] = y;
			p[7] = 0;
			p[8] = charaIndex_;
		}

		public void Dispose()
		{
			commands_.Clear();
			paintNum_ = 0;
		}
	}
}
