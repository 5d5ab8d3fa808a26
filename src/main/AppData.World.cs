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
		//	天下のチップ {高さ, フラグ(1=地面)}
		public static int[][] WORLDCHIPINFO = { new int[] { 0, 1 } };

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

		public int[][] GetDelayScript(int delayId)
		{
			return new int[0][];	// TODO(#4): the delayed scripts
		}

		public void AddPopupScriptBuffer(int[] script, int id, string name)
		{
			popupScriptBuffer_.AddElement(new object[] { script, new java.lang.JInteger(id), name ?? "" });
		}

		//------------------------------------------------------------------
		//	エフェクト
		public void UpdateEffect()
		{
			// TODO(#4): the village's effects
		}

		public void UpdateEffect3D()
		{
			// TODO(#6): the world's effects
		}

		public void DrawEffect(Graphics g, int offX, int offY)
		{
			// TODO(#4): the village's effects
		}

		public void DrawEffect3D(int offX, int offY, int[] viewRect, bool toZsort)
		{
			// TODO(#6): the world's effects
		}

		public void AddEffectSurplus(int xi, int yi, int x, int y, long money)
		{
			// TODO(#4): the money that pops up
		}

		public void AddEffectTerritory(int x, int y, int height)
		{
			// TODO(#6): a territory's effect
		}

		public void AddEffectWorldExplosion(int x, int y, int kind)
		{
			// TODO(#6): the world's effects
		}

		public void AddEffectWorldSmoke(int x, int y, int size)
		{
			// TODO(#6): the world's effects
		}

		//------------------------------------------------------------------
		//	天下
		// The screen point of a world cell {x, y}: cells are halfW × halfH diamonds.
		public int[] GetIsometric(int xi, int yi, int halfW, int halfH)
		{
			return new int[] { (xi - yi) * halfW, (xi + yi) * halfH };
		}

		public void WorldMapRoadUpdate()
		{
			// TODO(#6): the march routes
		}

		public void UpdateLordSoldierRatio()
		{
			// TODO(#6): the lords' soldiers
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
