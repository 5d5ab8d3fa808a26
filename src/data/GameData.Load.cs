/*
 * Fills each data class from one split row of its table and writes or reads the part of it that
 * changes in play. Load parses columns by fixed index, so a table whose columns move must be
 * matched here; Script and Ints turn the list notation of the tables into int arrays for the other
 * loaders. Save and Restore of each class must write and read the same fields in the same order
 * and types, because BinaryReader reads the stream back with no names or lengths.
 */
using System.Globalization;
using System.IO;

namespace data
{
	// The rows of the tables in res/, and the state that a saved game keeps of them.
	public partial class ChipModel
	{
		public const int TYPE_GROUND = 0;
		public const int TYPE_HOUSE = 1;
		public const int TYPE_ROAD = 2;
		public const int TYPE_SHOP = 3;
		public const int TYPE_WATER = 4;
		public const int TYPE_ATTRACTION = 7;
		public const int TYPE_FIELD = 8;
		public const int TYPE_LANDMARK = 10;
		public const int TYPE_CASKET = 11;
		public const int TYPE_MAX = 12;

		public int buildTime_;
		public int visitPrice_;
		public int upkeep_;
		public int product_ = -1;

		public void Load(string[] row)
		{
			id_ = int.Parse(row[0]);
			name_ = row[1];
			type_ = int.Parse(row[2]);
			flag_ = int.Parse(row[3]);
			price_ = int.Parse(row[4]);
			width_ = int.Parse(row[5]);
			depth_ = int.Parse(row[6]);
			height_ = int.Parse(row[7]);
			seb_ = int.Parse(row[8]);
			frame_ = int.Parse(row[9]);
			buildTime_ = int.Parse(row[10]);
			// spec_ takes columns 11 and 12 as a pair.
			spec_ = new int[] { int.Parse(row[11]), int.Parse(row[12]) };
			visitPrice_ = int.Parse(row[13]);
			upkeep_ = int.Parse(row[14]);
			product_ = int.Parse(row[15]);
			state_ = int.Parse(row[16]);
			// A casket's product column is its contents, so it becomes the item it hands out.
			if (type_ == TYPE_CASKET) execItem_ = product_;
			depthLayers_ = new int[FRAME_MAX][][];
			// Each of the four facings gets a single {0, 0} layer.
			for (int i = 0; i < FRAME_MAX; i++) depthLayers_[i] = new int[][] { new int[] { 0, 0 } };
		}

		public const int FRAME_MAX = 4;		//	向き

		public void Save(BinaryWriter w)
		{
			// The order and types here (int, int, bool, int) are the ones Restore reads; changing
			// one side alone misreads every value after it.
			w.Write(state_);
			w.Write(haveNum_);
			w.Write(new_);
			w.Write(lastMonthProfit_);
		}

		public void Restore(BinaryReader r)
		{
			state_ = r.ReadInt32();
			haveNum_ = r.ReadInt32();
			new_ = r.ReadBoolean();
			lastMonthProfit_ = r.ReadInt32();
		}
	}

	public partial class ItemData
	{
		public void Load(string[] row)
		{
			id_ = int.Parse(row[0]);
			name_ = row[1];
			category_ = int.Parse(row[2]);
			state_ = int.Parse(row[3]);
			// The current price and the base price both start at the table's price; only price_ is
			// saved.
			price_ = basePrice_ = int.Parse(row[4]);
			labCost_ = int.Parse(row[5]);
			labTimeMax_ = int.Parse(row[6]);
			icon_ = int.Parse(row[7]);
			equipTerm_ = int.Parse(row[8]);
			explain_ = row[9];
			shot_ = int.Parse(row[10]);
			for (int i = 0; i < Character.STATUS_MAX; i++) equipStatus_[i] = int.Parse(row[11 + i]);
			equipSpecial_ = new int[] { int.Parse(row[17]), int.Parse(row[18]) };
			flag_ = int.Parse(row[19]);
			infinitySale_ = Check(8);
			// The materials come as {item id, count} pairs: "3,2;5,1" gives {{3, 2}, {5, 1}},
			// which Building.Sell takes from stock.
			productMaterial_ = LordData.Script(row[20]);
			// A "-" means no facilities; anything else is a comma list of ids.
			saleFacility_ = row[21] == "-" ? new int[0] : StageData.Ints(row[21]);
		}

		public void Save(BinaryWriter w)
		{
			w.Write(state_);
			w.Write(stock_);
			w.Write(price_);
			w.Write(new_);
			w.Write(buyNum_);
			w.Write(saleNum_);
		}

		public void Restore(BinaryReader r)
		{
			state_ = r.ReadInt32();
			stock_ = r.ReadInt32();
			price_ = r.ReadInt32();
			new_ = r.ReadBoolean();
			buyNum_ = r.ReadInt32();
			saleNum_ = r.ReadInt32();
		}
	}

	public partial class TerritoryData
	{
		public void Load(string[] row)
		{
			id_ = int.Parse(row[0]);
			name_ = row[1];
			ruler_ = int.Parse(row[2]);
			lord_ = int.Parse(row[3]);
			cost_ = int.Parse(row[4]);
			flag_ = int.Parse(row[5]);
			state_ = int.Parse(row[6]);
		}

		public void Save(BinaryWriter w)
		{
			w.Write(state_);
			w.Write(capture_);
		}

		public void Restore(BinaryReader r)
		{
			state_ = r.ReadInt32();
			capture_ = r.ReadBoolean();
		}
	}

	public partial class Character
	{
		public void Save(BinaryWriter w)
		{
			// BinaryWriter prefixes the name with its length, so ReadString gets exactly the same
			// text back.
			w.Write(name_);
			w.Write(flag_);
			w.Write(level_);
			w.Write(state_);
			w.Write(skill_);
			w.Write(formation_);
			// Restore reads as many values as status_ and equip_ hold, six and four, so these
			// arrays must keep their sizes between saving and restoring.
			foreach (int v in status_) w.Write(v);
			foreach (int v in equip_) w.Write(v);
		}

		public void Restore(BinaryReader r)
		{
			name_ = r.ReadString();
			flag_ = r.ReadInt32();
			level_ = r.ReadInt32();
			state_ = r.ReadInt32();
			skill_ = r.ReadInt32();
			formation_ = r.ReadInt32();
			for (int i = 0; i < status_.Length; i++) status_[i] = r.ReadInt32();
			for (int i = 0; i < equip_.Length; i++) equip_[i] = r.ReadInt32();
		}
	}
}

namespace data
{
	public partial class LordData
	{
		public void Load(string[] row)
		{
			id_ = int.Parse(row[0]);
			name_ = row[1];
			fname_ = row[2];
			type_ = int.Parse(row[3]);
			state_ = int.Parse(row[4]);
			field_ = int.Parse(row[5]);
			flagNo_ = int.Parse(row[6]);
			kamon_ = int.Parse(row[7]);
			soldierMax_ = int.Parse(row[8]);
			for (int i = 0; i < 4; i++) {
				soldierPower_[i] = int.Parse(row[9 + i]);
				// A soldier type with no power gets no character: powers {5, 0, 3, 0} give {0, -1,
				// 2, -1}.
				soldiersChara_[i] = soldierPower_[i] > 0 ? i : -1;
			}
			marchCost_ = int.Parse(row[13]);
			talker_ = int.Parse(row[14]);
			customer_ = int.Parse(row[15]);
			rewardMoney_ = int.Parse(row[16]);
			worldChip_ = int.Parse(row[17]);
			position_ = new int[] { int.Parse(row[18]), int.Parse(row[19]) };
			flag_ = int.Parse(row[20]);
			winItems_ = Script(row[21]);
			winScript_ = Script(row[22]);
			execScript_ = Script(row[23]);
		}

		// "a,b;c,d" as {{a, b}, {c, d}}; "-" as none.
		public static int[][] Script(string text)
		{
			// For example, "1,2;3" gives {{1, 2}, {3}}; an empty text is not "-" and throws
			// FormatException in Ints.
			if (text == "-") return new int[0][];
			string[] parts = text.Split(';');
			int[][] script = new int[parts.Length][];
			for (int i = 0; i < parts.Length; i++) script[i] = StageData.Ints(parts[i]);
			return script;
		}

		public void Save(BinaryWriter w)
		{
			w.Write(state_);
			// The arrays are written without their lengths, and Restore reads back as many values
			// as its arrays hold.
			foreach (int v in soldierPower_) w.Write(v);
			foreach (int v in soldierUpCount_) w.Write(v);
			foreach (int v in soldierAddition_) w.Write(v);
		}

		public void Restore(BinaryReader r)
		{
			state_ = r.ReadInt32();
			for (int i = 0; i < soldierPower_.Length; i++) soldierPower_[i] = r.ReadInt32();
			for (int i = 0; i < soldierUpCount_.Length; i++) soldierUpCount_[i] = r.ReadInt32();
			for (int i = 0; i < soldierAddition_.Length; i++) soldierAddition_[i] = r.ReadInt32();
		}
	}
}

namespace data
{
	public partial class SkillData
	{
		public void Load(string[] row)
		{
			id_ = int.Parse(row[0]);
			name_ = row[1];
			type_ = int.Parse(row[2]);
			icon_ = int.Parse(row[3]);
			flag_ = int.Parse(row[4]);
			data_ = new int[] { int.Parse(row[5]) };
			explain_ = row[6];
		}
	}
}

namespace data
{
	public partial class StageData
	{
		public void Load(string[] row)
		{
			id_ = int.Parse(row[0]);
			name_ = row[1];
			lines_ = int.Parse(row[2]);
			distance_ = int.Parse(row[3]);
			string[] roads = row[4].Split(';');
			roadList_ = new int[roads.Length][];
			for (int i = 0; i < roads.Length; i++) roadList_[i] = Ints(roads[i]);
			string[] layers = row[5].Split('|');
			objects_ = new int[layers.Length][][];
			referTable_ = new int[layers.Length][][];
			for (int l = 0; l < layers.Length; l++) {
				string[] placements = layers[l].Split(';');
				objects_[l] = new int[roads.Length][];
				referTable_[l] = new int[roads.Length][];
				for (int r = 0; r < roads.Length; r++) {
					// A road with no placement in a layer gets an empty array: "1,2;;3|4" with
					// three roads gives {1,2}, {}, {3} in layer 0 and {4}, {}, {} in layer 1.
					objects_[l][r] = r < placements.Length && placements[r].Length > 0 ? Ints(placements[r]) : new int[0];
					// referTable_ holds the same array objects as objects_, so a change made
					// through one is seen through the other.
					referTable_[l][r] = objects_[l][r];
				}
			}
		}

		public static int[] Ints(string list)
		{
			// For example, "4,-1,7" gives {4, -1, 7}; any part that is not a number throws
			// FormatException.
			return System.Array.ConvertAll(list.Split(','), int.Parse);
		}
	}

	public partial class StageObjectData
	{
		public void Load(string[] row)
		{
			id_ = int.Parse(row[0]);
			type_ = int.Parse(row[1]);
			flag_ = int.Parse(row[2]);
			width_ = int.Parse(row[3]);
			scroll_ = int.Parse(row[4]);
			altitude_ = int.Parse(row[5]);
			slopeUp_ = int.Parse(row[6]);
			slopeDown_ = int.Parse(row[7]);
			coord_ = new int[] { int.Parse(row[8]), int.Parse(row[9]) };
			brect_ = StageData.Ints(row[10]);
			image_ = StageData.Ints(row[11]);
		}
	}
}
