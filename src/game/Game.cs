using System.Collections.Generic;
using java.util;

namespace game
{
	// A building on the map: a facility, a shop or a house.
	public partial class Building
	{
		public string name_;
		public bool isNameChange_;
		public data.ChipModel model_;
		public int saleItem_ = -1;
		public Human human_;
		public MapChip mapchip_;
		public int lastMonthProfit_ = -1;
		public int visitorNum_;

		// Its spec: 0 = the kind of its effect (-1 none), 1 = its value.
		public int GetSpec(int i)
		{
			return model_.GetSpec(i);
		}

		public int GetVisitorNum()
		{
			return visitorNum_;
		}
	}

	// What a traveller bought: {building id, item id, money}.
	public class BuyLog : List<int[]>
	{
		public int Size()
		{
			return Count;
		}

		public int[] ElementAt(int i)
		{
			return this[i];
		}
	}

	// A person walking the village: a resident or a traveller.
	public partial class Human
	{
		public int charaIndex_;
		public Building house_;
		public BuyLog buyLog_ = new BuyLog();

		public data.Character GetCharacter()
		{
			return main.AppData.GetInstance().characters_[charaIndex_];
		}
	}

	// A square of the map.
	public partial class MapChip
	{
		public int xi_;
		public int yi_;
	}

	// The village map: its chips, and the buildings of each model.
	public partial class Map
	{
		public MapChip[][] mapchips_;
		public Vector[] modelTable_;
	}
}
