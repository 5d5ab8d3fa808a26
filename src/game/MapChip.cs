/*
 * One cell of the map grid. Its isometric draw position is fixed when the chip is made. model_
 * compared with groundModel_ tells whether something stands on it, and the chips of a multi-chip
 * building point through parent_ to the origin chip that holds building_.
 */
namespace game
{
	// A square of the map: its ground, what stands on it, its territory, where it is drawn.
	public partial class MapChip
	{
		public const int W = 60;
		public const int H = 30;

		public int xi_;
		public int yi_;
		public int territory_;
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

		public MapChip(int xi, int yi, int[] worldView, int mapHeight)
		{
			xi_ = xi;
			yi_ = yi;
			// Each step in xi moves 30 px right and 15 down, and each step in yi moves 30 left and
			// 15 down. The mapHeight−1 term puts chip (0, height−1) at the left edge, so on a
			// 20-row map (0, 0) sits at x 570.
			drawX_ = worldView[0] + (xi - yi + mapHeight - 1) * (W / 2);
			drawY_ = worldView[1] + (xi + yi) * (H / 2);
		}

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
			// Orders by draw row first, as long as xi stays below 100, then by xi within the row.
			return (drawY_ + yOffset) * 100 + xi_;
		}

		public int GetHeight()
		{
			return GetAltitudeHeight();
		}

		public int GetAltitudeHeight()
		{
			// 15 px per level, so altitude 2 lifts the chip by 30.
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
			return main.AppData.GetInstance().territoryData_[territory_];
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

		// Nothing stands on it.
		public bool IsEmptyChip()
		{
			return model_ == groundModel_ && GetBuilding() == null;
		}

		public bool IsRoad()
		{
			return GetModelType() == data.ChipModel.TYPE_ROAD;
		}

		// The village's own land.
		public bool IsOwned()
		{
			return GetTerritoryData().state_ == 2;
		}

		public bool CheckSelect()
		{
			return GetBuilding() != null || GetTerritoryData().state_ == 1;
		}

		// Something stands on its ground.
		public bool CheckSpace()
		{
			return model_ != groundModel_;
		}
	}
}
