namespace data
{
	// A character of the game (res/characters.txt): villagers, fighters, animals.
	public class Character : BaseData
	{
		//	表の列
		public const int COL_ID = 0;
		public const int COL_NAME = 1;
		public const int COL_TYPE = 2;
		public const int COL_FLAG = 3;
		public const int COL_RATIO = 4;
		public const int COL_TALK = 5;

		public string name_;
		public int type_;				//	0=村人,3=動物
		public float ratioValue_;		//	出現率
		public int talk_;				//	会話の顔
		private int loadedFlag_;

		public void Load(object source)
		{
			string[] row = (string[])source;
			id_ = int.Parse(row[COL_ID]);
			name_ = row[COL_NAME];
			type_ = int.Parse(row[COL_TYPE]);
			flag_ = loadedFlag_ = int.Parse(row[COL_FLAG]);
			ratioValue_ = float.Parse(row[COL_RATIO], System.Globalization.CultureInfo.InvariantCulture);
			talk_ = int.Parse(row[COL_TALK]);
		}

		// Back to the table's values for a new game.
		public void NewGame()
		{
			flag_ = loadedFlag_;
		}
	}

	// A set of motions that fighters play (res/motionsets.txt).
	public class MotionSetData : BaseData
	{
		public string name_;
		public int[] frames_;
		private int loadedFlag_;

		public void Load(string[] row)
		{
			id_ = int.Parse(row[0]);
			name_ = row[1];
			flag_ = loadedFlag_ = int.Parse(row[2]);
			frames_ = System.Array.ConvertAll(row[3].Split(','), int.Parse);
		}

		public void NewGame()
		{
			flag_ = loadedFlag_;
		}
	}

	// A kind of projectile (res/flights.txt): its speed and how it flies.
	public class FlightData : BaseData
	{
		public string name_;
		public int type_;			//	0=弾(着地),4=跳ねる
		public float speed_;

		public void Load(string[] row)
		{
			id_ = int.Parse(row[0]);
			name_ = row[1];
			type_ = int.Parse(row[2]);
			speed_ = float.Parse(row[3], System.Globalization.CultureInfo.InvariantCulture);
			flag_ = int.Parse(row[4]);
		}
	}

	// Words that may not be used in names (res/banwords.txt).
	public class StreamingData
	{
		private static StreamingData instance_;
		private readonly string[] banWords_;

		private StreamingData()
		{
			string[][] rows = main.AppData.ReadTable("banwords");
			banWords_ = new string[rows.Length];
			for (int i = 0; i < rows.Length; i++) banWords_[i] = rows[i][0];
		}

		public static StreamingData GetInstance()
		{
			if (instance_ == null) instance_ = new StreamingData();
			return instance_;
		}

		public bool CheckIfHaveBanWord(string text)
		{
			if (text == null) return false;
			foreach (string w in banWords_) {
				if (w.Length > 0 && text.Contains(w)) return true;
			}
			return false;
		}
	}
}
