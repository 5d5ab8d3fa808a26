namespace game
{
	// A building on the map: under construction for a while, then it works: visitors pay at a shop,
	// a field grows its product, a house gives a villager a home.
	public partial class Building
	{
		public const int PRODUCT_TIME = 120;		//	生産のフレーム

		public int id_;
		public string name_;
		public bool isNameChange_;
		public data.ChipModel model_;
		public int saleItem_ = -1;
		public Human human_;
		public MapChip mapchip_;
		public int lastMonthProfit_ = -1;
		public int monthProfit_;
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
		public int stock_;
		public java.util.Vector log_ = new java.util.Vector();	//	来た人の記録
		public const int LOG_MAX = 20;

		public Building(int id, data.ChipModel model, MapChip chip, bool now)
		{
			id_ = id;
			model_ = model;
			mapchip_ = chip;
			name_ = model.name_;
			buildMaxWait_ = model.buildTime_;
			buildWait_ = now ? buildMaxWait_ : 0;
		}

		public bool IsBuilt()
		{
			return buildWait_ >= buildMaxWait_;
		}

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

		// What it grows: an item id, -1 for none. Only a field grows; a casket's item is its contents.
		public int GetProductItem()
		{
			return model_.type_ == data.ChipModel.TYPE_FIELD ? model_.product_ : -1;
		}

		public int GetProductTimeMax()
		{
			return PRODUCT_TIME;
		}

		public int GetStockTotal()
		{
			return stock_;
		}

		// A balloon over it for a while.
		public void SetFukidashi(int no, int time)
		{
			drawFukidashiNo_ = no;
			drawFukidashiTime_ = 0;
			drawFukidashiTimeMax_ = time;
		}

		// A visitor came in: the building earns what its model asks, and the price of its sale item when it sells one.
		public int Visit(Human visitor)
		{
			int money = model_.visitPrice_ + Sell();
			visitorNum_++;
			monthProfit_ += money;
			log_.InsertElementAt(visitor.GetCharacter().name_ + " " + MyFormBaseYen(money), 0);
			if (log_.Size() > LOG_MAX) log_.RemoveElementAt(LOG_MAX);
			return money;
		}

		// The sale item, when each of its materials is in stock, in its count, with its sale permitted (save_.ints[35 + id]):
		// the materials leave the stock and its price is paid.
		private int Sell()
		{
			main.AppData apdat = main.AppData.GetInstance();
			if (saleItem_ == -1) return 0;
			data.ItemData item = apdat.itemData_[saleItem_];
			foreach (int[] m in item.productMaterial_) {
				if (apdat.itemData_[m[0]].stock_ < m[1] || apdat.save_.ints[35 + m[0]] != 1) return 0;
			}
			foreach (int[] m in item.productMaterial_) apdat.itemData_[m[0]].stock_ -= m[1];
			return item.price_;
		}

		// One step: the construction goes on, then the product grows while a villager works it.
		// True when it looks different and the map must be drawn again.
		public bool Update()
		{
			frame_++;
			if (!IsBuilt()) {
				buildWait_++;
				return IsBuilt();
			}
			if (GetProductItem() == -1) return false;
			productTime_ += human_ != null && human_.state_ == Human.STATE_INSIDE ? 2 : 1;
			if (productTime_ < GetProductTimeMax()) return false;
			productTime_ = 0;
			stock_++;
			main.AppData.GetInstance().itemData_[GetProductItem()].stock_++;
			return true;
		}

		private static string MyFormBaseYen(long money)
		{
			return form.MyFormBase.YEN(money);
		}

		public void UpdateAroundInfluence(bool on)
		{
			invalidAroundInfluence_ = false;
		}

		// The footprint of the model at (xi, yi) with a margin: {x, y, w, h} in chips.
		public static int[] GetAroundRect(data.ChipModel model, int xi, int yi, int frame, int margin)
		{
			return new int[] { xi - margin, yi - margin, model.GetWidthNum(frame) + margin * 2, model.GetHeightNum(frame) + margin * 2 };
		}

		// How strongly an attraction reaches (xi, yi) of its w × h ring: strongest at the middle.
		public static int GetAttractionEffectPower(int xi, int yi, int w, int h)
		{
			int dx = System.Math.Min(xi, w - 1 - xi);
			int dy = System.Math.Min(yi, h - 1 - yi);
			return System.Math.Min(dx, dy) + 1;
		}
	}
}
