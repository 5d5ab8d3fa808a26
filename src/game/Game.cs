using System.Collections.Generic;
using bririlin.unity.util;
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
		public int frame_;
		public int buildWait_;
		public int buildMaxWait_;
		public int productTime_;
		public int[] param_ = new int[4];
		public int drawFukidashiNo_ = -1;
		public int drawFukidashiTime_;
		public int drawFukidashiTimeMax_;
		public int fukidashiNo_ = -1;
		public int fukidashiTime_;
		public bool invalidAroundInfluence_;
		public int[] stock_ = new int[0];

		// Its spec: 0 = the kind of its effect (-1 none), 1 = its value.
		public int GetSpec(int i)
		{
			return model_.GetSpec(i);
		}

		public int GetVisitorNum()
		{
			return visitorNum_;
		}

		public int GetHeight()
		{
			return model_.height_;
		}

		public int GetProductItem()
		{
			return -1;	// TODO(#4): what it makes
		}

		public int GetProductTimeMax()
		{
			return 1;	// TODO(#4): how long it takes
		}

		public int GetStockTotal()
		{
			int n = 0;
			foreach (int s in stock_) n += s;
			return n;
		}

		// A balloon over it for a while.
		public void SetFukidashi(int no, int time)
		{
			drawFukidashiNo_ = no;
			drawFukidashiTime_ = 0;
			drawFukidashiTimeMax_ = time;
		}

		// One step of construction and work; true when something changed that the map must redraw.
		public bool Update()
		{
			return false;	// TODO(#4): construction, production and visitors
		}

		public void UpdateAroundInfluence(bool on)
		{
			// TODO(#4): the effect on the buildings around
		}

		// The footprint of the model at (xi, yi) with a margin: {x, y, w, h} in chips.
		public static int[] GetAroundRect(data.ChipModel model, int xi, int yi, int frame, int margin)
		{
			return new int[] { xi - margin, yi - margin, model.GetWidthNum(frame) + margin * 2, model.GetHeightNum(frame) + margin * 2 };
		}

		// How strongly the attraction reaches (xi, yi) of a w × h ring: strongest at the middle.
		public static int GetAttractionEffectPower(int xi, int yi, int w, int h)
		{
			int dx = System.Math.Min(xi, w - 1 - xi);
			int dy = System.Math.Min(yi, h - 1 - yi);
			return System.Math.Min(dx, dy) + 1;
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
		public int characterIndex_;
		public Building house_;
		public Building workshop_;
		public BuyLog buyLog_ = new BuyLog();
		public int state_;				//	1=帰る,2=働く,4=消える,5=施設から出る
		public float x_;
		public float y_;
		public int h_;
		public bool draw_;
		public int drawX_;
		public int drawY_;
		public int headCenterX_;
		public int headTopY_;
		public int flag_;
		public int paintNum_;
		public int[][] paintInfo_ = { new int[9], new int[9], new int[9] };
		private readonly List<int[]> queue_ = new List<int[]>();
		private readonly List<int[]> scripts_ = new List<int[]>();

		public data.Character GetCharacter()
		{
			return main.AppData.GetInstance().characters_[characterIndex_];
		}

		public bool Check(int bit)
		{
			return (flag_ & bit) != 0;
		}

		public int GetHeight()
		{
			return 20;
		}

		public bool Visible()
		{
			return state_ != 2 && state_ != 4;
		}

		public void SetWorkshop(Building building)
		{
			workshop_ = building;
		}

		public void ClearQueue()
		{
			queue_.Clear();
		}

		public void ClearScript()
		{
			scripts_.Clear();
		}

		public int[] GetFirstScript()
		{
			return scripts_.Count == 0 ? null : scripts_[0];
		}

		// The index of the first script of the kind, -1 when there is none.
		public int SearchScript(int kind)
		{
			return scripts_.FindIndex(s => s[0] == kind);
		}

		public void Control(int index)
		{
			// TODO(#4): walking the roads to buildings
		}

		// One step of the person; false when the person has left the village.
		public bool Update(int frame)
		{
			return state_ != 4;	// TODO(#4): the person's state
		}

		public void RecordPosition()
		{
			// TODO(#4): where the person was
		}

		public void UpdatePaintInfo(int offX, int offY)
		{
			drawX_ = (int)x_ + offX;
			drawY_ = (int)(y_ - h_) + offY;
			paintNum_ = 0;	// TODO(#4): the person's sprites
		}
	}

	// A square of the map.
	public partial class MapChip
	{
		public int xi_;
		public int yi_;
		public int territory_ = -1;
		public int drawX_;
		public int drawY_;
		public int altitude_;
		public bool inserted_;
		public int groundModel_;
		public int groundFrame_;
		public int model_;
		public int frame_;
		public int flag_;
		public int slope_ = -1;
		public MapChip parent_;
		public Building building_;

		public bool Check(int bit)
		{
			return (flag_ & bit) != 0;
		}

		public int GetDrawX()
		{
			return drawX_;
		}

		public int GetDrawY()
		{
			return drawY_;
		}

		public int GetDepth()
		{
			return GetDepth(0);
		}

		public int GetDepth(int yOffset)
		{
			return (drawY_ + yOffset) * 100 + drawX_;
		}

		public int GetHeight()
		{
			return GetAltitudeHeight();
		}

		public int GetAltitudeHeight()
		{
			return altitude_ * 15;
		}

		public int GetFrame()
		{
			return frame_;
		}

		public data.ChipModel GetModel()
		{
			return main.AppData.GetInstance().chipModels_[model_];
		}

		public int GetModelId()
		{
			return model_;
		}

		public int GetModelType()
		{
			return GetModel().type_;
		}

		public MapChip GetParent()
		{
			return parent_ ?? this;
		}

		public int GetSlopeIndex()
		{
			return slope_;
		}

		public data.TerritoryData GetTerritoryData()
		{
			return territory_ < 0 ? null : main.AppData.GetInstance().territoryData_[territory_];
		}

		public Building GetBuilding()
		{
			return GetParent().building_;
		}

		public bool IsConstructing()
		{
			Building b = GetBuilding();
			return b != null && b.buildWait_ < b.buildMaxWait_;
		}

		public bool IsEmptyChip()
		{
			return GetBuilding() == null && model_ == groundModel_;
		}

		public bool CheckSelect()
		{
			return GetBuilding() != null;
		}

		public bool CheckSpace()
		{
			return model_ != groundModel_;
		}
	}

	// The village map: its chips, and the buildings of each model.
	public partial class Map
	{
		public MapChip[][] mapchips_;
		public Vector[] modelTable_;
		public Vector[] modelTypeTable_;
		public Vector[][] bspList_;
		public Vector buildings_ = new Vector();
		public Vector updateBuildings_ = new Vector();
		public Vector invalidBuildings_ = new Vector();
		public bool update_;
		public int[] worldView_ = new int[2];
		public int mcViewLeft_;
		public int mcViewTop_;
		public int mcViewRight_;
		public int mcViewBottom_;

		public bool CheckDataRange(int xi, int yi)
		{
			return yi >= 0 && yi < mapchips_.Length && xi >= 0 && xi < mapchips_[yi].Length;
		}

		public bool CheckLot(int xi, int yi)
		{
			return CheckDataRange(xi, yi) && mapchips_[yi][xi].IsEmptyChip();
		}

		// The cell under the map pixel (x, y): {xi, yi}.
		public int[] GetCellLocation(int x, int y)
		{
			return new int[] { (x - worldView_[0]) / 60, (y - worldView_[1]) / 45 };	// TODO(#4): the isometric cells
		}

		public int GetCursorY()
		{
			return main.AppData.GetInstance().save_.ints[10];
		}

		public data.TerritoryData GetTerritory(int xi, int yi)
		{
			return CheckDataRange(xi, yi) ? mapchips_[yi][xi].GetTerritoryData() : null;
		}

		public bool Build(int modelId, int xi, int yi, bool now)
		{
			return false;	// TODO(#4): a building on the map
		}

		public void Destruct(MapChip chip)
		{
			// TODO(#4): a building off the map
		}

		public void ClearAroundBuildingsCache()
		{
			// TODO(#4): the around-buildings cache
		}

		public void UpdateEntrance()
		{
			// TODO(#4): the entrances
		}

		public void UpdateFindTerritory()
		{
			// TODO(#6): the territories found
		}

		public void UpdateNeighborRouteCost(int x, int y, int w, int h)
		{
			// TODO(#4): the road network's costs
		}
	}
}
