// Stand-in for the maker's framework (bririlin.unity.ui): the canvas with keys, soft keys and touches,
// and its renderer. The renderer draws nothing: it records every string drawn, with its position,
// so that a screen can be read as text. Art is a blank placeholder (see ResourceManager).
using System;
using System.Collections.Generic;
using bririlin.unity.form;
using bririlin.unity.surface;

namespace bririlin.unity
{
	// The device's language.
	public static class Language
	{
		public static string code_ = "ja-JP";

		public static string GetLanguageCode()
		{
			return code_;
		}
	}
}

namespace bririlin.unity.ui
{
	// Key masks: a DoJa key index n is the mask 1 << n.
	public static class Key
	{
		public const int POUND = 0x800;
		public const int LEFT = 0x10000;
		public const int UP = 0x20000;
		public const int RIGHT = 0x40000;
		public const int DOWN = 0x80000;
		public const int SELECT = 0x100000;
		public const int _A = SELECT;
		public const int SOFT1 = 0x200000;
		public const int SOFT2 = 0x400000;
		public const int BACK = 0x800000;
		public const int _D = 0x1000000;
	}

	public class FontSpec
	{
		public readonly int size_;
		public readonly int dx_;
		public readonly int dy_;

		public FontSpec(int size, int dx, int dy)
		{
			size_ = size;
			dx_ = dx;
			dy_ = dy;
		}
	}

	public class DrawnString
	{
		public string text_;
		public float x_;
		public float y_;

		public override string ToString()
		{
			return "(" + (int)x_ + "," + (int)y_ + ") " + text_;
		}
	}

	public class Graphics
	{
		public const int HALIGN_LEFT = 0;
		public const int HALIGN_CENTER = 2;
		public const int HALIGN_RIGHT = 4;
		public const int VALIGN_CENTER = 32;

		public readonly List<DrawnString> strings_ = new List<DrawnString>();
		private int color_;
		private int originX_;
		private int originY_;
		private FontSpec font_ = new FontSpec(12, 0, 0);

		public static int GetColorOfRGB(int r, int g, int b)
		{
			return (r & 255) << 16 | (g & 255) << 8 | (b & 255);
		}

		public void Reset()
		{
			originX_ = originY_ = 0;
			color_ = 0;
		}

		public void SetColor(int rgb)
		{
			color_ = rgb;
		}

		public void SetColor(int r, int g, int b)
		{
			color_ = GetColorOfRGB(r, g, b);
		}

		public int GetColor()
		{
			return color_;
		}

		public FontSpec GetFont()
		{
			return font_;
		}

		public Font GetFont(object face)
		{
			return new Font();
		}

		public void SetFont(FontSpec font)
		{
			font_ = font;
		}

		public void SetOrigin(int x, int y)
		{
			originX_ = x;
			originY_ = y;
		}

		public int GetOriginX()
		{
			return originX_;
		}

		public int GetOriginY()
		{
			return originY_;
		}

		public void FillRect(float x, float y, float w, float h)
		{
		}

		public void DrawRect(float x, float y, float w, float h)
		{
		}

		public void DrawLine(float x1, float y1, float x2, float y2, float width)
		{
		}

		public void DrawLine(float x1, float y1, float x2, float y2)
		{
		}

		public void DrawRect2(float x, float y, float w, float h)
		{
		}

		public void SetClip(float x, float y, float w, float h)
		{
		}

		public void ClipRect(float x, float y, float w, float h, bool intersect)
		{
		}

		public void ClearClip()
		{
		}

		public void SetRenderMode(int mode, int alpha)
		{
		}

		public void SetRenderMode(int mode, int alpha, int alpha2)
		{
		}

		public void SetRenderMode()
		{
		}

		public void SetCameraDepth(float depth)
		{
		}

		public void DrawScaledImage(Image img, float x, float y, float w, float h, int sx, int sy, int sw, int sh)
		{
		}

		public void DrawString(FontSpec font, long v, float x, float y, int align)
		{
			DrawString(font, v.ToString(), x, y, align);
		}

		public void DrawString(long v, float x, float y, int align)
		{
			DrawString(v.ToString(), x, y, align);
		}

		// Rich text: <co=…>…</co> colours it, <br> breaks the line; recorded without its tags.
		public void DrawString2(string s, float x, float y, int align)
		{
			DrawString2(null, s, x, y, align);
		}

		public void DrawString2(FontSpec font, string s, float x, float y, int align)
		{
			if (s == null) return;
			string[] lines = System.Text.RegularExpressions.Regex.Replace(s, "<co=[^>]*>|</co>", "").Replace("<br>", "\n").Split('\n');
			for (int i = 0; i < lines.Length; i++) DrawString(font, lines[i], x, y + i * 14, align);
		}

		public void DrawString(string s, float x, float y)
		{
			DrawString(s, x, y, HALIGN_LEFT);
		}

		public void DrawString(string s, float x, float y, int align)
		{
			if (s == null) return;
			strings_.Add(new DrawnString { text_ = s, x_ = x + originX_, y_ = y + originY_ });
		}

		public void DrawString(FontSpec font, string s, float x, float y)
		{
			DrawString(font, s, x, y, HALIGN_LEFT);
		}

		public void DrawString(FontSpec font, string s, float x, float y, int align)
		{
			DrawString(s, x + (font == null ? 0 : font.dx_), y + (font == null ? 0 : font.dy_), align);
		}

		public void DrawStringBold(string s, float x, float y, int outlineColor, int align)
		{
			DrawString(s, x, y, align);
		}

		public void DrawStringBold(FontSpec font, string s, float x, float y, int outlineColor, int align)
		{
			DrawString(font, s, x, y, align);
		}

		// Width of a string in the stand-in's fixed-pitch font: half a size for ASCII, a whole size otherwise.
		public int StringWidth(FontSpec font, string s)
		{
			int size = font == null ? font_.size_ : font.size_;
			int w = 0;
			foreach (char c in s ?? "") w += c < 128 ? size / 2 : size;
			return w;
		}
	}

	public class Font
	{
		public int StringWidth(FontSpec font, string s)
		{
			return new Graphics().StringWidth(font, s);
		}
	}

	// A blank image of a small fixed size.
	public class Image
	{
		public int GetWidth()
		{
			return 16;
		}

		public int GetHeight()
		{
			return 16;
		}
	}

	// A sprite bank entry: frames that draw nothing, with a frame count and a small fixed size.
	public class Seb
	{
		private readonly int maxFrame_;
		private int frame_;

		public Seb(int maxFrame)
		{
			maxFrame_ = maxFrame;
		}

		public int GetMaxFrame()
		{
			return maxFrame_;
		}

		public int GetFrame()
		{
			return frame_;
		}

		public void Frame()
		{
			frame_ = (frame_ + 1) % maxFrame_;
		}

		public int GetWidth(int frame)
		{
			return 16;
		}

		public int GetHeight(int frame)
		{
			return 16;
		}

		public short[] GetBoundingRect(int frame)
		{
			return new short[] { -8, -16, 16, 16 };
		}

		public void SetCurFrame(int frame)
		{
			frame_ = frame % maxFrame_;
		}

		// A part of a frame: {x, y, image, flags, width, height}.
		public int[] GetSprite(int frame, int part)
		{
			return new int[] { 0, 0, 0, 0, 16, 16 };
		}

		public void Draw(Graphics g, float x, float y, Image[] img, int frame)
		{
		}

		public void DrawFrame(Graphics g, float x, float y, Image[] img, int frame)
		{
		}

		public void DrawFrame(Graphics g, float x, float y, Image[] img, int frame, int line)
		{
		}
	}

	// The sprite banks of one resource: blank placeholders (the art is not part of this source).
	public class ResourceManager
	{
		public const int SEB_COUNT = 128;
		public const int FRAME_COUNT = 256;
		public Seb[] seb;
		public Image[] img;

		public ResourceManager(object a, object b, object c, object d, object e, object f, object h)
		{
			seb = new Seb[SEB_COUNT];
			for (int i = 0; i < seb.Length; i++) seb[i] = new Seb(FRAME_COUNT);
			img = new Image[64];
			for (int i = 0; i < img.Length; i++) img[i] = new Image();
		}

		public ResourceManager SetRecordNameBits(int bits)
		{
			return this;
		}

		public void Load(byte[] data, int mode)
		{
		}

		public void DrawSeb(Graphics g, float x, float y, int seb)
		{
		}

		public void DrawSeb(Graphics g, float x, float y, int seb, int frame)
		{
		}

		public void DrawSebAnchor(Graphics g, float x, float y, int seb, int frame, int anchor)
		{
		}

		public void DrawSebAnchor(Graphics g, float x, float y, int seb, int anchor)
		{
		}

		// The blank banks hold nothing to free.
		public void Dispose()
		{
		}
	}

	// Text in a box, drawn at once (static Draw), or shown a few characters a frame (an instance).
	public class TextLayout
	{
		private string text_ = "";
		private int shown_;

		public static void Draw(Graphics g, string text, float x, float y, float w, float h, int color, int flags, int align)
		{
			Draw(null, g, text, x, y, w, h, color, flags, align);
		}

		public static void Draw(FontSpec font, Graphics g, string text, float x, float y, float w, float h, int color, int flags, int align)
		{
			g.SetColor(color);
			g.DrawString2(font, text, x, y, align);
		}

		public void SetText(string text)
		{
			text_ = text ?? "";
			shown_ = 0;
		}

		// Two more characters.
		public void Frame()
		{
			shown_ = Math.Min(shown_ + 2, text_.Length);
		}

		public bool IsEnd()
		{
			return shown_ >= text_.Length;
		}

		public void Flush()
		{
			shown_ = text_.Length;
		}

		public void Draw(Graphics g, float x, float y)
		{
			g.DrawString2(text_.Substring(0, shown_), x, y, Graphics.HALIGN_LEFT);
		}
	}

	// Stand-in for the sound device: it logs what it is asked.
	public class SoundPlayer
	{
		private static SoundPlayer instance_;
		private readonly int[] volume_ = new int[2];
		public readonly List<string> log_ = new List<string>();

		public static SoundPlayer GetInstance()
		{
			if (instance_ == null) instance_ = new SoundPlayer();
			return instance_;
		}

		public void SetVolume(int channel, int volume)
		{
			volume_[channel] = volume;
		}

		public int GetVolume(int channel)
		{
			return volume_[channel];
		}

		public void SetMute(int channel, bool mute)
		{
			Log("mute " + channel + " " + mute);
		}

		public void Play(int channel, int id)
		{
			Log("play " + channel + " " + id);
		}

		private void Log(string s)
		{
			log_.Add(s);
			if (log_.Count > 200) log_.RemoveAt(0);
		}
	}

	// The running application (the phone's side): screen size, orientation, package name.
	public class IApplication
	{
		public const int ORIENTATION_UNSET = -1;
		private static IApplication current_ = new IApplication();
		private int orientation_;
		public int width_ = 240;
		public int height_ = 320;

		public static IApplication GetCurrentApp()
		{
			return current_;
		}

		public int GetWidth()
		{
			return width_;
		}

		public int GetHeight()
		{
			return height_;
		}

		public int GetOrientation()
		{
			return orientation_;
		}

		public void SetOrientation(int orientation)
		{
			orientation_ = orientation == ORIENTATION_UNSET ? 0 : orientation;
			UnityEngine.Debug.Log("orientation " + orientation);
		}

		public void ResetOrientation()
		{
			SetOrientation(ORIENTATION_UNSET);
		}

		public string GetPackageName()
		{
			return "jp.example.ninja_android_jaa";
		}
	}

	// Stand-in for the native blocking dialog: it logs itself and takes its answer from the host.
	public class Dialog
	{
		public const int DIALOG_INFO = 0;
		public const int DIALOG_YESNO = 3;
		public const int BUTTON_OK = 1;
		public const int BUTTON_CANCEL = 2;
		public const int BUTTON_YES = 4;
		public const int BUTTON_NO = 8;

		// The host's input: answers what the player chose. Without one a dialog is cancelled.
		public static Func<Dialog, int> answer_;
		public readonly int type_;
		public readonly string title_;
		public string text_;
		public string[] buttons_;

		public Dialog(int type, string title)
		{
			type_ = type;
			title_ = title;
		}

		public void SetText(string text)
		{
			text_ = text;
		}

		public void SetButtons(string[] buttons)
		{
			buttons_ = buttons;
		}

		public int Show()
		{
			string line = "[dialog] " + title_ + ": " + text_ + (buttons_ == null ? "" : " [" + string.Join("/", buttons_) + "]");
			UnityEngine.Debug.Log(line);
			int result = answer_ == null ? BUTTON_CANCEL : answer_(this);
			if (type_ == DIALOG_INFO && result != BUTTON_CANCEL) result = BUTTON_OK;
			return result;
		}
	}

	// The screen: keys, soft keys and touches come in here, and the frame is drawn on it.
	public class Canvas
	{
		private static Canvas instance_;
		private int pending_;
		private int held_;
		private int pulse_;
		private int repeat_;
		private string[] softLabels_ = { "", "" };
		private string[] shownLabels_ = { "", "" };
		private int background_;
		private bool linearFilter_;
		private readonly List<TouchEvent> touches_ = new List<TouchEvent>();
		private SurfaceManager surfaceManager_ = new SurfaceManager();
		private Graphics graphics_ = new Graphics();
		public Graphics lastFrame_ = new Graphics();
		// Hands a touch to the game's touch areas (set by the game's view).
		public static Action<FormBase, TouchEvent> touchDispatcher_;
		// Told when a frame has been drawn, and which form is drawing now (set by the game's view).
		public static Action frameDrawn_;
		public static FormBase drawingForm_;
		public static readonly List<string> browserLog_ = new List<string>();

		public static Canvas GetInstance()
		{
			if (instance_ == null) instance_ = new Canvas();
			return instance_;
		}

		public static void Reset()
		{
			instance_ = null;
		}

		// Stand-in for the browser and market intents: it logs the address.
		public static void OpenBrowser(string url)
		{
			browserLog_.Add(url);
			UnityEngine.Debug.Log("[browser] " + url);
		}

		// Stand-in for the vibrator.
		public static void Vibrator(bool on)
		{
			UnityEngine.Debug.Log("[vibrator] " + (on ? "on" : "off"));
		}

		public SurfaceManager GetSurfaceManager()
		{
			return surfaceManager_;
		}

		public void PressKey(int mask)
		{
			pending_ |= mask;
		}

		public void Tap(int x, int y)
		{
			touches_.Add(new TouchEvent(x, y));
		}

		// A key press lasts one frame: held, pressed and repeated in it.
		public void BeginFrame()
		{
			held_ = pulse_ = repeat_ = pending_;
			pending_ = 0;
		}

		public void EndFrame()
		{
		}

		public List<TouchEvent> TakeTouchEvents()
		{
			List<TouchEvent> list = new List<TouchEvent>(touches_);
			touches_.Clear();
			return list;
		}

		public void DispatchTouch(FormBase form, TouchEvent e)
		{
			if (touchDispatcher_ != null) touchDispatcher_(form, e);
		}

		// A key pressed from within this frame (a touch on a key area).
		public void InjectKey(int mask)
		{
			held_ |= mask;
			pulse_ |= mask;
			repeat_ |= mask;
		}

		public bool CheckKeyState(int mask)
		{
			return (held_ & mask) != 0;
		}

		public bool CheckKeyPulse(int mask)
		{
			return (pulse_ & mask) != 0;
		}

		public bool CheckKeyRepeat(int mask)
		{
			return (repeat_ & mask) != 0;
		}

		public void ClearKeyBuffer()
		{
			held_ = pulse_ = repeat_ = 0;
		}

		public void SetSoftLabel(string left, string right, object leftIcon, object rightIcon)
		{
			softLabels_ = new string[] { left ?? "", right ?? "" };
		}

		public void SetSoftLabel(string left, string right)
		{
			SetSoftLabel(left, right, null, null);
		}

		public void UpdateSoftLabel()
		{
			shownLabels_ = (string[])softLabels_.Clone();
		}

		public string GetSoftLabel(int index)
		{
			return softLabels_[index];
		}

		// The soft key under the label that reads caption was pressed this frame.
		public bool IsPushSoftKey(string caption)
		{
			return (CheckKeyPulse(Key.SOFT1) && softLabels_[0] == caption) || (CheckKeyPulse(Key.SOFT2) && softLabels_[1] == caption);
		}

		public void SetBackground(int rgb)
		{
			background_ = rgb;
		}

		public void SetLinearFilterEnable(bool on)
		{
			linearFilter_ = on;
		}

		public Graphics BeginDraw()
		{
			graphics_ = new Graphics();
			return graphics_;
		}

		public void EndDraw()
		{
			lastFrame_ = graphics_;
			drawingForm_ = null;
			if (frameDrawn_ != null) frameDrawn_();
		}
	}
}

namespace bririlin.unity.graphics
{
	using bririlin.unity.ui;

	// An offscreen layer of the renderer: the game's render method draws into it, statics once, dynamics every frame.
	// The stand-in draws straight through to the frame's graphics.
	public class Offscreen
	{
		public delegate bool RenderMethod(Graphics g, Offscreen offscreen);
		public delegate int[] GetLayoutMethod();

		private readonly RenderMethod render_;
		private bool empty_ = true;
		private bool disposed_;

		private Offscreen(RenderMethod render)
		{
			render_ = render;
		}

		public static Offscreen CreateOffscreen(RenderMethod render, object parent, GetLayoutMethod layout, int flags)
		{
			return new Offscreen(render);
		}

		// Nothing has been rendered into it yet.
		public bool IsEmpty
		{
			get { return empty_; }
		}

		// Runs the render method into g.
		public bool Draw(Graphics g)
		{
			if (disposed_) return false;
			bool drawn = render_(g, this);
			empty_ = false;
			return drawn;
		}

		public void RenderStatics()
		{
		}

		public void SetStaticsTransform(float x, float y, float rotation, float scaleX, float scaleY)
		{
		}

		public void SetDynamicsTransform(float x, float y, float rotation, float scaleX, float scaleY)
		{
		}

		public void Clear(int r, int g, int b, int a)
		{
			empty_ = true;
		}

		public void Dispose()
		{
			disposed_ = true;
		}
	}
}
