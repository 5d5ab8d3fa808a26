/*
 * Starts the app and sends it on to the title form. On every later Init of the same object it
 * instead shows a language choice, which is stored in apdat_ and the system save before going on
 * to the title. The choice can be moved with the keys or by touch, through the tag that each touch
 * area carries.
 */
using bririlin.unity.ui;

namespace form
{
	// The form the app starts on: it leads to the title. Opened again from the title's language button,
	// it asks for the language first.
	public class BootForm : MyFormBase
	{
		public static readonly string[] LANGUAGES = { "日本語", "English" };
		private bool booted_;
		private bool choosing_;
		private int select_;

		public BootForm()
			: base(0)
		{
		}

		public override bool Init()
		{
			base.Init();
			canvas_.SetBackground(Graphics.GetColorOfRGB(0, 0, 0));
			// The first Init sees booted_ as false and skips the choice; any later Init asks for
			// the language.
			choosing_ = booted_;
			booted_ = true;
			select_ = apdat_.language_;
			SetSoftLabel("", "");
			return true;
		}

		public override bool Update()
		{
			base.Update();
			if (!choosing_) return formMan_.ChangeCurrentForm(apdat_.frmTitle_, false);
			// Up and down both step to the next language and wrap round, so with two languages
			// each press switches.
			if (canvas_.CheckKeyRepeat(Key.UP) || canvas_.CheckKeyRepeat(Key.DOWN)) select_ = (select_ + 1) % LANGUAGES.Length;
			if (canvas_.CheckKeyPulse(Key.SELECT)) {
				apdat_.language_ = select_;
				apdat_.sysSave_.ints[main.AppData.SYSINT_LANGUAGE] = select_;
				apdat_.SaveSystem();
				return formMan_.ChangeCurrentForm(apdat_.frmTitle_, false);
			}
			return true;
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);
			if (!choosing_) return;
			int[] wnd = apdat_.DrawWindow(g, 160, 90, 0, "Language");
			for (int i = 0; i < LANGUAGES.Length; i++) {
				int y = wnd[WNDRET_BOX_TOP] + 30 + i * 24;
				g.SetColor(i == select_ ? apdat_.COLOR_SELECT_TEXT : 0);
				g.DrawString(LF("10,,+1"), LANGUAGES[i], 120, y, Graphics.HALIGN_CENTER);
				// The high half, 0x20000, marks a language area and the low half holds its index.
				surface.GameView.AddTouch(g, 2, 60, y - 4, 120, 20, 0x20000 | i);
			}
		}

		public override int GetTouchValue(int tag, int index)
		{
			// For a language tag the current choice is reported; other tags go to the base form.
			return (tag & 0xFFFF0000) == 0x20000 ? select_ : base.GetTouchValue(tag, index);
		}

		public override void SetTouchValue(int tag, int value)
		{
			if ((tag & 0xFFFF0000) == 0x20000) {
				select_ = value;
				return;
			}
			base.SetTouchValue(tag, value);
		}
	}
}
