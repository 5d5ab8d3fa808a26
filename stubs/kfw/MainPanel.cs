// Stand-in for the device's text-entry panel (kfw.panel.MainPanel): it takes the text from the host's
// input (`text S`); with none given, the entry is cancelled (null).
using System.Collections.Generic;
using bririlin.unity.ui;

namespace kfw.panel
{
	public class MainPanel
	{
		public delegate void OnFinishMethod(string text);

		public static readonly Queue<string> answers_ = new Queue<string>();
		public readonly string title_;
		public readonly string text_;
		public readonly int maxLength_;

		public MainPanel(string title, string text, int maxLength)
		{
			title_ = title;
			text_ = text;
			maxLength_ = maxLength;
		}

		public void Show(Canvas canvas, OnFinishMethod onFinish)
		{
			string text = answers_.Count > 0 ? answers_.Dequeue() : null;
			UnityEngine.Debug.Log("[panel] " + title_ + ": " + (text ?? "(cancelled)"));
			if (text != null && text.Length > maxLength_) text = text.Substring(0, maxLength_);
			onFinish(text);
		}
	}
}
