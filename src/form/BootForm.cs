using bririlin.unity.ui;

namespace form
{
	// The form the app starts on: it leads to the title.
	public class BootForm : MyFormBase
	{
		public BootForm()
			: base(0)
		{
		}

		public override bool Init()
		{
			base.Init();
			canvas_.SetBackground(Graphics.GetColorOfRGB(0, 0, 0));
			SetSoftLabel("", "");
			return true;
		}

		public override bool Update()
		{
			base.Update();
			return formMan_.ChangeCurrentForm(apdat_.frmTitle_, false);
		}
	}
}
