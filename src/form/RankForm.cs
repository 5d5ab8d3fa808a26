/*
 * Shows the stored high score in a window: the name in sysSave_.strs[0] with the points in
 * sysSave_.lngs[0], or a no-record line. Soft key 2 or SELECT closes the form through Pop.
 */
using bririlin.unity.ui;

namespace form
{
	// The high score: the best tally a game has ended with, and its village.
	public class RankForm : MyFormBase
	{
		public RankForm()
			: base(4)
		{
		}

		public override bool Init()
		{
			base.Init();
			SetSoftLabel(main.AppData.softLabels_[0], main.AppData.softLabels_[2]);
			return true;
		}

		public override bool Update()
		{
			base.Update();
			if (apdat_.IsPushSoftLabel(2) || canvas_.CheckKeyPulse(Key.SELECT)) {
				return Pop();
			}
			return true;
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);
			int[] wnd = apdat_.DrawWindow(g, 200, 120, 0, LT("ハイスコア"));
			g.SetColor(30, 30, 30);
			int y = wnd[WNDRET_BOX_TOP] + 40;
			// A tally of zero or below counts as no record, so neither the stored name nor the
			// points are drawn.
			if (apdat_.sysSave_.lngs[0] <= 0) {
				g.DrawString(LF("10,,+1"), LT("記録なし"), 120, y, Graphics.HALIGN_CENTER);
				return;
			}
			g.DrawString(LF("10,,+1"), apdat_.sysSave_.strs[0], 120, y, Graphics.HALIGN_CENTER);
			g.DrawString(LF("10,,+1"), LT("<0>点", main.AppData.CommaSeparate(apdat_.sysSave_.lngs[0])), 120, y + 20, Graphics.HALIGN_CENTER);
		}
	}
}
