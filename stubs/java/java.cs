// Stand-in for the maker's java.* emulation layer (the game was ported from Java):
// boxing classes, System, Thread, string helpers and the legacy Vector.
using System;
using System.Collections.Generic;

namespace java.lang
{
	public class JInteger
	{
		private readonly int value_;

		public JInteger(int value)
		{
			value_ = value;
		}

		public int IntValue()
		{
			return value_;
		}

		public static int ParseInt(string s)
		{
			// Surrounding whitespace is trimmed here, whereas Java's Integer.parseInt rejects it
			// with NumberFormatException.
			return int.Parse(s.Trim());
		}

		public override bool Equals(object o)
		{
			return o is JInteger && ((JInteger)o).value_ == value_;
		}

		public override int GetHashCode()
		{
			return value_;
		}

		public override string ToString()
		{
			return value_.ToString();
		}
	}

	/// <summary>
	/// Unlike Java's Long, this class has no value equality, so two instances holding the same
	/// number compare unequal.
	/// </summary>
	public class JLong
	{
		private readonly long value_;

		public JLong(long value)
		{
			value_ = value;
		}

		public long LongValue()
		{
			return value_;
		}

		public static long ParseLong(string s)
		{
			return long.Parse(s.Trim());
		}

		public override string ToString()
		{
			return value_.ToString();
		}
	}

	public static class JString
	{

		public static string ValueOf(int v)
		{
			return v.ToString();
		}
	}

	public static class StringEx
	{
		public static string SubstringJ(string s, int begin, int end)
		{
			return s.Substring(begin, end - begin);
		}

		public static int Length(string s)
		{
			return s.Length;
		}
	}

	public static class JMath
	{
		public static int Abs(int v)
		{
			// int.MinValue throws OverflowException here, where Java's Math.abs returns it
			// unchanged.
			return Math.Abs(v);
		}

		public static float Abs(float v)
		{
			return Math.Abs(v);
		}
	}

	public static class JSystem
	{
		// The clock the game paces its frames by; a test may replace it.
		public static Func<long> clock_ = () => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

		public static long CurrentTimeMillis()
		{
			return clock_();
		}

		public static void Arraycopy(Array src, int srcPos, Array dest, int destPos, int length)
		{
			Array.Copy(src, srcPos, dest, destPos, length);
		}
	}

	public static class JThread
	{
		public static void Sleep(long ms)
		{
			System.Threading.Thread.Sleep((int)ms);
		}
	}

	public static class JTool
	{
		// new int[a][b]… as in Java: every level filled with arrays; a last level of objects that can be
		// made without arguments (vectors) filled with new ones.
		public static T MakeArray<T>(int[] lengths)
		{
			return (T)(object)Make(typeof(T), lengths, 0);
		}

		private static Array Make(Type type, int[] lengths, int depth)
		{
			Type element = type.GetElementType();
			Array a = Array.CreateInstance(element, lengths[depth]);
			for (int i = 0; i < a.Length; i++) {
				if (element.IsArray) {
					// Dimensions left unsized get zero-length arrays here, where Java leaves them
					// null.
					a.SetValue(depth + 1 < lengths.Length ? Make(element, lengths, depth + 1) : Array.CreateInstance(element.GetElementType(), 0), i);
				} else if (element.IsClass && element.GetConstructor(Type.EmptyTypes) != null) {
					a.SetValue(Activator.CreateInstance(element), i);
				}
			}
			return a;
		}
	}
}

namespace java.util
{
	public class Vector
	{
		private readonly List<object> items_ = new List<object>();

		public void AddElement(object o)
		{
			items_.Add(o);
		}

		public void InsertElementAt(object o, int index)
		{
			items_.Insert(index, o);
		}

		public int Size()
		{
			return items_.Count;
		}

		public object ElementAt(int index)
		{
			return items_[index];
		}

		public void SetElementAt(object o, int index)
		{
			items_[index] = o;
		}

		public void RemoveElementAt(int index)
		{
			items_.RemoveAt(index);
		}

		public bool RemoveElement(object o)
		{
			return items_.Remove(o);
		}

		public void RemoveAllElements()
		{
			items_.Clear();
		}

		public int IndexOf(object o)
		{
			return items_.IndexOf(o);
		}
	}
}
