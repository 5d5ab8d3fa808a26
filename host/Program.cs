// The host: it does Unity's part for the game. It creates the scene's objects, calls Start,
// then Update once a frame, and feeds the player's input from standard input, one command a line:
//   wait N | key K | tap X Y | text S | answer K | click NAME | screen
// (screen also lists the scene's images that are shown, such as the QR overlay's)
using System;
using System.Collections.Generic;
using bririlin.unity.ui;
using UnityEngine;
using UnityEngine.EventSystems;

namespace host
{
	public class Host
	{
		/// <summary>
		/// Command names for `key`; an unknown name is reported and runs no frame.
		/// </summary>
		private static readonly Dictionary<string, int> keys_ = new Dictionary<string, int> {
			{ "UP", Key.UP }, { "DOWN", Key.DOWN }, { "LEFT", Key.LEFT }, { "RIGHT", Key.RIGHT },
			{ "SELECT", Key.SELECT }, { "SOFT1", Key.SOFT1 }, { "SOFT2", Key.SOFT2 }, { "BACK", Key.BACK }, { "POUND", Key.POUND },
		};
		private static readonly Dictionary<string, int> answers_ = new Dictionary<string, int> {
			{ "YES", Dialog.BUTTON_YES }, { "NO", Dialog.BUTTON_NO }, { "CANCEL", Dialog.BUTTON_CANCEL },
		};

		private readonly List<GameObject> scene_ = new List<GameObject>();
		private readonly List<GameObject> images_ = new List<GameObject>();	//	UIの画像（screenに出る）
		private readonly Dictionary<GameObject, GameObject> shownBy_ = new Dictionary<GameObject, GameObject>();	//	an object and the image that shows it
		private readonly Queue<string> input_;
		private readonly Queue<int> queuedAnswers_ = new Queue<int>();
		private readonly System.IO.TextWriter out_;

		public Host(IEnumerable<string> input, System.IO.TextWriter output)
		{
			input_ = new Queue<string>(input);
			out_ = output;
		}

		public static int Main(string[] args)
		{
			// The game's log goes to standard error, so standard output holds only the host's
			// lines.
			UnityEngine.Debug.output = Console.Error;
			List<string> lines = new List<string>();
			string line;
			while ((line = Console.ReadLine()) != null) lines.Add(line);
			return new Host(lines, Console.Out).Run();
		}

		// The scene: the game's start object and the QR overlay.
		private void CreateScene()
		{
			GameObject.ClearScene();
			GameObject main = new GameObject("Main");
			main.AddComponent<main.Main>();
			GameObject overlay = new GameObject("QRCode");
			overlay.AddComponent<closeQRcode>();
			overlay.AddComponent<closeimg>();
			GameObject image = new GameObject("Image");
			images_.Add(image);
			shownBy_[overlay] = image;
			scene_.Add(main);
			scene_.Add(overlay);
		}

		public int Run()
		{
			Start();
			while (input_.Count > 0 && !Application.isQuitting) {
				Command(input_.Dequeue().Trim());
			}
			Finish();
			return 0;
		}

		// The scene's objects start, and the first frame runs.
		public void Start()
		{
			Application.isQuitting = false;
			// Dialogs get their answers from this input, not from a real window.
			Dialog.answer_ = Answer;
			CreateScene();
			foreach (GameObject o in scene_) o.SendMessage("Start");
			Frame();
		}

		// The end of input: the player leaves the app, as on a phone.
		public void Finish()
		{
			// OnApplicationPause(true) goes only to a game that is still running; one that quit by
			// itself gets nothing more.
			if (!Application.isQuitting) {
				foreach (GameObject o in scene_) o.SendMessage("OnApplicationPause", true);
			}
			out_.WriteLine(Application.isQuitting ? "[host] the game has ended" : "[host] end of input");
		}

		private void Frame()
		{
			foreach (GameObject o in scene_) {
				// Checked for each object, so once one object quits the game, the objects after it
				// get no Update that frame.
				if (!Application.isQuitting) o.SendMessage("Update");
			}
		}

		// One command of the player's input.
		public void Command(string line)
		{
			// Blank lines and lines starting with # are skipped and run no frame.
			if (line.Length == 0 || line.StartsWith("#")) return;
			string[] a = line.Split(new char[] { ' ' }, 2);
			string arg = a.Length > 1 ? a[1].Trim() : "";
			Canvas canvas = Canvas.GetInstance();
			switch (a[0]) {
			case "wait":
				int n = int.Parse(arg);
				// Always at least one frame, so wait 0 and wait -2 each run one frame. wait 3 runs
				// three, fewer if the game quits.
				for (int i = 0; i < Math.Max(n, 1) && !Application.isQuitting; i++) Frame();
				return;
			case "key":
				if (!keys_.ContainsKey(arg)) {
					out_.WriteLine("[host] unknown key: " + arg);
					return;
				}
				canvas.PressKey(keys_[arg]);
				break;
			case "tap":
				string[] xy = arg.Split(' ');
				canvas.Tap(int.Parse(xy[0]), int.Parse(xy[1]));
				break;
			case "text":
				kfw.panel.MainPanel.answers_.Enqueue(arg);
				break;
			case "answer":
				// An unknown answer name counts as CANCEL. The answer is kept for the next dialog.
				queuedAnswers_.Enqueue(answers_.ContainsKey(arg) ? answers_[arg] : Dialog.BUTTON_CANCEL);
				break;
			case "click":
				GameObject target = GameObject.FindAny(arg);
				if (target == null) {
					out_.WriteLine("[host] no scene object: " + arg);
				} else if (!target.activeSelf || shownBy_.ContainsKey(target) && !shownBy_[target].activeSelf) {
					out_.WriteLine("[host] not shown, takes no click: " + arg);
				} else {
					foreach (MonoBehaviour c in target.components) {
						if (c is IPointerClickHandler) ((IPointerClickHandler)c).OnPointerClick(new PointerEventData());
					}
				}
				break;
			case "screen":
				Screen();
				return;
			default:
				out_.WriteLine("[host] unknown command: " + line);
				return;
			}
			// key, tap, text, answer and click each run one frame; wait, screen and unknown
			// commands return before it.
			Frame();
		}

		// Each string the last frame drew, with its position, then the soft-key labels.
		private void Screen()
		{
			Canvas canvas = Canvas.GetInstance();
			out_.WriteLine("--- screen");
			foreach (DrawnString s in canvas.lastFrame_.strings_) out_.WriteLine(s);
			foreach (GameObject o in images_) {
				if (o.activeSelf) out_.WriteLine("[image] " + o.name);
			}
			out_.WriteLine("[soft] " + canvas.GetSoftLabel(0) + " | " + canvas.GetSoftLabel(1));
			out_.WriteLine("---");
		}

		// A native dialog blocks the game until the player answers it: an answer given already,
		// or the next `answer` line of the input (the lines before it run after the dialog).
		private int Answer(Dialog dialog)
		{
			out_.WriteLine("[dialog] " + dialog.title_ + ": " + dialog.text_ + (dialog.buttons_ == null ? "" : " [" + string.Join("/", dialog.buttons_) + "]"));
			// An answer queued earlier wins over the lines still to come.
			if (queuedAnswers_.Count > 0) return queuedAnswers_.Dequeue();
			List<string> later = new List<string>();
			int result = Dialog.BUTTON_CANCEL;
			while (input_.Count > 0) {
				string line = input_.Dequeue().Trim();
				if (line.StartsWith("answer ")) {
					// 7 is the length of "answer ".
					string k = line.Substring(7).Trim();
					result = answers_.ContainsKey(k) ? answers_[k] : Dialog.BUTTON_CANCEL;
					break;
				}
				later.Add(line);
			}
			// The skipped lines go back in front of the rest, in their order. With no answer line
			// the result is CANCEL and every line stays.
			List<string> rest = new List<string>(later);
			rest.AddRange(input_);
			input_.Clear();
			foreach (string l in rest) input_.Enqueue(l);
			return result;
		}
	}
}
