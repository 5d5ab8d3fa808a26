namespace form
{
	// The first part of GameForm: the village and the world map.
	public partial class GameForm : MyFormBase
	{
		public GameForm()
			: base(2)
		{
		}

		public void ResetOffscreen()
		{
			// TODO(#4): the village's offscreens
		}
	}
}
