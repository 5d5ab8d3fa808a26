using bririlin.unity.ui;

namespace system.form
{
	// The overlay shown while the game talks to the payment server.
	public class ConnectForm
	{
		public static void DrawConnect(Graphics g)
		{
			surface.GameView view = surface.GameView.GetInstance();
			g.SetRenderMode(1, 128);
			g.SetColor(0, 0, 0);
			g.FillRect(0, 0, view.GetGameWidth(), view.GetGameHeight());
			g.SetRenderMode();
			g.SetColor(255, 255, 255);
			g.DrawString("通信中…", view.GetGameWidth() / 2, view.GetGameHeight() / 2, Graphics.HALIGN_CENTER | Graphics.VALIGN_CENTER);
		}
	}
}
