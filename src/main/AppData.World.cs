using bririlin.unity.graphics;
using bririlin.unity.ui;
using bririlin.unity.util;

namespace main
{
	// A delayed event: its script runs when its wait (and hour) come.
	public class DelayEvent
	{
		public int delayId_;
		public int wait_;
		public int hour_ = -1;
		public int rideChara_ = -1;
		public string args_;
		public int[] argi_;
		public int line_;
	}

	// The village's people, effects and scripts, and the world map.
	public partial class AppData
	{
		//	天下の表示範囲
		public static int WORLDVIEW_X = 0;
		public static int WORLDVIEW_Y = 0;
		public static int WORLDVIEW_W = 240;
		public static int WORLDVIEW_H = 240;
		//	天下のチップ {高さ, フラグ(1=地面)}: 0 平地, 1 山, 2 海, 3 自軍の旗, 4 敵の旗, 5〜 城と里
		public static int[][] WORLDCHIPINFO = {
			new int[] { 0, 1 }, new int[] { 6, 0 }, new int[] { 0, 1 }, new int[] { 0, 0 }, new int[] { 0, 0 },
			new int[] { 8, 0 }, new int[] { 4, 0 }, new int[] { 4, 0 }, new int[] { 4, 0 }, new int[] { 10, 0 }, new int[] { 8, 0 }, new int[] { 4, 0 },
		};
		public const string WORLD_LEGEND = ".^~:";
		public static readonly int[][] WORLD_LEGEND_CHIPS = { new int[] { 0 }, new int[] { 0, 1 }, new int[] { 2 }, new int[] { 0, 1 } };

		public Offscreen offGameScreen_;
		public Offscreen offScreenBottomBar_;

		public FastVector allHumans_ = new FastVector();
		public FastVector[] humans_ = { new FastVector(), new FastVector() };	//	0=村人,1=旅人
		public FastVector delayEvents_ = new FastVector();
		public FastVector fireworks_ = new FastVector();
		public FastVector popupMessages_ = new FastVector();
		public FastVector popupScriptBuffer_ = new FastVector();
		public FastVector lordEvents_ = new FastVector();
		public int lordEventWait_;

		public data.BaseData[][] checkScriptData_ = { new data.BaseData[0], new data.BaseData[0] };
		public int[] checkScriptIndex_ = new int[2];
		public int checkScriptWait_;

		public int scriptArgCharacter_ = -1;
		public game.MapChip scriptArgMapChip_;
		public int scriptArgVisitMoney_ = -1;
		public int scriptArgVisitSatisfaction_ = -1;

		//	合戦
		public data.LordData lordVillage_;
		public bool warMarching_;					//	軍勢が進軍中
		public const int MARCH_STEP = 20;			//	経路1マスのフレーム
		public int[] warBattleForce_ = new int[0];
		public int warResult_;
		public int warResultLord_ = -1;
		public data.StageObjectData[] stageObjectData_ = new data.StageObjectData[0];
		public FastVector objects_ = new FastVector();

		public int[][][] worldMap_ = new int[0][][];
		public int[][] worldMapLord_ = new int[0][];
		public int[][][] worldMapMarchRoute_ = new int[0][][];

		public void AddMoney(long money, int category)
		{
			save_.lngs[0] += money;
			recordReports_[0][0][category] += money;
			recordReports_[1][0][category] += money;
		}

		// A flag of the game's progress (save_.ints[11]).
		public bool Check(int bit)
		{
			return (save_.ints[11] & bit) != 0;
		}

		public void AddErrorLog(string text)
		{
			UnityEngine.Debug.LogError(text);
		}

		public void RemoveHuman(game.Human human)
		{
			allHumans_.RemoveElement(human);
			humans_[0].RemoveElement(human);
			humans_[1].RemoveElement(human);
		}

		public bool IsTimeEffectEnable()
		{
			return save_.ints[2] == 0;
		}

		// A delayed event's script: the event's talk.
		public int[][] GetDelayScript(int delayId)
		{
			return new int[][] { new int[] { SCRIPT_EVENT, delayId } };
		}

		public void AddPopupScriptBuffer(int[] script, int id, string name)
		{
			popupScriptBuffer_.AddElement(new object[] { script, new java.lang.JInteger(id), name ?? "" });
		}

		//------------------------------------------------------------------
		//	エフェクト {種類, x, y, フレーム, 値}
		public const int EFFECT_SURPLUS = 0;		//	お金が浮かぶ
		public const int EFFECT_TERRITORY = 1;		//	土地が光る
		public const int EFFECT_EXPLOSION = 2;		//	天下の爆発
		public const int EFFECT_SMOKE = 3;			//	天下の煙
		public static readonly int[] EFFECT_LIFE = { 20, 10, 16, 12 };
		public FastVector effects_ = new FastVector();
		public FastVector effects3D_ = new FastVector();

		private static void AgeEffects(FastVector effects)
		{
			for (int i = effects.elementCount - 1; i >= 0; i--) {
				int[] e = (int[])effects.elementData[i];
				if (++e[3] >= EFFECT_LIFE[e[0]]) effects.RemoveElementAt(i);
			}
		}

		public void UpdateEffect()
		{
			AgeEffects(effects_);
		}

		public void UpdateEffect3D()
		{
			AgeEffects(effects3D_);
		}

		public void DrawEffect(Graphics g, int offX, int offY)
		{
			for (int i = 0; i < effects_.elementCount; i++) {
				int[] e = (int[])effects_.elementData[i];
				if (e[0] == EFFECT_SURPLUS) {
					g.SetColor(255, 255, 0);
					g.DrawString("+" + form.MyFormBase.YEN(e[4]), e[1] + offX, e[2] + offY - e[3], Graphics.HALIGN_CENTER);
				} else {
					resGame_.DrawSeb(g, e[1] + offX, e[2] + offY - e[4], 47, e[3]);
				}
			}
		}

		// The world's effects in z-list 0, where they fall in the view {x, y, w, h}.
		public void DrawEffect3D(int offX, int offY, int[] viewRect, bool toZsort)
		{
			for (int i = 0; i < effects3D_.elementCount; i++) {
				int[] e = (int[])effects3D_.elementData[i];
				InsertGameObject(0, 20, 4000 + i, e[2] * 100 + 90, e[0] == EFFECT_EXPLOSION ? 60 : 61, e[3], e[1] + offX, e[2] + offY);
			}
		}

		private void AddEffect(FastVector effects, int kind, int x, int y, int value)
		{
			effects.AddElement(new int[] { kind, x, y, 0, value });
		}

		public void AddEffectSurplus(int xi, int yi, int x, int y, long money)
		{
			AddEffect(effects_, EFFECT_SURPLUS, x, y, (int)money);
		}

		public void AddEffectTerritory(int x, int y, int height)
		{
			AddEffect(effects_, EFFECT_TERRITORY, x, y, height);
		}

		public void AddEffectWorldExplosion(int x, int y, int kind)
		{
			AddEffect(effects3D_, EFFECT_EXPLOSION, x, y, kind);
		}

		public void AddEffectWorldSmoke(int x, int y, int size)
		{
			AddEffect(effects3D_, EFFECT_SMOKE, x, y, size);
		}

		//------------------------------------------------------------------
		//	天下
		// The world map of res/world.txt: its cells' chips, the lords where they stand, and the march
		// route from the village to each lord (along x, then along y).
		public void LoadWorld()
		{
			string[][] rows = ReadTable("world");
			worldMap_ = new int[rows.Length][][];
			worldMapLord_ = new int[rows.Length][];
			for (int y = 0; y < rows.Length; y++) {
				string line = rows[y][0];
				worldMap_[y] = new int[line.Length][];
				worldMapLord_[y] = new int[line.Length];
				for (int x = 0; x < line.Length; x++) {
					worldMap_[y][x] = WORLD_LEGEND_CHIPS[WORLD_LEGEND.IndexOf(line[x])];
					worldMapLord_[y][x] = -1;
				}
			}
			int[] home = lordVillage_.position_;
			worldMapMarchRoute_ = new int[lordData_.Length][][];
			foreach (data.LordData lord in lordData_) {
				if (lord.Check(1)) worldMapLord_[lord.position_[1]][lord.position_[0]] = lord.id_;
				System.Collections.Generic.List<int[]> route = new System.Collections.Generic.List<int[]>();
				int x = home[0];
				int y = home[1];
				route.Add(new int[] { x, y });
				while (x != lord.position_[0]) {
					x += System.Math.Sign(lord.position_[0] - x);
					route.Add(new int[] { x, y });
				}
				while (y != lord.position_[1]) {
					y += System.Math.Sign(lord.position_[1] - y);
					route.Add(new int[] { x, y });
				}
				worldMapMarchRoute_[lord.id_] = route.ToArray();
			}
		}

		// The lords the world map shows: seen and on the map.
		public int[] GetWorldLords()
		{
			System.Collections.Generic.List<int> ids = new System.Collections.Generic.List<int>();
			foreach (data.LordData lord in lordData_) {
				if (lord.Check(1) && lord.state_ != 0) ids.Add(lord.id_);
			}
			return ids.ToArray();
		}

		// The screen point of a world cell {x, y}: cells are halfW × halfH diamonds.
		public int[] GetIsometric(int xi, int yi, int halfW, int halfH)
		{
			return new int[] { (xi - yi) * halfW, (xi + yi) * halfH };
		}

		// A lord conquered: the lords whose turn has come may be attacked.
		public void WorldMapRoadUpdate()
		{
			int conquered = GetConquestTotal();
			foreach (data.LordData lord in lordData_) {
				if (lord.state_ == 0 && lord.Check(1) && conquered >= lord.type_ - 2) lord.state_ = 1;
			}
		}

		// The shogunate's army grows with the provinces it holds.
		public void UpdateLordSoldierRatio()
		{
			int bonus = GetConquestTotal();
			for (int i = 0; i < lordGeneral_.soldierPower_.Length; i++) {
				lordGeneral_.soldierAddition_[i] = System.Math.Max(lordGeneral_.soldierAddition_[i], bonus);
			}
		}

		//------------------------------------------------------------------
		//	描画
		// The box of the seb's frame drawn at (x, y): {x, y, w, h}.
		public int[] GetBRectSeb(Seb seb, int x, int y, int frame)
		{
			int[] s = seb.GetSprite(frame, 0);
			return new int[] { x, y, s[4], s[5] };
		}

		public void DrawSebScale(Graphics g, int x, int y, Seb seb, int frame, int w, int h)
		{
			seb.Draw(g, x, y, null, frame);
		}

		// An easing that overshoots: up to the peak and back (a hop).
		public static int Easing2(int from, int to, int max, int t, int accel)
		{
			if (t <= 0 || t >= max) return from;
			double r = System.Math.Sin(System.Math.PI * t / max);
			return from + (int)((to - from) * r);
		}
	}
}
