/*
 * Paces and bookkeeps each frame of the form stack, shared through one lazily created instance.
 * Updated busy-waits until a frame period has passed and lowers the target rate for some save
 * states on the game or action form. It also tracks measured frames per second and runs a
 * two-state vibration timer before the base update. PreUpdate compares the top form with the one
 * recorded on the previous call.
 */
using System;

using bririlin.unity;
using Config = cfg.MyConfig;
using bririlin.unity.form;
using bririlin.unity.ui;

using main;

using UnityEngine;

namespace form {
	public class FormManager:FormManagerBase {
		private static FormManager instance_;
		private long oldTime_;
		private long fpsTime_;
		private bool fpsUnlimited_;
		private int tagFps_;
		private int fps_;
		private int frameCount_;
		private int vibeTime_;
		private int vibeFlag_;
		private int lastTopFormId_;
		private int lastTopFormType_;
		private int lastTopFormChara_;
		public int loopCounter_;

		internal FormManager():base() {
			this.oldTime_ = java.lang.JSystem.CurrentTimeMillis();
			this.SetTargetFps(20);
			this.fps_ = 1;
			this.lastTopFormId_ = - 1;
			this.lastTopFormType_ = - 1;
		}

		public static FormManager GetInstance() {
			if (FormManager.instance_ == null) {
				FormManager.instance_ = new FormManager();
			}

			return FormManager.instance_;
		}

		public override void Resume() {
			base.Resume();
		}

		protected override void PreUpdate() {
			base.PreUpdate();
			var topFrm = this.GetTopForm();
			if (topFrm.GetId() == 5) {
				SubForm subFrm = (SubForm) topFrm;
				// When the same type-0 SubForm stays on top but its humanCharaIndex_ changed since
				// last frame, wait_ is set to 5.
				if (topFrm.GetId() == this.lastTopFormId_ && subFrm.type_ == 0 && subFrm.type_ == this.lastTopFormType_ && subFrm.humanCharaIndex_ != this.lastTopFormChara_) {
					subFrm.wait_ = 5;
				}

				// Arriving from form id 2 into a type-0 SubForm stamps the current time into
				// touchInvalidTime_.
				if (this.lastTopFormId_ == 2 && subFrm.type_ == 0) {
					subFrm.touchInvalidTime_ = java.lang.JSystem.CurrentTimeMillis();
				}

				this.lastTopFormType_ = subFrm.type_;
				this.lastTopFormChara_ = subFrm.humanCharaIndex_;
			}

			// Recorded for every top form, not only id 5, so the checks above compare against the
			// previous frame.
			this.lastTopFormId_ = topFrm.GetId();
		}

		protected override void Updated() {
			AppData appData = AppData.GetInstance();
			int tgFPS = this.tagFps_;
			
			// tgFPS is read before SetTargetFps below runs, so a target change only takes effect
			// on the next frame.
			if (Config.DEBUG_SLOW && Canvas.GetInstance().CheckKeyState(1024)) {
				tgFPS = 1;
			}

			appData.PlaySeFinal();
			FormBase topForm;
			int nextFps = 20;
			if ((topForm = this.GetTopForm()) == appData.frmGame_ || topForm == appData.frmAction_) {
				if (appData.save_.ints[4] == 1 && appData.save_.ints[3] == 0) {
					nextFps = 9;
				}

				if (appData.save_.ints[4] == 2 && appData.save_.ints[3] == 0 && topForm == appData.frmAction_ && appData.frmAction_.CheckFrameSkip()) {
					nextFps = 9;
				}
			}

			Canvas canvas;
			if (Config.DEBUG_FAST) {
				canvas = Canvas.GetInstance();
				if (canvas.CheckKeyState(16) || canvas.CheckKeyState(32)) {
					nextFps = 120;
				}
			}

			if (nextFps != this.GetTargetFps()) {
				this.SetTargetFps(nextFps);
			}

			// tagFps_ holds target plus one, so a target of 20 gives 1000 / 21 = 47 ms per frame.
			int period = 1000 / tgFPS;
			if (!this.fpsUnlimited_) {
				try {

					canvas = Canvas.GetInstance();
					var surMgr = canvas.GetSurfaceManager();
					// The lower bound ends the wait if the clock steps backwards; any exception
					// during the wait is ignored.
					while (0 <= java.lang.JSystem.CurrentTimeMillis() - this.oldTime_ && java.lang.JSystem.CurrentTimeMillis() - this.oldTime_ < period) {
						java.lang.JThread.Sleep(0);

						// 回転チェック
						surMgr.CheckScreenRotation();
					}
				} catch (Exception) {
				}
			}


			long dt = java.lang.JSystem.CurrentTimeMillis() - this.oldTime_;
			this.oldTime_ = java.lang.JSystem.CurrentTimeMillis();
			// A negative elapsed time is replaced with the period so the vibration countdown still
			// advances.
			if (dt < 0L) {
				dt = period;
			}

			// fps_ becomes the number of frames counted over roughly one second, clamped to at
			// least 1.
			if (java.lang.JSystem.CurrentTimeMillis() - this.fpsTime_ >= 1000L) {
				this.fps_ = this.frameCount_;
				if (this.fps_ <= 0) {
					this.fps_ = 1;
				}

				this.frameCount_ = 0;
				this.fpsTime_ = java.lang.JSystem.CurrentTimeMillis();
			} else {
				++this.frameCount_;
			}

			// State 1 switches the vibrator on; state 2 subtracts each frame's elapsed ms and
			// switches off at zero or below.
			switch(this.vibeFlag_) {
				case 1:
					Canvas.Vibrator(true);
					this.vibeFlag_ = 2;
					break;
				case 2:
					this.vibeTime_ = (int)(this.vibeTime_ - dt);
					if (this.vibeTime_ <= 0) {
						Canvas.Vibrator(false);
						this.vibeFlag_ = 0;
						this.vibeTime_ = 0;
					}
				break;
			}
			
			this.loopCounter_ = (this.loopCounter_ + 1) % int.MaxValue;
			base.Updated();
		}

		protected override void PreDraw() {
			base.PreDraw();
		}

		protected override void Drawn() {
			base.Drawn();
		}

		public int GetFps() {
			return this.fps_;
		}

		public void StartVibrator(int ms) {
			this.vibeFlag_ = 1;
			this.vibeTime_ = ms;
		}

		public void StopVibrator() {
			// The vibrator is only on in state 2; in state 1 this just cancels the pending start.
			if (this.vibeFlag_ == 2) {
				Canvas.Vibrator(false);
			}
			this.vibeFlag_ = 0;
		}

		public void SetTargetFps(int fps) {
			this.tagFps_ = fps + 1;
		}

		public int GetTargetFps() {
			return this.tagFps_ - 1;
		}

		protected override bool DoTerminationDialog() {
			Debug.LogWarning("DoTerminationDialog");
			// With B_NeedCallSDKQuit set, quitting goes through TalkingDataGA and the base dialog
			// is skipped.
			if (GameDefines.B_NeedCallSDKQuit)
			{
				TalkingDataGA.DoSDKCallQuit();
				return false;
			}

			return base.DoTerminationDialog();
		}
	}
}
