/*
 * Builds the village grid from the map table and keeps the buildings on it. Load sorts the rows
 * into chips and territories and sets each chip's territory and the territories' bounds. It then
 * files chips into pixel buckets in bspList_ and builds everything that is not ground or water.
 * Build and Destruct keep the chips' model_, parent_ and building_ in step with the four building
 * lists. FindPath, a breadth-first search over road chips, serves both the people's walks and the
 * choice of where they go. Save writes every chip's model and each building's fields; Restore
 * tears all buildings down and rebuilds them from that.
 */
using System.Collections.Generic;
using System.IO;
using java.util;

namespace game
{
	// The village map (res/map.txt): its chips, the buildings of each model and type, the roads between them.
	public partial class Map
	{
		public const string LEGEND = ".=~hsfct";
		public static readonly int[] LEGEND_MODELS = { 0, 2, 3, 5, 6, 7, 9, 10 };
		public const int BSP_W = 60;
		public const int BSP_H = 45;

		public MapChip[][] mapchips_;
		public Vector[] modelTable_;
		public Vector[] modelTypeTable_;
		public Vector[][] bspList_;
		public Vector buildings_ = new Vector();
		public Vector updateBuildings_ = new Vector();
		public Vector invalidBuildings_ = new Vector();
		public bool update_;
		public int[] worldView_ = { 0, 0 };
		public int mcViewLeft_;
		public int mcViewTop_;
		public int mcViewRight_;
		public int mcViewBottom_;
		public int width_;
		public int height_;
		private int nextBuildingId_;

		// The chips and the territories of the rows of res/map.txt; the buildings drawn on it are built at once.
		public void Load(string[][] rows)
		{
			List<string> chips = new List<string>();
			List<string> territories = new List<string>();
			List<string> section = null;
			// Rows before the first header line are skipped; each later row goes to the section
			// named by the last header.
			foreach (string[] row in rows) {
				string line = row[0];
				if (line == "chips") {
					section = chips;
				} else if (line == "territories") {
					section = territories;
				} else if (section != null) {
					section.Add(line);
				}
			}
			height_ = chips.Count;
			width_ = chips[0].Length;
			main.AppData apdat = main.AppData.GetInstance();
			modelTable_ = new Vector[apdat.chipModels_.Length];
			for (int i = 0; i < modelTable_.Length; i++) modelTable_[i] = new Vector();
			modelTypeTable_ = new Vector[data.ChipModel.TYPE_MAX];
			for (int i = 0; i < modelTypeTable_.Length; i++) modelTypeTable_[i] = new Vector();
			mapchips_ = new MapChip[height_][];
			int hidden = apdat.territoryData_.Length - 1;
			for (int yi = 0; yi < height_; yi++) {
				mapchips_[yi] = new MapChip[width_];
				for (int xi = 0; xi < width_; xi++) {
					MapChip chip = new MapChip(xi, yi, worldView_, height_);
					char t = territories[yi][xi];
					// '-' maps to the last territory, and a digit is its own index, so '3' gives
					// territory 3.
					chip.territory_ = t == '-' ? hidden : t - '0';
					mapchips_[yi][xi] = chip;
				}
			}
			// The pixel extent of the diamond is cut into 60×45 buckets. For a 20×20 map, 40·30 =
			// 1200 px wide gives 21 columns and 40·15 = 600 px high gives 14 rows; the lowest
			// chip, drawn at y 570, falls in row 12.
			int pxW = (width_ + height_) * MapChip.W / 2;
			int pxH = (width_ + height_) * MapChip.H / 2;
			bspList_ = new Vector[pxH / BSP_H + 1][];
			for (int by = 0; by < bspList_.Length; by++) {
				bspList_[by] = new Vector[pxW / BSP_W + 1];
				for (int bx = 0; bx < bspList_[by].Length; bx++) bspList_[by][bx] = new Vector();
			}
			foreach (data.TerritoryData t in apdat.territoryData_) {
				t.mapchips_ = new Vector();
				t.rect_ = new int[] { width_, height_, 0, 0 };
			}
			for (int yi = 0; yi < height_; yi++) {
				for (int xi = 0; xi < width_; xi++) {
					data.TerritoryData t = apdat.territoryData_[mapchips_[yi][xi].territory_];
					t.mapchips_.AddElement(mapchips_[yi][xi]);
					t.rect_[0] = System.Math.Min(t.rect_[0], xi);
					t.rect_[1] = System.Math.Min(t.rect_[1], yi);
					t.rect_[2] = System.Math.Max(t.rect_[2], xi);
					t.rect_[3] = System.Math.Max(t.rect_[3], yi);
				}
			}
			foreach (data.TerritoryData t in apdat.territoryData_) {
				// The centre uses the maxima before they become sizes: chips from column 2 to 5
				// give centre column 3, then a width of 4.
				t.center_ = new int[] { (t.rect_[0] + t.rect_[2]) / 2, (t.rect_[1] + t.rect_[3]) / 2 };
				t.area_ = t.mapchips_.Size();
				t.rect_[2] = t.rect_[2] - t.rect_[0] + 1;
				t.rect_[3] = t.rect_[3] - t.rect_[1] + 1;
			}
			// Must come after the conversion above, since it reads rect_ as left, top, width and
			// height.
			UpdateFindTerritory();
			for (int yi = 0; yi < height_; yi++) {
				for (int xi = 0; xi < width_; xi++) {
					MapChip chip = mapchips_[yi][xi];
					bspList_[(chip.drawY_ - worldView_[1]) / BSP_H][(chip.drawX_ - worldView_[0]) / BSP_W].AddElement(chip);
					// The character's place in LEGEND picks the model: the second character '='
					// gives LEGEND_MODELS[1], model 2. A character not in LEGEND gives index -1
					// and throws.
					int model = LEGEND_MODELS[LEGEND.IndexOf(chips[yi][xi])];
					data.ChipModel cm = apdat.chipModels_[model];
					// Only ground and water set groundModel_. A chip that gets built on here keeps
					// groundModel_ 0, which Destruct later puts back.
					if (cm.type_ == data.ChipModel.TYPE_GROUND || cm.type_ == data.ChipModel.TYPE_WATER) {
						chip.model_ = chip.groundModel_ = model;
					} else {
						Build(model, xi, yi, true);
					}
				}
			}
		}

		public bool CheckDataRange(int xi, int yi)
		{
			return yi >= 0 && yi < height_ && xi >= 0 && xi < width_;
		}

		// A lot a road may start on: the village's own empty land.
		public bool CheckLot(int xi, int yi)
		{
			return CheckDataRange(xi, yi) && mapchips_[yi][xi].IsEmptyChip() && mapchips_[yi][xi].IsOwned();
		}

		// The cell under the map pixel (x, y): {xi, yi}, perhaps outside the map.
		public int[] GetCellLocation(int x, int y)
		{
			// Inverts MapChip's draw formula, so that a becomes xi−yi and b becomes xi+yi. On a
			// 20-row map the centre of chip (3, 5) is pixel (540, 135): a = 510/30 − 19 = −2 and b
			// = 120/15 = 8, giving ((−2+8)/2, (8+2)/2) = (3, 5). Points off centre round to the
			// nearest cell.
			float a = (x - worldView_[0] - MapChip.W / 2) / (float)(MapChip.W / 2) - (height_ - 1);
			float b = (y - worldView_[1] - MapChip.H / 2) / (float)(MapChip.H / 2);
			return new int[] { (int)System.Math.Round((a + b) / 2), (int)System.Math.Round((b - a) / 2) };
		}

		public int GetCursorY()
		{
			return main.AppData.GetInstance().save_.ints[10];
		}

		public data.TerritoryData GetTerritory(int xi, int yi)
		{
			return CheckDataRange(xi, yi) ? mapchips_[yi][xi].GetTerritoryData() : null;
		}

		// Whether the model may stand at (xi, yi): every chip of it on the village's own empty land.
		public bool CheckBuild(int modelId, int xi, int yi)
		{
			data.ChipModel model = main.AppData.GetInstance().chipModels_[modelId];
			// The footprint runs right and down from (xi, yi). CheckLot's range test makes any
			// part that falls off the map fail.
			for (int y = 0; y < model.GetHeightNum(0); y++) {
				for (int x = 0; x < model.GetWidthNum(0); x++) {
					if (!CheckLot(xi + x, yi + y)) return false;
				}
			}
			return true;
		}

		// The model on the map at (xi, yi); a building unless it is ground or road. now: built already.
		public bool Build(int modelId, int xi, int yi, bool now)
		{
			main.AppData apdat = main.AppData.GetInstance();
			data.ChipModel model = apdat.chipModels_[modelId];
			MapChip chip = mapchips_[yi][xi];
			chip.model_ = modelId;
			// A road changes only this one chip's model: no building, no list entry, and update_
			// is left as it is.
			if (model.type_ == data.ChipModel.TYPE_ROAD) return true;
			// No bounds or lot check is made here; CheckBuild does that. The origin chip holds the
			// building, and every other chip of the footprint points to it through parent_, which
			// GetParent and GetBuilding follow.
			Building b = new Building(nextBuildingId_++, model, chip, now);
			chip.building_ = b;
			for (int y = 0; y < model.GetHeightNum(0); y++) {
				for (int x = 0; x < model.GetWidthNum(0); x++) {
					MapChip part = mapchips_[yi + y][xi + x];
					part.model_ = modelId;
					if (part != chip) part.parent_ = chip;
				}
			}
			buildings_.AddElement(b);
			updateBuildings_.AddElement(b);
			modelTable_[modelId].AddElement(b);
			modelTypeTable_[model.type_].AddElement(b);
			update_ = true;
			return true;
		}

		// What stands on the chip goes; the ground stays.
		public void Destruct(MapChip chip)
		{
			chip = chip.GetParent();
			Building b = chip.building_;
			if (b != null) {
				buildings_.RemoveElement(b);
				updateBuildings_.RemoveElement(b);
				modelTable_[b.model_.id_].RemoveElement(b);
				modelTypeTable_[b.model_.type_].RemoveElement(b);
				// Only the resident whose house this is loses the link.
				if (b.human_ != null && b.human_.house_ == b) b.human_.house_ = null;
				chip.building_ = null;
			}
			data.ChipModel model = chip.GetModel();
			// Resets the footprint of whatever model the origin holds, so a road or bare chip just
			// resets itself.
			for (int y = 0; y < model.GetHeightNum(0); y++) {
				for (int x = 0; x < model.GetWidthNum(0); x++) {
					MapChip part = mapchips_[chip.yi_ + y][chip.xi_ + x];
					part.model_ = part.groundModel_;
					part.parent_ = null;
				}
			}
			update_ = true;
		}

		// Where travellers come in and go out: the first road at the map's edge.
		public MapChip GetEntrance()
		{
			for (int yi = 0; yi < height_; yi++) {
				for (int xi = 0; xi < width_; xi++) {
					bool edge = xi == 0 || yi == 0 || xi == width_ - 1 || yi == height_ - 1;
					if (edge && mapchips_[yi][xi].IsRoad()) return mapchips_[yi][xi];
				}
			}
			// With no road on the edge, falls back to the middle chip of the left column, whether
			// road or not.
			return mapchips_[height_ / 2][0];
		}

		// A built house with no one living in it.
		public Building FindHouse()
		{
			foreach (Building b in Buildings(data.ChipModel.TYPE_HOUSE)) {
				if (b.IsBuilt() && b.human_ == null) return b;
			}
			return null;
		}

		// Where a traveller goes next: a shop or an attraction reachable by road, other than where it stands, at random.
		public Building ChooseVisit(MapChip from)
		{
			List<Building> open = new List<Building>();
			foreach (Building b in Buildings(data.ChipModel.TYPE_SHOP)) open.Add(b);
			foreach (Building b in Buildings(data.ChipModel.TYPE_ATTRACTION)) open.Add(b);
			// Each candidate costs a full FindPath search.
			open.RemoveAll(b => !b.IsBuilt() || from == b.mapchip_ || FindPath(from, b.mapchip_).Count == 0);
			return open.Count == 0 ? null : open[main.AppData.Random(open.Count)];
		}

		// Where a villager works: a field no one works yet.
		public Building ChooseWork(MapChip from)
		{
			foreach (Building b in Buildings(data.ChipModel.TYPE_FIELD)) {
				// Takes the first match in modelTypeTable_ order, not the nearest.
				if (b.IsBuilt() && b.human_ == null && FindPath(from, b.mapchip_).Count > 0) return b;
			}
			return null;
		}

		public List<Building> Buildings(int type)
		{
			List<Building> list = new List<Building>();
			// A fresh copy, so later changes to the table do not reach it.
			for (int i = 0; i < modelTypeTable_[type].Size(); i++) list.Add((Building)modelTypeTable_[type].ElementAt(i));
			return list;
		}

		// The shortest way along the roads from one chip to another, the goal last; empty when there is none.
		public List<MapChip> FindPath(MapChip from, MapChip goal)
		{
			List<MapChip> path = new List<MapChip>();
			if (from == null || goal == null || from == goal) return path;
			// came records each chip's predecessor and also marks it as seen. Breadth-first order
			// makes the route found one of fewest steps.
			Dictionary<MapChip, MapChip> came = new Dictionary<MapChip, MapChip>();
			Queue<MapChip> open = new Queue<MapChip>();
			came[from] = null;
			open.Enqueue(from);
			int[][] steps = { new int[] { 1, 0 }, new int[] { -1, 0 }, new int[] { 0, 1 }, new int[] { 0, -1 } };
			while (open.Count > 0) {
				MapChip c = open.Dequeue();
				if (c == goal) break;
				foreach (int[] s in steps) {
					int x = c.xi_ + s[0];
					int y = c.yi_ + s[1];
					if (!CheckDataRange(x, y)) continue;
					MapChip n = mapchips_[y][x];
					// Only road chips are passed through, while the goal itself may be anything.
					// So a building is reached only when the chip given as goal touches a road;
					// the start chip need not be a road.
					if (came.ContainsKey(n) || (n != goal && !n.IsRoad())) continue;
					came[n] = c;
					open.Enqueue(n);
				}
			}
			if (!came.ContainsKey(goal)) return path;
			// Walks back from goal to from, so the path holds the goal but not the start.
			for (MapChip c = goal; c != from; c = came[c]) path.Insert(0, c);
			return path;
		}

		public void ClearAroundBuildingsCache()
		{
			update_ = true;
		}

		public void UpdateEntrance()
		{
			update_ = true;
		}

		// The map's open area: the territories that can be seen.
		public void UpdateFindTerritory()
		{
			mcViewLeft_ = width_;
			mcViewTop_ = height_;
			mcViewRight_ = 0;
			mcViewBottom_ = 0;
			foreach (data.TerritoryData t in main.AppData.GetInstance().territoryData_) {
				// Territories with state_ 0 add nothing; if all are 0, left stays above right.
				if (t.state_ == 0) continue;
				mcViewLeft_ = System.Math.Min(mcViewLeft_, t.rect_[0]);
				mcViewTop_ = System.Math.Min(mcViewTop_, t.rect_[1]);
				mcViewRight_ = System.Math.Max(mcViewRight_, t.rect_[0] + t.rect_[2] - 1);
				mcViewBottom_ = System.Math.Max(mcViewBottom_, t.rect_[1] + t.rect_[3] - 1);
			}
		}

		public void UpdateNeighborRouteCost(int x, int y, int w, int h)
		{
			update_ = true;
		}

		//------------------------------------------------------------------
		//	セーブ
		// The buildings and roads that differ from the map of res/.
		public void Save(BinaryWriter w)
		{
			// The chip count comes first, then each chip's model_ row by row, which Restore reads
			// back as one flat array.
			w.Write(height_ * width_);
			for (int yi = 0; yi < height_; yi++) {
				for (int xi = 0; xi < width_; xi++) w.Write(mapchips_[yi][xi].model_);
			}
			w.Write(buildings_.Size());
			for (int i = 0; i < buildings_.Size(); i++) {
				Building b = (Building)buildings_.ElementAt(i);
				w.Write(b.mapchip_.xi_);
				w.Write(b.mapchip_.yi_);
				w.Write(b.name_);
				w.Write(b.buildWait_);
				w.Write(b.saleItem_);
				w.Write(b.stock_);
				w.Write(b.visitorNum_);
				w.Write(b.monthProfit_);
				w.Write(b.lastMonthProfit_);
				w.Write(b.log_.Size());
				for (int l = 0; l < b.log_.Size(); l++) w.Write((string)b.log_.ElementAt(l));
			}
		}

		public void Restore(BinaryReader r)
		{
			// Runs backwards, since Destruct removes each building from buildings_.
			for (int i = buildings_.Size() - 1; i >= 0; i--) Destruct(((Building)buildings_.ElementAt(i)).mapchip_);
			int n = r.ReadInt32();
			int[] models = new int[n];
			for (int i = 0; i < n; i++) models[i] = r.ReadInt32();
			n = r.ReadInt32();
			for (int i = 0; i < n; i++) {
				int xi = r.ReadInt32();
				int yi = r.ReadInt32();
				// Needs a grid of the saved width already loaded. The building's model is the one
				// saved at its origin chip, and it is rebuilt as already finished.
				Build(models[yi * width_ + xi], xi, yi, true);
				Building b = mapchips_[yi][xi].building_;
				b.name_ = r.ReadString();
				b.buildWait_ = r.ReadInt32();
				b.saleItem_ = r.ReadInt32();
				b.stock_ = r.ReadInt32();
				b.visitorNum_ = r.ReadInt32();
				b.monthProfit_ = r.ReadInt32();
				b.lastMonthProfit_ = r.ReadInt32();
				for (int l = r.ReadInt32(); l > 0; l--) b.log_.AddElement(r.ReadString());
			}
			for (int yi = 0; yi < height_; yi++) {
				for (int xi = 0; xi < width_; xi++) {
					MapChip c = mapchips_[yi][xi];
					// Chips outside any footprint take their saved model, which brings back roads
					// and bare ground.
					if (c.building_ == null && c.parent_ == null) c.model_ = models[yi * width_ + xi];
				}
			}
		}
	}
}
