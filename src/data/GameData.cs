using java.util;
using bririlin.unity.ui;

namespace data
{
	// An item: materials, products, equipment and animals (res/items.txt).
	public partial class ItemData : BaseData
	{
		/// <summary>
		/// Indexed by category_.
		/// </summary>
		public static readonly string[] CATEGORYNAMES = { "武器", "装飾", "防具", "お守り", "動物", "書物", "薬", "商品" };

		public string name_;
		public string explain_;
		public int icon_;
		public int category_;			//	4=動物,7=商品
		public int state_;				//	1=研究可,2=研究中,3=入手済み
		public int price_;
		public int basePrice_;
		public int buyNum_;
		public int stock_;
		public int saleNum_;
		public bool infinitySale_;
		public bool new_;
		public int labCost_;
		public int labTimeMax_ = -1;
		public int[] equipStatus_ = new int[Character.STATUS_MAX];
		public int[] equipSpecial_ = new int[2];
		public int[][] productMaterial_ = new int[0][];
		public int[] saleFacility_ = new int[0];
		public int[][] purchaseScript_;
		public int[][] labScript_;
		public int shot_;				//	飛ばす物
	}

	// A kind of map chip: ground, road, water and each kind of building (res/chipmodels.txt).
	public partial class ChipModel : BaseData
	{
		public static readonly string[] SPECEFFNAMES_LONG = { "集客力", "生産力", "防御力", "癒し" };

		public string name_;
		public int type_;				//	1=家,3=店,5=材料,7=引継ぎ
		public int state_;
		public int seb_;
		public int frame_;
		public int price_;
		public int haveNum_;
		public bool new_;
		public int lastMonthProfit_ = -1;
		public int height_;
		public int execItem_ = -1;
		public int[] data_ = new int[1];
		public int[][][] depthLayers_ = new int[0][][];

		public void ChangeState(int state)
		{
			state_ = state;
		}

		public Seb GetSeb()
		{
			// seb_ packs the chip resource in its thousands and the image in the rest: 2015 is
			// resChip_[2], image 15.
			return main.AppData.GetInstance().resChip_[seb_ / 1000].seb[seb_ % 1000];
		}
	}

	// A lord of the world map (res/lords.txt): [0] is the shogunate, the player's side.
	public partial class LordData : BaseData
	{
		public static readonly string[] SOLDIERTYPENAMES = { "足軽", "弓", "鉄砲", "騎馬" };
		public static readonly string[] SOLDIERTYPENAMES_LONG = { "足軽隊", "弓隊", "鉄砲隊", "騎馬隊" };

		public string name_;
		public string fname_;
		public int kamon_ = -1;
		public int type_;				//	1=大名,2=山賊,3=鍛錬,4=一揆,5=徳川
		public int state_;				//	1=攻略可,2=攻略済み
		public int field_;
		public int flagNo_;
		public int[][] winItems_ = new int[0][];
		public int[] soldiersChara_ = new int[4];
		public int[] soldierAddition_ = new int[4];
		public int[] soldierUpCount_ = new int[4];
		public int[][] joinCharacters_ = new int[0][];
		public int[] position_ = new int[2];
		public int[] lordlessChara_ = new int[0];
		public int customer_ = -1;
		public int talker_;
		public int rewardMoney_;
		public int worldChip_;
		public int[][] winScript_ = new int[0][];

		public int GetWorldChip()
		{
			return worldChip_;
		}

		public int GetRewardMoney()
		{
			return rewardMoney_;
		}

		public int[][] GetWinScript()
		{
			return winScript_;
		}

		// Whether the win item i is had already (or there is none, only money).
		public bool CheckGetWinItem(int i)
		{
			// An item id of -1 means the reward is money only.
			int item = winItems_[i][0];
			return item == -1 || main.AppData.GetInstance().itemData_[item].stock_ > 0;
		}

		// After a war the lords that still stand gather more soldiers.
		public void UpdatePower()
		{
			// A lord already taken (state 2) gathers no more soldiers.
			if (state_ == 2) return;
			for (int i = 0; i < soldierPower_.Length; i++) {
				// An empty troop stays empty. Growth is a tenth, rounded down: 95 becomes 104, but
				// 9 stays 9. The total never passes POWER_LIMIT.
				if (soldierPower_[i] > 0) soldierPower_[i] = System.Math.Min(soldierPower_[i] + soldierPower_[i] / 10, POWER_LIMIT);
			}
		}
	}

	// A territory of the world map (res/territories.txt).
	public partial class TerritoryData : BaseData
	{
		public string name_;
		public int area_;
		public int ruler_;
		public int lord_;
		public int cost_;
		public bool capture_;
		public int state_;				//	0=見えない,1=見える,2=里の土地
		public int[] center_ = new int[2];
		public int[] rect_ = new int[4];
		public Vector mapchips_ = new Vector();
		public int[][] outlines_ = new int[0][];
		public int[][] execsScript_ = new int[0][];

		public bool CheckVisible()
		{
			return state_ != 0;
		}
	}

	// A skill of a character (res/skills.txt).
	public partial class SkillData : BaseData
	{
		public int type_;
		public int[] data_ = new int[1];
		public string name_;
		public string explain_;
		public int icon_;
	}

	// A battle field (res/stages.txt).
	public partial class StageData : BaseData
	{
		public string name_;
		public int lines_;
		public int distance_;
		public int[][] roadList_ = new int[0][];				//	{地面のID, 始まりのx, 長さ}
		public int[][][] objects_ = new int[0][][];			//	[層][道]
		public int[][][] referTable_ = new int[0][][];
	}

	// An object of a battle field's scenery (res/stageobjects.txt).
	public partial class StageObjectData : BaseData
	{
		public int type_;
		public int width_;
		public int scroll_ = 1;
		public int altitude_;
		public int slopeUp_ = -1;
		public int slopeDown_ = -1;
		public int[] coord_ = new int[2];
		public int[] brect_ = new int[4];
		public int[] image_ = { 0, -1, -1 };
	}
}

namespace data
{
	public partial class ItemData
	{
		public int equipTerm_;			//	4=男,8=女

		public int GetIcon()
		{
			return icon_;
		}

		public void ChangeState(int state)
		{
			state_ = state;
		}

		// The equipment slot the item goes in, -1 when it is not worn.
		public int GetEquipPosition()
		{
			// Weapon to slot 0, ornament to 1, armor to 2, animal to 3. Charms, books, medicine
			// and goods are not worn.
			switch (category_) {
			case 0:
				return 0;
			case 1:
				return 1;
			case 2:
				return 2;
			case 4:
				return 3;
			}
			return -1;
		}

		public bool CheckEquip()
		{
			return GetEquipPosition() >= 0;
		}

		public bool CheckEquipTerm(int bit)
		{
			return (equipTerm_ & bit) != 0;
		}

		// Each one bought makes the next dearer by a tenth of its first price.
		public void RaisePrice()
		{
			// A base price of 250 adds 25 each time. Below 10 the rise is still 1.
			price_ += System.Math.Max(1, basePrice_ / 10);
		}
	}

	public partial class ChipModel
	{
		public int[] spec_ = { -1, 0 };
		public int width_ = 1;
		public int depth_ = 1;

		public int GetSpec(int i)
		{
			return spec_[i];
		}

		public int GetWidthNum(int frame)
		{
			return width_;
		}

		public int GetHeightNum(int frame)
		{
			return depth_;
		}
	}

	public partial class LordData
	{
		public int[] soldierPower_ = new int[4];
		public int soldierMax_ = 20;
		public int[][] execScript_ = new int[0][];
		public int[][] loseScript_ = new int[0][];

		public int[][] GetExecScript()
		{
			return execScript_;
		}

		public int[][] GetJoinCharacters()
		{
			return joinCharacters_;
		}
		public int marchCost_;

		public const int POWER_LIMIT = 1000;
		public const int POWER_ADD = 5;			//	増強1回分の兵力

		// The troop of the type: its strength, with what strengthening added.
		public int GetSoldierPowerMax(int type)
		{
			// Power 990 with 3 strengthenings gives 1005, which is held to 1000.
			return System.Math.Min(soldierPower_[type] + soldierAddition_[type] * POWER_ADD, POWER_LIMIT);
		}

		public int GetSoldierPowerMaxLimit()
		{
			return POWER_LIMIT;
		}

		// Each strengthening of a type costs more than the one before.
		public int GetSoldierUpCost(int type)
		{
			// The first strengthening costs 200, the second 400.
			return 200 * (soldierUpCount_[type] + 1);
		}

		// A war of corps: the daimyos' (types 1 and 5), and the shogunate's army that fights beside the village against them
		// (ActionForm makes side 0's soldiers from its lord when that lord answers true).
		public bool CheckCorpsBattle()
		{
			// The general lord is matched by reference.
			return type_ == 1 || type_ == 5 || this == apdat_.lordGeneral_;
		}

		public int GetMarchCost()
		{
			return marchCost_;
		}

		public int GetMarchCost(int[] charaIds)
		{
			// The lord's own march cost, plus each character's cost against this lord.
			int cost = marchCost_;
			main.AppData apdat = main.AppData.GetInstance();
			foreach (int id in charaIds) cost += apdat.characters_[id].GetMarchCost(this);
			return cost;
		}
	}
}

namespace data
{
	// A condition that fires its event once (res/conditions.txt): the village's money, people, buildings,
	// age or visitors reaching a value.
	public class ConditionData : BaseData
	{
		public int level_;
		public int event_;
		public int kind_;
		public int value_;

		public void Load(string[] row)
		{
			// The row needs at least four integer fields, or int.Parse throws.
			level_ = int.Parse(row[0]);
			event_ = int.Parse(row[1]);
			kind_ = int.Parse(row[2]);
			value_ = int.Parse(row[3]);
		}

		// Its event has not been seen yet.
		public override bool CheckNotFind()
		{
			return !apdat_.CheckAlreadyEvent(event_);
		}

		// The condition holds: the event is shown.
		public override bool CheckTerm()
		{
			// Reaching the value counts as holding it. Holding it also fires the event, with the
			// value passed as text.
			if (Measure() < value_) return false;
			apdat_.ExecEvent(event_, value_.ToString());
			return true;
		}

		private long Measure()
		{
			switch (kind_) {
			case 0:
				return apdat_.save_.lngs[0];
			case 1:
				return System.Array.FindAll(apdat_.characters_, c => c.CheckVillage()).Length;
			case 2:
				return apdat_.map_.buildings_.Size();
			case 3:
				// Counted in twelves plus the second value: 2 and 3 give 27.
				return apdat_.save_.ints[5] * 12 + apdat_.save_.ints[6];
			}
			// Any other kind sums the visitors of every building, in a long.
			long visitors = 0;
			for (int i = 0; i < apdat_.map_.buildings_.Size(); i++) visitors += ((game.Building)apdat_.map_.buildings_.ElementAt(i)).visitorNum_;
			return visitors;
		}
	}
}
