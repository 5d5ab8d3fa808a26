namespace form
{
	// The first part of ActionForm: the battle screen.
	public partial class ActionForm : MyFormBase
	{
		internal ActionForm()
			: base(3)
		{
		}

		public data.LordData lord_;

		public void Retire()
		{
			// TODO(#7): the retreat
		}

		// Whether this battle frame may skip drawing (the low fps setting).
		public bool CheckFrameSkip()
		{
			return false;	// TODO(#7)
		}
	}
}
