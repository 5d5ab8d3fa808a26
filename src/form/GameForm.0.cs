namespace form
{
	// The first part of GameForm: the village and the world map.
	public partial class GameForm : MyFormBase
	{
		public int state_;
		public int buildEffectWait_;

		public GameForm()
			: base(2)
		{
		}

		public void ChangeState(int state)
		{
			state_ = state;	// TODO(#4): what each state sets up
		}

		// The world map's states.
		public bool CheckWorldMode()
		{
			return 6 <= state_ && state_ <= 10;
		}

		public void ResetOffscreen()
		{
			// TODO(#4): the village's offscreens
		}

		public void ResetOffscreenWorld()
		{
			// TODO(#6): the world's offscreens
		}

		public bool BuildMode(int modelId, bool fromMenu)
		{
			return false;	// TODO(#4): placing a facility
		}

		public bool DestructMode()
		{
			return false;	// TODO(#4): demolishing
		}

		public bool ReplaceMode(game.Building building)
		{
			return false;	// TODO(#4): moving a building
		}

		public void AddCommandFade(int fade)
		{
			// TODO(#4): the village's script
		}

		public void AddCommandChangeForm(int formId)
		{
			// TODO(#4): the village's script
		}

		public void OpenTerritory(int territoryId)
		{
			// TODO(#6): a territory joins the village
		}

		public void AppearNewVillager(data.Character chara)
		{
			// TODO(#4): a villager walks in
		}

		public void StartCatch(game.Human human)
		{
			// TODO(#4): the camera follows
		}

		public void StartCatch(game.MapChip chip)
		{
			// TODO(#4): the camera goes to the chip
		}
	}
}
