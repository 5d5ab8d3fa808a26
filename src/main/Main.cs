using UnityEngine;
using form;

namespace main
{
	// What Unity starts: it sets up the app, AppData and the form manager, shows the boot form
	// (which leads to the title), then runs one frame of the framework each Update.
	public class Main : MonoBehaviour
	{
		public static bool QRCode = true;		//	QRコードを表示する（閉じるまで）

		private void Start()
		{
			QRCode = true;
			AppData.Reset();
			bririlin.unity.ui.Canvas.Reset();
			AppData apdat = AppData.GetInstance();
			apdat.Load();
			// The ads stay removed once paid for: in the system save, and in the preferences.
			bool removed = apdat.sysSave_.ints[16] == 1 || PlayerPrefs.GetInt("AD_OFF", 0) == 1;
			GameDefines.PaySuccess_removeAD = removed;
			GameDefines.ADMOB_ENABLE = !removed;
			AppData.m_IsPaySuccess_removeAD = removed ? 1 : 0;
			FormManager formMan = FormManager.GetInstance();
			formMan.Restart();
			apdat.frmBoot_ = new BootForm();
			apdat.frmTitle_ = new TitleForm();
			apdat.frmAction_ = new ActionForm();
			formMan.ChangeCurrentForm(apdat.frmBoot_, false);
		}

		// The player left the app: a game that is running leaves its suspend data, and the forms wait;
		// on the player's return they take up again.
		private void OnApplicationPause(bool pause)
		{
			AppData apdat = AppData.GetInstance();
			bool playing = GameDefines.nowScreen == GameDefines.SceneType.ST_GAME || GameDefines.nowScreen == GameDefines.SceneType.ST_ACTION;
			if (pause && playing && apdat.save_ != null) {
				apdat.SaveSuspend();
			}
			if (pause) {
				FormManager.GetInstance().Pause();
			} else {
				FormManager.GetInstance().Resume();
			}
		}

		private void Update()
		{
			if (QRCode) GameDefines.canclickbutton = true;
			FormManager formMan = FormManager.GetInstance();
			formMan.Frame();
			if (formMan.IsTerminated()) {
				Application.Quit();
			}
		}
	}
}
