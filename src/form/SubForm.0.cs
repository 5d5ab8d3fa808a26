using bririlin.unity.form;
using bririlin.unity.ui;

namespace form
{
	// The first part of SubForm: the dialogs and menus that stand over the other forms.
	public partial class SubForm : MyFormBase
	{
		public const string BUTTONSTR_HAI_IIE = "はい\tいいえ";

		public int type_;
		public int x_;
		public int y_;
		public int frame_;
		public int loopCounter_;
		public int result_ = -1;
		public int select_;
		public int value1_;
		public int arg1_;
		public int dialogId_;
		public int humanCharaIndex_ = -1;
		public int wait_;
		public long touchInvalidTime_;
		public string message_;
		public string[] textAry_;
		public string[] selectButtons_;
		public int[] list1_;

		public SubForm(int type)
			: base(5)
		{
			type_ = type;
		}

		public SubForm(int type, int x, int y)
			: this(type)
		{
			x_ = x;
			y_ = y;
		}

		// A message with an OK button.
		public static SubForm MakeDialog(string message)
		{
			return MakeDialog(message, "OK", 0);
		}

		// A message with its buttons (tab-separated); select is the button chosen at first.
		public static SubForm MakeDialog(string message, string buttons, int select)
		{
			SubForm f = new SubForm(1);
			f.message_ = message;
			f.selectButtons_ = buttons.Split('\t');
			f.select_ = select;
			return f;
		}

		public override bool Init()
		{
			base.Init();
			frame_ = 0;
			result_ = -1;
			return true;
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);
			frame_++;
			if (type_ == 1) {
				DrawDialog(g);
			}
		}

		// The message and its buttons, the chosen one highlighted.
		private void DrawDialog(Graphics g)
		{
			string[] lines = message_.Replace("<br>", "\n").Split('\n');
			int h = 24 + lines.Length * 14 + 24;
			int[] wnd = apdat_.DrawWindow(g, 200, h, 0, null);
			int y = wnd[WNDRET_BOX_TOP] + 10;
			g.SetColor(30, 30, 30);
			foreach (string line in lines) {
				g.DrawString(LF("10,,+1"), line, 120, y, Graphics.HALIGN_CENTER);
				y += 14;
			}
			y += 8;
			int w = 200 / selectButtons_.Length;
			for (int i = 0; i < selectButtons_.Length; i++) {
				int cx = wnd[WNDRET_BOX_LEFT] + w * i + w / 2;
				if (i == select_) {
					g.SetColor(main.AppData.SELECT_TEXT);
				} else {
					g.SetColor(0, 0, 0);
				}
				g.DrawString(LF("10,,+1"), selectButtons_[i], cx, y, Graphics.HALIGN_CENTER);
				surface.GameView.AddTouch(g, 2, cx - w / 2, y - 4, w, 20, 0x20000 | i);
			}
		}

		// Menus and popups: forms that a menu's choice closes together.
		public bool IsMenu()
		{
			return type_ == 2 || type_ == 3 || type_ == 4 || type_ == 5 || type_ == 6 || type_ == 16;
		}

		public override int GetTouchValue(int tag, int index)
		{
			if ((tag & 0xFFFF0000) == 0x20000) return select_;
			return base.GetTouchValue(tag, index);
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
