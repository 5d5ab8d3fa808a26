using bririlin.unity.graphics;
using bririlin.unity.ui;
using battle;

namespace form
{
	// The missing half of ActionForm: the battle screen's frame, its drawing and the war's helpers.
	public partial class ActionForm : MyFormBase
	{
		// Whether this battle frame may skip drawing (the low fps setting).
		public bool CheckFrameSkip()
		{
			return frameSkip_;
		}

		public void Retire()
		{
			warWinner_ = -99;	// TODO(#7): the retreat
		}

		public bool RenderGameScreen(Graphics g, Offscreen offscreen)
		{
			return true;	// TODO(#7): the battle field
		}

		public bool RenderGameScreenB(Graphics g, Offscreen offscreen)
		{
			return true;	// TODO(#7): the bar at the bottom
		}

		// The offscreen's place on the screen: {x, y, w, h}.
		public int[] GameScreenLayout()
		{
			return new int[] { 0, 0, view_.GetGameWidth(), view_.GetGameHeight() };
		}

		// The road of the stage that covers x.
		private int[] GetRoad(int x)
		{
			int[][] roads = stage_.roadList_;
			for (int i = 0; i < roads.Length; i++) {
				if (roads[i][1] <= x && x < roads[i][1] + roads[i][2]) return roads[i];
			}
			return roads[roads.Length - 1];
		}

		private void SetWarTime(int turn)
		{
			// TODO(#7): the battle's clock for the turn
		}

		private void ResetFormation()
		{
			// TODO(#7): the fighters on their places
		}

		private void UpdateTactics()
		{
			// TODO(#7): the tactics of each side
		}

		private void ErasePet()
		{
			// TODO(#7): the pets and mounts leave
		}

		private int GetGridZ(int z)
		{
			return main.AppData.Clamp(z, 0, warGrid_.Length - 1);
		}

		private Fighter GetFrontFighter(Fighter fighter, int range, int gridZFrom, int gridZTo)
		{
			return GetFrontFighter(fighter, range, gridZFrom, gridZTo, -1);
		}

		private Fighter GetFrontFighter(Fighter fighter, int range, int gridZFrom, int gridZTo, int type)
		{
			return null;	// TODO(#7): the nearest fighter ahead
		}

		private void AddCommandAttack(Fighter fighter, bool aim)
		{
			AddCommandAttack(fighter, aim, false);
		}

		private void AddCommandAttack(Fighter fighter, bool aim, bool melee)
		{
			// TODO(#7): the attack that fits the fighter's arms
		}
	}
}
