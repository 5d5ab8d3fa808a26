/*
 * Moves one villager or traveller over the map. Control picks a goal only when the person is idle,
 * with no path left and no wait. GoTo asks Map.FindPath for the chips to walk, and Update steps
 * toward them each frame, calling EnterBuilding on reaching the target. A stay inside lasts STAY
 * frames of wait_; after that Control leaves the building and chooses again. Travellers visit up
 * to two buildings, then walk to the entrance, after which Update returns false. Residents go
 * between their work and their house.
 */
using System.Collections.Generic;

namespace game
{
	// What a traveller bought: {building id, item id, money}.
	public class BuyLog : List<int[]>
	{
		public int Size()
		{
			return Count;
		}

		public int[] ElementAt(int i)
		{
			return this[i];
		}
	}

	// A person walking the village's roads: a resident going between home and work,
	// or a traveller who comes in, visits the shops and pays, and leaves.
	public partial class Human
	{
		public const int KIND_RESIDENT = 0;
		public const int KIND_TRAVELER = 1;

		/// <summary>
		/// GoTo sets STATE_WALK, entering sets STATE_INSIDE and leaving sets STATE_OUT. A traveller
		/// bound for the entrance keeps STATE_LEAVE until its next idle Control makes it
		/// STATE_GONE. Visible hides only INSIDE and GONE.
		/// </summary>
		public const int STATE_WALK = 0;
		public const int STATE_LEAVE = 1;
		public const int STATE_INSIDE = 2;
		public const int STATE_GONE = 4;
		public const int STATE_OUT = 5;

		/// <summary>
		/// Pixels per Update call. One chip step is 30 across and 15 down, about 33.5 px, so it
		/// takes eight 4 px steps and then a snap on the ninth call.
		/// </summary>
		public const float SPEED = 4f;
		public const int STAY = 30;					//	施設にいるフレーム

		public int characterIndex_;
		public int kind_;
		public Building house_;
		public Building workshop_;
		public BuyLog buyLog_ = new BuyLog();
		public int state_;
		public float x_;
		public float y_;
		public int h_;
		public bool draw_;
		public int drawX_;
		public int drawY_;
		public int headCenterX_;
		public int headTopY_;
		public int flag_;
		public int paintNum_;
		public int[][] paintInfo_ = { new int[9], new int[9], new int[9] };
		public MapChip chip_;
		public int wait_;
		public int visits_;
		private Building target_;
		private Building last_;				//	最後にいた建物
		private List<MapChip> path_ = new List<MapChip>();
		private readonly List<int[]> queue_ = new List<int[]>();
		private readonly List<int[]> scripts_ = new List<int[]>();

		public Human(int characterIndex, int kind)
		{
			characterIndex_ = characterIndex;
			kind_ = kind;
		}

		public data.Character GetCharacter()
		{
			return main.AppData.GetInstance().characters_[characterIndex_];
		}

		public bool Check(int bit)
		{
			return (flag_ & bit) != 0;
		}

		public int GetHeight()
		{
			return 20;
		}

		public bool Visible()
		{
			return state_ != STATE_INSIDE && state_ != STATE_GONE;
		}

		public void PlaceAt(MapChip chip)
		{
			chip_ = chip;
			x_ = chip.GetDrawX() + MapChip.W / 2;
			y_ = chip.GetDrawY() + MapChip.H / 2;
		}

		public void SetWorkshop(Building building)
		{
			workshop_ = building;
		}

		public void ClearQueue()
		{
			queue_.Clear();
			path_.Clear();
		}

		public void ClearScript()
		{
			scripts_.Clear();
		}

		public const int SCRIPT_WALK_IN = 23;	//	里にやって来る

		// Walks in from where it stands to its house, then lives there.
		public void WalkIn(Map map)
		{
			// Added before GoTo, because GoTo removes it again at once when no path is found.
			scripts_.Add(new int[] { SCRIPT_WALK_IN });
			if (house_ != null) GoTo(map, house_.mapchip_, house_);
		}

		public int[] GetFirstScript()
		{
			return scripts_.Count == 0 ? null : scripts_[0];
		}

		// The index of the first script of the kind, -1 when there is none.
		public int SearchScript(int kind)
		{
			return scripts_.FindIndex(s => s[0] == kind);
		}

		// Decides where to go next when it has nothing to do.
		public void Control(int index)
		{
			if (state_ == STATE_GONE || path_.Count > 0 || wait_ > 0) return;
			main.AppData apdat = main.AppData.GetInstance();
			Map map = apdat.map_;
			if (state_ == STATE_INSIDE) {
				LeaveBuilding(apdat);
				return;
			}
			if (kind_ == KIND_TRAVELER) {
				if (state_ == STATE_LEAVE) {
					state_ = STATE_GONE;
					return;
				}
				// visits_ rises in EnterBuilding, so after the second visit the traveller heads
				// for the exit.
				Building next = visits_ < 2 ? map.ChooseVisit(chip_) : null;
				if (next == null) {
					GoTo(map, map.GetEntrance(), null);
					state_ = STATE_LEAVE;
				} else {
					GoTo(map, next.mapchip_, next);
				}
				return;
			}
			Building work = workshop_ ?? map.ChooseWork(chip_);
			// When the last stay was at the house, or there was none yet, the goal is work,
			// falling back to the house. After anywhere else the goal is the house, so a resident
			// with a field shuttles between the two.
			Building goal = last_ == house_ || last_ == null ? (work ?? house_) : house_;
			if (goal == null) return;
			// FindPath returns no path when start and goal are the same chip, so a goal already
			// underfoot is entered directly.
			if (goal.mapchip_ == chip_) {
				target_ = goal;
				EnterBuilding(apdat);
				return;
			}
			GoTo(map, goal.mapchip_, goal);
		}

		private void GoTo(Map map, MapChip goal, Building target)
		{
			path_ = map.FindPath(chip_, goal);
			target_ = target;
			if (path_.Count == 0) scripts_.RemoveAll(s => s[0] == SCRIPT_WALK_IN);
			// No way there: the target is dropped and the person waits STAY frames. Control
			// decides again once the wait is over.
			if (path_.Count == 0 && goal != chip_) {
				target_ = null;
				wait_ = STAY;
			}
			if (state_ != STATE_LEAVE) state_ = STATE_WALK;
		}

		// In the building it came for: a traveller pays, a villager works.
		private void EnterBuilding(main.AppData apdat)
		{
			state_ = STATE_INSIDE;
			last_ = target_;
			wait_ = STAY;
			if (kind_ == KIND_TRAVELER) {
				visits_++;
				int money = target_.Visit(this);
				if (money > 0) {
					apdat.AddMoney(money, 0);
					// The sale item is logged only when the payment exceeds the visit price;
					// otherwise -1 records a visit alone.
					buyLog_.Add(new int[] { target_.id_, money > target_.model_.visitPrice_ ? target_.saleItem_ : -1, money });
				}
			} else if (target_ != house_) {
				workshop_ = target_;
				if (target_.human_ == null) target_.human_ = this;
			}
		}

		private void LeaveBuilding(main.AppData apdat)
		{
			state_ = STATE_OUT;
			// Frees only a workplace this person holds; the house keeps its resident link.
			if (target_ != null && target_.human_ == this && target_ != house_) target_.human_ = null;
			target_ = null;
		}

		// One step along the path; false when the person has left the village.
		public bool Update(int frame)
		{
			if (state_ == STATE_GONE) return false;
			if (wait_ > 0) {
				wait_--;
				return true;
			}
			if (path_.Count == 0) return true;
			MapChip next = path_[0];
			float tx = next.GetDrawX() + MapChip.W / 2;
			float ty = next.GetDrawY() + MapChip.H / 2;
			float dx = tx - x_;
			float dy = ty - y_;
			float r = (float)System.Math.Sqrt(dx * dx + dy * dy);
			if (r <= SPEED) {
				x_ = tx;
				y_ = ty;
				chip_ = next;
				path_.RemoveAt(0);
				if (path_.Count == 0) scripts_.RemoveAll(s => s[0] == SCRIPT_WALK_IN);
				if (path_.Count == 0 && target_ != null) EnterBuilding(main.AppData.GetInstance());
			} else {
				x_ += dx / r * SPEED;
				y_ += dy / r * SPEED;
			}
			return true;
		}

		public void RecordPosition()
		{
			draw_ = Visible();
		}

		public void UpdatePaintInfo(int offX, int offY)
		{
			drawX_ = (int)x_ + offX;
			drawY_ = (int)y_ - h_ + offY;
			paintNum_ = 0;
			if (!Visible()) return;
			int[] p = paintInfo_[paintNum_++];
			p[0] = 0;
			p[1] = -1;
			p[2] = ((int)y_) * 100 + 50;
			p[3] = 4;
			p[4] = main.AppData.GetInstance().GetBodyFrame(GetCharacter(), 0, (int)(x_ + y_), false, 0);
			p[5] = drawX_;
			p[6] = drawY_;
			p[8] = characterIndex_;
		}
	}
}
