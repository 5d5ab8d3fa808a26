using bririlin.unity.form;
using bririlin.unity.ui;

namespace form
{
	// The base of the game's forms: the shared objects, the form stack, text and the soft labels.
	public class MyFormBase : FormBase
	{
		public const int WNDRET_BOX_LEFT = 0;
		public const int WNDRET_BOX_TOP = 1;
		public const int WNDRET_BOX_RIGHT = 2;
		public const int WNDRET_BOX_BOTTOM = 3;
		public const int WNDRET_LEFT = 4;
		public const int WNDRET_WIDTH = 5;
		public const int WNDRET_BOX_WIDTH = 6;
		public const int WNDFLAG_BOX = 1;
		public const int WNDFLAG_LEFT_ARW = 2;
		public const int WNDFLAG_RIGHT_ARW = 4;

		public main.AppData apdat_;
		public Canvas canvas_;
		public IApplication app_;
		public surface.GameView view_;
		public FormManager formMan_;
		public SubForm dialog_;
		private string[] softLabels_;

		public MyFormBase(int formId)
			: base(formId)
		{
			apdat_ = main.AppData.GetInstance();
			canvas_ = Canvas.GetInstance();
			app_ = IApplication.GetCurrentApp();
			view_ = surface.GameView.GetInstance();
			formMan_ = FormManager.GetInstance();
		}

		public override bool Init()
		{
			switch (GetId()) {
			case 1:
				GameDefines.nowScreen = GameDefines.SceneType.ST_TITLE;
				break;
			case 2:
				GameDefines.nowScreen = GameDefines.SceneType.ST_GAME;
				break;
			case 3:
				GameDefines.nowScreen = GameDefines.SceneType.ST_ACTION;
				break;
			}
			return base.Init();
		}

		public override bool Resume()
		{
			if (softLabels_ != null) {
				canvas_.SetSoftLabel(softLabels_[0], softLabels_[1], null, null);
				canvas_.UpdateSoftLabel();
			}
			return base.Resume();
		}

		public bool Push(FormBase form)
		{
			return formMan_.Push(form);
		}

		// Closes this form, wherever it stands on the stack.
		public bool Pop()
		{
			return formMan_.Remove(this);
		}

		// The form is the top one and the frame loop runs.
		public bool Active()
		{
			return formMan_.GetTopForm() == this && !formMan_.IsPause();
		}

		// The form's own soft labels: shown while it is the top form.
		public void SetSoftLabel(string left, string right, object leftIcon, object rightIcon)
		{
			softLabels_ = new string[] { left, right };
			if (formMan_.GetTopForm() != this) return;
			canvas_.SetSoftLabel(left, right, leftIcon, rightIcon);
			canvas_.UpdateSoftLabel();
		}

		public void SetSoftLabel(int leftLabel, int rightLabel)
		{
			SetSoftLabel(main.AppData.softLabels_[leftLabel], main.AppData.softLabels_[rightLabel]);
		}

		public void SetSoftLabel(string left, string right)
		{
			SetSoftLabel(left, right, null, null);
		}

		public static bool Jp()
		{
			return main.AppData.GetInstance().language_ == 0;
		}

		public static bool En()
		{
			return !Jp();
		}

		private static System.Collections.Generic.Dictionary<string, string> texts_;	//	res/texts.txt: Japanese → English

		// Text: the Japanese key, or in English its line of res/texts.txt (the key where there is none);
		// <0>, <1>… are filled from the tab-separated args.
		public static string LT(string key)
		{
			if (Jp()) return key;
			if (texts_ == null) {
				texts_ = new System.Collections.Generic.Dictionary<string, string>();
				foreach (string[] row in main.AppData.ReadTable("texts")) texts_[row[0]] = row[1];
			}
			string text;
			return texts_.TryGetValue(key, out text) ? text : key;
		}

		public static string LT(string key, string args)
		{
			key = LT(key);
			string[] a = (args ?? "").Split('\t');
			for (int i = 0; i < a.Length; i++) {
				key = key.Replace("<" + i + ">", a[i]);
			}
			return key;
		}

		public static string LT(string key, long arg)
		{
			return LT(key, arg.ToString());
		}

		// A font spec "size,dx,dy"; an empty part keeps the default.
		public static FontSpec LF(string spec)
		{
			string[] p = (spec ?? "").Split(',');
			int size = p.Length > 0 && p[0] != "" ? int.Parse(p[0]) : 12;
			int dx = p.Length > 1 && p[1] != "" ? int.Parse(p[1]) : 0;
			int dy = p.Length > 2 && p[2] != "" ? int.Parse(p[2]) : 0;
			return new FontSpec(size, dx, dy);
		}

		// The font shrunk until text fits in width.
		public static FontSpec LF(string spec, Graphics g, string text, int width)
		{
			FontSpec font = LF(spec);
			int size = font.size_;
			while (size > 6 && g.StringWidth(new FontSpec(size, 0, 0), text) > width) size--;
			return new FontSpec(size, font.dx_, font.dy_);
		}

		public static string YEN(long money)
		{
			return main.AppData.CommaSeparate(money) + "両";
		}
	}
}
