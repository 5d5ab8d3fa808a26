// Stand-in for the maker's framework (bririlin.unity.form): the form stack and the frame loop.
// Written from its callers: one frame = keys and touches in, PreUpdate, the top form's Update,
// Updated, then every stacked form drawn bottom-up between PreDraw and Drawn.
using System.Collections.Generic;
using bririlin.unity.ui;
using bririlin.unity.surface;

namespace bririlin.unity.form
{
	public class FormBase
	{
		private readonly int id_;

		public FormBase(int id)
		{
			id_ = id;
		}

		public int GetId()
		{
			return id_;
		}

		public virtual bool Init()
		{
			return true;
		}

		public virtual bool Update()
		{
			return true;
		}

		public virtual void Draw(Graphics g)
		{
		}

		public virtual bool Resume()
		{
			return true;
		}

		public virtual bool Finish()
		{
			return true;
		}

		public virtual bool OnTouchEvent(TouchEvent e)
		{
			return true;
		}

		// The touch-to-selection bridge: tag is the area's value with its tag in the high 16 bits.
		public virtual int GetTouchValue(int tag, int index)
		{
			return -1;
		}

		public virtual void SetTouchValue(int tag, int value)
		{
		}
	}

	public class FormManagerBase
	{
		private readonly List<FormBase> forms_ = new List<FormBase>();
		private bool terminated_;
		private bool pause_;
		private FormBase updating_;		//	the form whose Update runs: what it pushes goes directly above it

		public FormManagerBase()
		{
		}

		// A new start of the application: no forms, running.
		public void Restart()
		{
			forms_.Clear();
			terminated_ = false;
			pause_ = false;
		}

		public bool IsTerminated()
		{
			return terminated_;
		}

		// The application goes to the background: the forms wait (IsPause) until it comes back.
		public void Pause()
		{
			pause_ = true;
		}

		// The application comes back: each form, bottom-up, takes up again.
		public virtual void Resume()
		{
			pause_ = false;
			foreach (FormBase f in forms_.ToArray()) f.Resume();
		}

		public bool IsPause()
		{
			return pause_;
		}

		public bool IsCapturing()
		{
			return false;
		}

		public FormBase GetTopForm()
		{
			return forms_.Count == 0 ? null : forms_[forms_.Count - 1];
		}

		public FormBase GetForm(int index)
		{
			return index >= 0 && index < forms_.Count ? forms_[index] : null;
		}

		public int GetFormIndex(FormBase form)
		{
			return forms_.IndexOf(form);
		}

		public int GetFormCount()
		{
			return forms_.Count;
		}

		// A form pushed while a form updates goes directly above that form, so that the forms pushed in one update
		// show in the order they were pushed; otherwise it goes on top.
		public bool Push(FormBase form)
		{
			int updating = forms_.IndexOf(updating_);
			if (updating < 0) {
				forms_.Add(form);
			} else {
				forms_.Insert(updating + 1, form);
			}
			form.Init();
			return true;
		}

		public bool Pop()
		{
			if (forms_.Count == 0) return false;
			FormBase top = forms_[forms_.Count - 1];
			forms_.RemoveAt(forms_.Count - 1);
			top.Finish();
			if (forms_.Count > 0) forms_[forms_.Count - 1].Resume();
			return true;
		}

		public bool Remove(FormBase form)
		{
			if (form == GetTopForm()) return Pop();
			if (!forms_.Remove(form)) return false;
			form.Finish();
			return true;
		}

		// Makes the form the only one: a form already on the stack comes back (Resume), a new one starts (Init).
		public bool ChangeCurrentForm(FormBase form, bool keep)
		{
			bool stacked = forms_.Contains(form);
			for (int i = forms_.Count - 1; i >= 0; i--) {
				FormBase old = forms_[i];
				forms_.RemoveAt(i);
				if (old != form) old.Finish();
			}
			forms_.Add(form);
			if (stacked) {
				form.Resume();
			} else {
				form.Init();
			}
			return true;
		}

		// With no form left the application ends.
		public bool RemoveAllForms()
		{
			while (forms_.Count > 0) {
				FormBase old = forms_[forms_.Count - 1];
				forms_.RemoveAt(forms_.Count - 1);
				old.Finish();
			}
			terminated_ = true;
			return false;
		}

		public void DrawAllForms()
		{
			Canvas canvas = Canvas.GetInstance();
			Graphics g = canvas.BeginDraw();
			PreDraw();
			foreach (FormBase f in forms_.ToArray()) {
				g.Reset();
				Canvas.drawingForm_ = f;
				f.Draw(g);
			}
			Drawn();
			canvas.EndDraw();
		}

		// One frame of the application.
		public void Frame()
		{
			if (terminated_) return;
			Canvas canvas = Canvas.GetInstance();
			canvas.BeginFrame();
			FormBase top = GetTopForm();
			if (top != null) {
				foreach (TouchEvent e in canvas.TakeTouchEvents()) {
					if (top.OnTouchEvent(e)) canvas.DispatchTouch(top, e);
				}
			}
			if (canvas.CheckKeyPulse(Key.BACK)) {
				if (DoTerminationDialog()) {
					RemoveAllForms();
					return;
				}
			}
			if (GetTopForm() != null) {
				PreUpdate();
				updating_ = GetTopForm();
				updating_.Update();
				updating_ = null;
			}
			if (terminated_ || forms_.Count == 0) {
				terminated_ = true;
				return;
			}
			Updated();
			DrawAllForms();
			canvas.EndFrame();
		}

		protected virtual void PreUpdate()
		{
		}

		protected virtual void Updated()
		{
		}

		protected virtual void PreDraw()
		{
		}

		protected virtual void Drawn()
		{
		}

		// The framework's own question before the application ends: true = end it.
		protected virtual bool DoTerminationDialog()
		{
			Dialog dialog = new Dialog(Dialog.DIALOG_YESNO, "終了確認");
			dialog.SetText("アプリを終了しますか？");
			return dialog.Show() == Dialog.BUTTON_YES;
		}
	}
}
