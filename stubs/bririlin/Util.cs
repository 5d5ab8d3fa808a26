// Stand-in for the maker's framework: utilities (bririlin.unity.util), record stores (bririlin.unity.io),
// touches and the surface (bririlin.unity.surface), math and easing helpers, the config base class.
using System;
using System.Collections.Generic;
using System.IO;

namespace bririlin.common.cfg
{
	// The framework's empty base of the game's configuration (cfg.MyConfig holds the flags).
	public class Config
	{
	}
}

namespace bririlin.unity.util
{
	// A vector with its backing array open, as the game reads it.
	public class FastVector
	{
		public object[] elementData = new object[8];
		public int elementCount;

		public void AddElement(object o)
		{
			if (elementCount == elementData.Length) Array.Resize(ref elementData, elementData.Length * 2);
			elementData[elementCount++] = o;
		}

		public int Size()
		{
			return elementCount;
		}

		public object ElementAt(int index)
		{
			if (index >= elementCount) throw new IndexOutOfRangeException();
			return elementData[index];
		}

		public void SetElementAt(object o, int index)
		{
			elementData[index] = o;
		}

		public int IndexOf(object o)
		{
			for (int i = 0; i < elementCount; i++) {
				if (Equals(elementData[i], o)) return i;
			}
			return -1;
		}

		public void RemoveElementAt(int index)
		{
			Array.Copy(elementData, index + 1, elementData, index, elementCount - 1 - index);
			elementData[--elementCount] = null;
		}

		public bool RemoveElement(object o)
		{
			int i = IndexOf(o);
			if (i < 0) return false;
			RemoveElementAt(i);
			return true;
		}

		public void RemoveAllElements()
		{
			Array.Clear(elementData, 0, elementCount);
			elementCount = 0;
		}

		// Empties it, keeping its buffer as it is.
		public void RemoveAllElementsKeep()
		{
			elementCount = 0;
		}
	}

	public static class Log
	{
		public static void Info(object o)
		{
			UnityEngine.Debug.Log(o);
		}
	}

	public static class BitUtil
	{
		public static int Off(int value, int bits)
		{
			return value & ~bits;
		}

		public static bool Check(int value, int bits)
		{
			return (value & bits) != 0;
		}

		// Two halves in one int: high in the upper bits.
		public static int Join(short high, short low)
		{
			return high << 16 | (low & 0xFFFF);
		}

		public static int Join(sbyte high, sbyte low)
		{
			return (high & 0xFF) << 8 | (low & 0xFF);
		}
	}

	public static class StringUtil
	{
		// Pads s to width with pad: on the left by default, on the right when left is false.
		public static string FormatString(string s, int width, char pad, bool left)
		{
			return left ? s.PadLeft(width, pad) : s.PadRight(width, pad);
		}

		public static string FormatString(string s, int width, char pad)
		{
			return FormatString(s, width, pad, true);
		}

		public static string[] Split(string s, string separator)
		{
			return s.Split(new string[] { separator }, StringSplitOptions.None);
		}
	}
}

namespace bririlin.unity.io
{
	// Numbered record stores kept as files: NINJA_SAVE_DIR/store<N>/<record>.
	public class RecordStore
	{
		private readonly int store_;

		private RecordStore(int store)
		{
			store_ = store;
		}

		public static string Folder(int store)
		{
			string dir = Environment.GetEnvironmentVariable("NINJA_SAVE_DIR");
			if (string.IsNullOrEmpty(dir)) dir = "save";
			return Path.Combine(dir, "store" + store);
		}

		public static byte[] ReadRecord(int store, int record)
		{
			string path = Path.Combine(Folder(store), record + ".rec");
			return File.Exists(path) ? File.ReadAllBytes(path) : null;
		}

		public static void WriteRecord(int store, int record, byte[] data)
		{
			Directory.CreateDirectory(Folder(store));
			File.WriteAllBytes(Path.Combine(Folder(store), record + ".rec"), data);
		}

		public static RecordStore OpenRecordStore(int store)
		{
			Directory.CreateDirectory(Folder(store));
			return new RecordStore(store);
		}

		public void RemoveAllRecord()
		{
			foreach (string f in Directory.GetFiles(Folder(store_), "*.rec")) File.Delete(f);
		}

		public void CloseRecordStore()
		{
		}
	}
}

namespace bririlin.unity.surface
{
	public class TouchEvent
	{
		public readonly int x_;
		public readonly int y_;

		public TouchEvent(int x, int y)
		{
			x_ = x;
			y_ = y;
		}
	}

	// Extra settings of a touch area: a flag, margins around it, values it sets besides its own.
	public class TouchOption
	{
		public int flag_;
		public int[] margin_ = new int[4];
		public int[] values_;
		public int[] extendValues_;		//	what a tap on the area hands on beside its value

		public static TouchOption Create()
		{
			return new TouchOption();
		}

		public static TouchOption Create(int flag)
		{
			return new TouchOption { flag_ = flag };
		}

		public static TouchOption Create(int[] values)
		{
			return new TouchOption { values_ = values };
		}

		public TouchOption Margin(int left, int right, int top, int bottom)
		{
			margin_ = new int[] { left, right, top, bottom };
			return this;
		}

		public TouchOption ExtendValues(params int[] values)
		{
			extendValues_ = values;
			return this;
		}

		public TouchOption Flag(int flag)
		{
			flag_ |= flag;
			return this;
		}
	}

	// The phone's surface: it turns with the device.
	public class SurfaceManager
	{

		public void CheckScreenRotation()
		{
			CheckScreenRotation(false);
		}

		public void CheckScreenRotation(bool force)
		{
		}
	}
}

namespace bririlin.unity.math
{
	public static class BririlinMath
	{
		// Whether two rectangles (x, y, w, h) overlap.
		public static bool CheckHitRect(float x1, float y1, float w1, float h1, float x2, float y2, float w2, float h2)
		{
			return x1 < x2 + w2 && x2 < x1 + w1 && y1 < y2 + h2 && y2 < y1 + h1;
		}
	}
}

namespace bririlin.unity.m3d4.util3d
{
	public static class FastMath
	{
		public static float Abs(float v)
		{
			return Math.Abs(v);
		}

		public static float Sqrt(float v)
		{
			return (float)Math.Sqrt(v);
		}

		// In degrees.
		public static float Sin(float deg)
		{
			return (float)Math.Sin(deg * Math.PI / 180);
		}

		public static float Cos(float deg)
		{
			return (float)Math.Cos(deg * Math.PI / 180);
		}
	}
}

namespace bririlin.unity.graph
{
	public static class Graph
	{
		// From a to b over frames steps at step t (clamped); power > 0 eases out, < 0 eases in, 0 is linear.
		public static int Easing(int a, int b, int frames, int t)
		{
			return Easing(a, b, frames, t, 0);
		}

		public static int Easing(int a, int b, int frames, int t, int power)
		{
			if (frames <= 0 || t >= frames) return b;
			if (t <= 0) return a;
			double r = (double)t / frames;
			double p = 1 + Math.Abs(power) / 40.0;
			if (power > 0) r = 1 - Math.Pow(1 - r, p);
			else if (power < 0) r = Math.Pow(r, p);
			return a + (int)Math.Round((b - a) * r);
		}
	}
}
