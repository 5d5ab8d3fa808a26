using System.Collections.Generic;
using System.Linq;
using bririlin.unity.form;
using bririlin.unity.surface;
using bririlin.unity.ui;

namespace surface
{
	// The game's view: its logical size, and the touch areas each frame registers.
	// A tap on an area of kind 1 presses the key it names; on any other area it selects the area's
	// value through the top form (GetTouchValue/SetTouchValue), and a tap on the value already held acts as SELECT;
	// an area with an extended value (an arrow beside a row) selects its row and sets that value too;
	// a scroll bar sets the value it moves to the row at the tap's height in the whole list.
	public class GameView
	{
		public const int TAG_TITLE_MENU = 0x30000;
		public const int VALUE_SELECT = -1;
		private static GameView instance_;
		private List<int[]> areas_ = new List<int[]>();
		private List<int[]> drawing_ = new List<int[]>();
		private int touchedKind_ = -1;

		public static GameView GetInstance()
		{
			if (instance_ == null) {
				instance_ = new GameView();
				Canvas.touchDispatcher_ = instance_.Dispatch;
				Canvas.frameDrawn_ = instance_.FrameDrawn;
			}
			return instance_;
		}

		public int GetGameWidth()
		{
			return 240;
		}

		public int GetGameHeight()
		{
			return IApplication.GetCurrentApp().GetHeight() * 240 / IApplication.GetCurrentApp().GetWidth();
		}

		// Whether this frame's tap fell on an area of the kind.
		public bool CheckTouch(int kind)
		{
			return touchedKind_ == kind;
		}

		// An area that presses SELECT: the whole screen, or a button.
		public static void AddTouch(int kind)
		{
			AddTouch(new Graphics(), kind, 0, 0, 240, 480, VALUE_SELECT, null);
		}

		public static void AddTouch(Graphics g, int kind, int x, int y, int w, int h)
		{
			AddTouch(g, kind, x, y, w, h, VALUE_SELECT, null);
		}

		public static void AddTouch(Graphics g, int kind, int x, int y, int w, int h, int value)
		{
			AddTouch(g, kind, x, y, w, h, value, null);
		}

		public static void AddTouch(Graphics g, int kind, int x, int y, int w, int h, int value, TouchOption option)
		{
			int[] m = option == null ? new int[4] : option.margin_;
			int form = Canvas.drawingForm_ == null ? 0 : Canvas.drawingForm_.GetHashCode();
			int extend = option == null || option.extendValues_ == null ? 0 : option.extendValues_[0];
			int[] area = { kind, g.GetOriginX() + x - m[0], g.GetOriginY() + y - m[2], w + m[0] + m[1], h + m[2] + m[3], value, form, extend, g.GetOriginX() + x, g.GetOriginY() + y, w, h };
			if (option != null && option.values_ != null) area = area.Concat(option.values_).ToArray();	//	a scroll bar: {length, rows shown, value it moves}
			GetInstance().drawing_.Add(area);
		}

		public static void AddTouch(Graphics g, int kind, int x, int y, Seb seb, int frame, int value)
		{
			AddTouch(g, kind, x, y, seb, frame, value, null);
		}

		public static void AddTouch(Graphics g, int kind, int x, int y, Seb seb, int frame, int value, TouchOption option)
		{
			int w = seb.GetWidth(frame);
			int h = seb.GetHeight(frame);
			AddTouch(g, kind, x - w / 2, y - h / 2, w, h, value, option);
		}

		private void FrameDrawn()
		{
			areas_ = drawing_;
			drawing_ = new List<int[]>();
		}

		private void Dispatch(FormBase form, TouchEvent e)
		{
			touchedKind_ = -1;
			// the last area drawn that the tap falls in; one whose own rectangle it falls in before one it reaches by a margin
			int[] a = null;
			for (int i = areas_.Count - 1; i >= 0; i--) {
				int[] b = areas_[i];
				if (b[6] != form.GetHashCode() || !Inside(b, 1, e)) continue;
				if (Inside(b, 8, e)) {
					a = b;
					break;
				}
				if (a == null) a = b;
			}
			if (a != null) {
				touchedKind_ = a[0];
				int value = a[5];
				if (a[0] == 1 || value == VALUE_SELECT) {
					Canvas.GetInstance().InjectKey(value == VALUE_SELECT ? Key.SELECT : 1 << value);
					return;
				}
				if (a.Length > 12) {
					// a scroll bar: the row at the tap's height in the whole list
					form.SetTouchValue(a[14], a[12] * (e.y_ - a[9]) / a[11]);
					return;
				}
				if (a[0] == 0) value |= TAG_TITLE_MENU;
				int index = value & 0xFFFF;
				if (a[7] != 0) {
					// an arrow beside a row: the row is chosen, and the value the arrow hands on is set
					form.SetTouchValue(value, index);
					form.SetTouchValue(a[7], a[7] & 0xFFFF);
					return;
				}
				if (form.GetTouchValue(value, index) == index) {
					Canvas.GetInstance().InjectKey(Key.SELECT);
				} else {
					form.SetTouchValue(value, index);
				}
			}
		}

		// The tap in the area's rectangle from a[k]: {x, y, w, h}.
		private static bool Inside(int[] a, int k, TouchEvent e)
		{
			return e.x_ >= a[k] && e.y_ >= a[k + 1] && e.x_ < a[k] + a[k + 2] && e.y_ < a[k + 1] + a[k + 3];
		}
	}

	public class GamePad
	{
		public static bool versionVisible_;		//	バージョン表示
	}
}
