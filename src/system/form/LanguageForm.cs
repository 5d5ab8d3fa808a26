using System;
using bririlin.unity.surface;
using bririlin.unity.ui;

namespace system.form
{
	// The language button drawn on the title: a tap on it runs the title's callback.
	public class LanguageForm
	{
		public const int BUTTON_W = 60;
		public const int BUTTON_H = 20;
		private static int[] button_;
		private static Action onTap_;

		public static void DrawButton(Graphics g, Action onTap, int y)
		{
			int x = surface.GameView.GetInstance().GetGameWidth() - BUTTON_W - 4;
			button_ = new int[] { x + g.GetOriginX(), y + g.GetOriginY() };
			onTap_ = onTap;
			g.SetColor(255, 255, 255);
			g.DrawString("Language", x + BUTTON_W / 2, y + BUTTON_H / 2, Graphics.HALIGN_CENTER | Graphics.VALIGN_CENTER);
		}

		// False when the touch was the button's.
		public static bool OnTouchEvent(TouchEvent e)
		{
			if (button_ == null || onTap_ == null) return true;
			if (e.x_ < button_[0] || e.y_ < button_[1] || e.x_ >= button_[0] + BUTTON_W || e.y_ >= button_[1] + BUTTON_H) return true;
			Action tap = onTap_;
			button_ = null;
			onTap_ = null;
			tap();
			return false;
		}
	}
}
