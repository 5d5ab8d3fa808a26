/*
 * Holds one record's four arrays, sized when the record is built, and turns them into bytes and
 * back. ToBytes writes each array as its count and then its elements. FromBytes reads them in the
 * same order into the arrays that already exist, so a record must be built with its sizes before
 * it is read.
 */
using System.IO;

namespace main
{
	// One saved record: ints, strings, byte tables and longs, written as bytes to a record store.
	public class SaveData
	{
		public int[] ints;
		public string[] strs;
		public byte[][] bins;
		public long[] lngs;

		public SaveData(int intCount, int strCount, int[] binSizes, int lngCount)
		{
			ints = new int[intCount];
			strs = new string[strCount];
			bins = new byte[binSizes.Length][];
			for (int i = 0; i < binSizes.Length; i++) {
				bins[i] = new byte[binSizes[i]];
			}
			lngs = new long[lngCount];
		}

		public byte[] ToBytes()
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms);
			w.Write(ints.Length);
			foreach (int v in ints) w.Write(v);
			w.Write(strs.Length);
			foreach (string s in strs) {
				// The flag before each string lets a null string come back as null, because
				// BinaryWriter cannot write a null string.
				w.Write(s != null);
				if (s != null) w.Write(s);
			}
			w.Write(bins.Length);
			foreach (byte[] b in bins) {
				w.Write(b.Length);
				w.Write(b);
			}
			w.Write(lngs.Length);
			foreach (long v in lngs) w.Write(v);
			w.Flush();
			return ms.ToArray();
		}

		// Reads what ToBytes wrote over this record's arrays; a shorter saved array keeps the rest.
		public void FromBytes(byte[] data)
		{
			BinaryReader r = new BinaryReader(new MemoryStream(data));
			int n = r.ReadInt32();
			for (int i = 0; i < n; i++) Keep(ints, i, r.ReadInt32());
			n = r.ReadInt32();
			for (int i = 0; i < n; i++) {
				string s = r.ReadBoolean() ? r.ReadString() : null;
				if (i < strs.Length) strs[i] = s;
			}
			n = r.ReadInt32();
			for (int i = 0; i < n; i++) {
				byte[] b = r.ReadBytes(r.ReadInt32());
				// A saved table longer than the record's is cut to fit, but all of its bytes are
				// still read, so the next table starts at the right place in the stream.
				if (i < bins.Length) System.Array.Copy(b, bins[i], System.Math.Min(b.Length, bins[i].Length));
			}
			n = r.ReadInt32();
			for (int i = 0; i < n; i++) {
				long v = r.ReadInt64();
				if (i < lngs.Length) lngs[i] = v;
			}
		}

		private static void Keep(int[] a, int i, int v)
		{
			if (i < a.Length) a[i] = v;
		}
	}
}
