/*
 * Reads the rows of the character, motion-set and projectile tables into objects, and lets a
 * character be reset, equipped and measured against the shared item, skill and character arrays of
 * apdat_. Load takes the table values, NewGame puts the changeable ones back before play, and
 * GetStatus, SetEquip and GetPet then look items up by the ids in equip_. A single object, built
 * on first use, keeps the ban-word list and tests names against it.
 */
namespace data
{
	// A character of the game (res/characters.txt): villagers, fighters, animals.
	public partial class Character : BaseData
	{
		//	表の列
		public const int COL_ID = 0;
		public const int COL_NAME = 1;
		public const int COL_TYPE = 2;
		public const int COL_FLAG = 3;
		public const int COL_RATIO = 4;
		public const int COL_TALK = 5;
		public const int COL_OMIT = 6;
		public const int COL_GENDER = 7;
		public const int COL_SOLDIER = 8;
		public const int COL_SKILL = 9;
		public const int COL_COST = 10;
		/// <summary>
		/// The six status columns follow one another, so a row's indexes 11 to 16 hold them.
		/// </summary>
		public const int COL_STATUS = 11;

		//	能力値
		public const int STATUS_MAX = 6;
		public const int LEVEL_MAX = 50;
		public static readonly string[] STATUSNAME = { "体力", "忍術", "体術", "知力", "攻撃力", "防御力" };
		public static readonly string[] STATUSNAME_OMIT = { "体", "忍", "術", "知", "攻", "防" };
		public static readonly string[] STATUSNAME_2CHARA = { "体力", "忍術", "体術", "知力", "攻撃", "防御" };
		public static readonly int[] STATUSMAX = { 999, 999, 999, 999, 999, 999 };
		/// <summary>
		/// These are index lists into the status arrays above: MAIN_STATUS picks the first four,
		/// OFFDEF_STATUS the last two, OFFHP_STATUS the first and the last two.
		/// </summary>
		public static readonly int[] MAIN_STATUS = { 0, 1, 2, 3 };
		public static readonly int[] OFFDEF_STATUS = { 4, 5 };
		public static readonly int[] OFFHP_STATUS = { 0, 4, 5 };

		//	装備
		public const int EQUIP_MAX = 4;
		public static readonly string[] EQUIPNAME = { "武器", "装飾品", "防具", "動物" };
		public static readonly string[] EQUIPNAME_OMIT = { "武", "飾", "防", "動" };
		public static readonly string[] EQUIPNAME_LONG2 = { "新しい武器", "新しい装飾品", "新しい防具", "新しい動物" };
		public static readonly string[] FORMATIONNAME = { "前衛", "中衛", "後衛" };

		//	兵種の系統 [系統][0]=代表
		public static Character[][] seriesTable_ = new Character[0][];

		public string name_;
		public string omit_;
		public int type_;				//	0=村人,3=動物
		public float ratioValue_;		//	出現率
		public int talk_;				//	会話の顔
		public int gender_;				//	0=男,1=女
		public int soldierType_;		//	0=鉄砲,1=弓,2=足軽,3=騎馬
		public int skill_ = -1;
		public int cost_;
		public int level_;
		public int state_;				//	2=里にいる
		public bool join_;				//	合戦に参加
		public int formation_;
		public int appearBase_;			//	旅人の来る間隔
		public int appearTime_;
		public int shadow_;
		public int[] status_ = new int[STATUS_MAX];
		public int[] baseStatus_ = new int[STATUS_MAX];
		public int[] equip_ = new int[EQUIP_MAX];
		/// <summary>
		/// They keep the flag and skill as the table gave them, so NewGame can undo what play
		/// changed in flag_ and skill_.
		/// </summary>
		private int loadedFlag_;
		private int loadedSkill_;

		public void Load(object source)
		{
			// A source that is not a string array throws InvalidCastException, a missing column
			// IndexOutOfRangeException, and a column that is not a number FormatException.
			string[] row = (string[])source;
			id_ = int.Parse(row[COL_ID]);
			name_ = row[COL_NAME];
			type_ = int.Parse(row[COL_TYPE]);
			flag_ = loadedFlag_ = int.Parse(row[COL_FLAG]);
			// The invariant culture makes a ratio such as 0.5 parse the same on a device whose
			// locale writes decimals with a comma.
			ratioValue_ = float.Parse(row[COL_RATIO], System.Globalization.CultureInfo.InvariantCulture);
			talk_ = int.Parse(row[COL_TALK]);
			omit_ = row[COL_OMIT];
			gender_ = int.Parse(row[COL_GENDER]);
			soldierType_ = int.Parse(row[COL_SOLDIER]);
			skill_ = loadedSkill_ = int.Parse(row[COL_SKILL]);
			cost_ = int.Parse(row[COL_COST]);
			for (int i = 0; i < STATUS_MAX; i++) {
				baseStatus_[i] = int.Parse(row[COL_STATUS + i]);
			}
			appearBase_ = GAME_DAY;
		}

		public const int GAME_DAY = 240;

		// Back to the table's values for a new game.
		public void NewGame()
		{
			flag_ = loadedFlag_;
			skill_ = loadedSkill_;
			level_ = 1;
			state_ = 0;
			join_ = false;
			formation_ = 0;
			// status_ starts as a copy of the table's values, so play changes status_ and leaves
			// baseStatus_ for the next new game; every slot is then emptied with -1.
			System.Array.Copy(baseStatus_, status_, STATUS_MAX);
			for (int i = 0; i < EQUIP_MAX; i++) {
				equip_[i] = -1;
			}
		}

		// The status with the bonuses of what it wears.
		public int GetStatus(int s)
		{
			int v = status_[s];
			for (int i = 0; i < EQUIP_MAX; i++) {
				// Each worn item adds its bonus for this status: 990 plus a +20 weapon gives 1010,
				// clamped to 999, and a negative sum gives 0.
				if (equip_[i] >= 0) v += apdat_.itemData_[equip_[i]].equipStatus_[s];
			}
			return main.AppData.Clamp(v, 0, STATUSMAX[s]);
		}

		public void ChangeState(int state)
		{
			state_ = state;
		}

		public int firstFormation_ = -1;

		public ItemData GetEquip(int slot)
		{
			return equip_[slot] < 0 ? null : apdat_.itemData_[equip_[slot]];
		}

		// What is worn is not in stock: the old item goes back, the new one leaves it.
		public void SetEquip(int slot, int itemId)
		{
			// The old item goes back before the new one is taken, so setting the same item again
			// nets +1 then -1; an itemId of -1 only takes the slot off.
			if (equip_[slot] >= 0) apdat_.itemData_[equip_[slot]].stock_++;
			if (itemId >= 0) apdat_.itemData_[itemId].stock_--;
			equip_[slot] = itemId;
		}

		public bool CheckVillage()
		{
			return state_ == 2;
		}

		public bool CheckMaxLevel()
		{
			return level_ >= LEVEL_MAX;
		}

		// What training to the next level costs.
		public int GetLevelUpCost()
		{
			// The cost grows with the square of the level: level 3 costs 900, level 10 costs
			// 10000.
			return 100 * level_ * level_;
		}

		// What recruiting costs.
		public int GetCost()
		{
			return cost_;
		}

		public int GetMarchCost(LordData lord)
		{
			// For example, level 5 under a lord with field_ 2 costs 50 + 10 = 60.
			return 10 * level_ + lord.field_ * 5;
		}

		public int GetSoldierType()
		{
			return soldierType_;
		}

		public SkillData GetSkill()
		{
			return skill_ < 0 ? null : apdat_.skillData_[skill_];
		}

		// The animal it rides or keeps: the character the animal item in its last slot stands for.
		public Character GetPet()
		{
			int item = equip_[EQUIP_MAX - 1];
			// Only an item whose first special value is 1 names an animal; its second value is the
			// index into characters_.
			if (item < 0 || apdat_.itemData_[item].equipSpecial_[0] != 1) return null;
			return apdat_.characters_[apdat_.itemData_[item].equipSpecial_[1]];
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
			// A frame list such as "3,4,5" gives {3, 4, 5}; an empty column throws
			// FormatException.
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
		public int sebL_;
		public int sebR_;
		public int image_;

		// Whether it bursts where it lands.
		public bool CheckExplosion()
		{
			return Check(16);
		}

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
			// The ban-word table is read once, on the first call, and kept.
			if (instance_ == null) instance_ = new StreamingData();
			return instance_;
		}

		public bool CheckIfHaveBanWord(string text)
		{
			if (text == null) return false;
			foreach (string w in banWords_) {
				// Empty words are skipped, because Contains with an empty string is true for any
				// text and would ban every name.
				if (w.Length > 0 && text.Contains(w)) return true;
			}
			return false;
		}
	}
}
