/*
 * AppData is a single shared instance that holds the game's tables, saves, resource banks, sound
 * queue and draw lists, plus small array and number helpers. Load fills characters_ and the other
 * tables from tab-separated text files under res/, creates the resource banks, then calls
 * LoadGameTables, LoadTalks and LoadSystem in that order. Sound effects are queued during a frame
 * and played together by PlaySeFinal. Sprites for a frame go into one of four z-sort lists through
 * InsertGameObject; Zsort orders a list by depth, and DrawZSortObjects draws it from the bank that
 * each object's type selects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using bririlin.unity.form;
using bririlin.unity.io;
using bririlin.unity.ui;
using bririlin.unity.util;
using form;

namespace main
{
	// The game's data and state: the saves, the tables from res/, the resources, sound and drawing helpers.
	public partial class AppData
	{
		public const int APPLI_VERSION = 100;
		public static int SELECT_TEXT = Graphics.GetColorOfRGB(255, 80, 0);
		public int COLOR_SELECT_TEXT = SELECT_TEXT;

		//	ソフトキーの表示（ラベル番号）
		public static string[] softLabels_ = {
			"", "終了", "戻る", "セーブ", "メニュー", "サイト", "探す", "情報", "はずす", "名前", "メニュー", "切替", "スキップ", "", "詳細", "説明", "並び替え", "",
		};

		public static string BuyGameorderID;			//	去广告の注文番号
		public static int m_IsPaySuccess_removeAD;		//	1=去广告済み

		public const int SYSINT_MAX = 32;
		public const int SYSINT_LANGUAGE = 13;		//	0=日本語,1=English
		public const int SYSSTR_MAX = 16;
		public const int SYSLNG_MAX = 4;

		private static AppData instance_;
		/// <summary>
		/// One shared generator behind Random(n) and RandomChoice.
		/// </summary>
		private static Random random_ = new Random();

		public SaveData sysSave_;		//	システムセーブ
		public SaveData save_;			//	ゲームセーブ
		public int language_;			//	0=日本語,1=English

		public ResourceManager resCom_;
		public ResourceManager resTitle_;
		public ResourceManager resStgObj_;
		public ResourceManager resGame_;
		public ResourceManager resBattle_;
		public ResourceManager resBody_;
		public ResourceManager resFlight_;
		public ResourceManager resResident_;
		public ResourceManager resWorld_;

		public FormBase frmBoot_;
		public TitleForm frmTitle_;
		public GameForm frmGame_;
		public ActionForm frmAction_;

		public object[] characterSource_;				//	キャラの元データ（表の行）
		public data.Character[] characters_;
		public data.MotionSetData[] motionSetData_;
		public data.FlightData[] flightData_;
		public bool[] takeCharas_;						//	引継ぎできるキャラ
		public FastVector viewFighters2_;				//	タイトルの行進

		/// <summary>
		/// Each effect id appears at most once here until PlaySeFinal empties the list.
		/// </summary>
		private readonly List<int> seQueue_ = new List<int>();
		/// <summary>
		/// Four draw lists, chosen by the list argument. Each entry is {type, id, depth, seb,
		/// frame, x, y, flag, image, alpha}.
		/// </summary>
		private readonly List<int[]>[] zsort_ = { new List<int[]>(), new List<int[]>(), new List<int[]>(), new List<int[]>() };

		public static AppData GetInstance()
		{
			// Built on the first call; every later call returns the same object until Reset.
			if (instance_ == null) {
				instance_ = new AppData();
			}
			return instance_;
		}

		// A fresh instance (a new start of the app).
		public static void Reset()
		{
			// The next GetInstance builds an instance with no tables loaded, so Load has to run
			// again before the data is used.
			instance_ = null;
		}

		// Reads the tables from res/ and the system save: once, when the app starts.
		public void Load()
		{
			// Characters are read first because seriesTable_ below and the save sizes in
			// LoadSystem depend on characters_.Length.
			string[][] characterRows = ReadTable("characters");
			characterSource_ = characterRows;
			characters_ = Array.ConvertAll(characterRows, r => { data.Character c = new data.Character(); c.Load(r); return c; });
			data.Character.seriesTable_ = new data.Character[4][];
			for (int t = 0; t < 4; t++) {
				// Row t (0 to 3) keeps, in table order, only the type 1 characters whose
				// soldierType_ is t. Characters of other types appear in no row.
				data.Character.seriesTable_[t] = Array.FindAll(characters_, c => c.type_ == 1 && c.soldierType_ == t);
			}
			motionSetData_ = LoadRows("motionsets", r => { data.MotionSetData m = new data.MotionSetData(); m.Load(r); return m; });
			skillData_ = LoadRows("skills", r => { data.SkillData d = new data.SkillData(); d.Load(r); return d; });
			stageData_ = LoadRows("stages", r => { data.StageData d = new data.StageData(); d.Load(r); return d; });
			stageObjectData_ = LoadRows("stageobjects", r => { data.StageObjectData d = new data.StageObjectData(); d.Load(r); return d; });
			flightData_ = LoadRows("flights", r => { data.FlightData d = new data.FlightData(); d.Load(r); return d; });
			resCom_ = new ResourceManager(null, null, null, null, null, null, null);
			resStgObj_ = new ResourceManager(null, null, null, null, null, null, null);
			resGame_ = new ResourceManager(null, null, null, null, null, null, null);
			resBattle_ = new ResourceManager(null, null, null, null, null, null, null);
			resBody_ = new ResourceManager(null, null, null, null, null, null, null);
			resFlight_ = new ResourceManager(null, null, null, null, null, null, null);
			resResident_ = new ResourceManager(null, null, null, null, null, null, null);
			resWorld_ = new ResourceManager(null, null, null, null, null, null, null);
			LoadGameTables();
			LoadTalks();
			// LoadSystem runs last because it sizes the save's bins from characters_.Length and
			// chipModels_.Length.
			LoadSystem();
		}

		// A row of the table each.
		public static T[] LoadRows<T>(string name, Func<string[], T> load)
		{
			// Gives one T per kept row, in file order.
			return Array.ConvertAll(ReadTable(name), r => load(r));
		}

		// The rows of res/<name>.txt, split at tabs; lines starting with # are comments.
		public static string[][] ReadTable(string name)
		{
			// The file is looked up under the application's base directory. File.ReadAllLines
			// throws if the file is missing.
			string path = Path.Combine(AppContext.BaseDirectory, "res", name + ".txt");
			List<string[]> rows = new List<string[]>();
			foreach (string line in File.ReadAllLines(path)) {
				// Empty lines are dropped as well as comment lines. A line that holds only spaces
				// is kept as a row.
				if (line.Length == 0 || line[0] == '#') continue;
				// Empty fields are kept, so "a\t\tb" gives three cells.
				rows.Add(line.Split('\t'));
			}
			return rows.ToArray();
		}

		//	システムセーブ
		public void LoadSystem()
		{
			// The three bins are sized by the number of characters (twice) and by the number of
			// chip models.
			sysSave_ = new SaveData(SYSINT_MAX, SYSSTR_MAX, new int[] { characters_.Length, characters_.Length, chipModels_.Length }, SYSLNG_MAX);
			// These defaults are set before the record is read, so a stored record replaces them.
			// When there is no record, ints 6 to 9 stay -1 and ints 3 and 4 stay 3.
			for (int i = 6; i <= 9; i++) {
				sysSave_.ints[i] = -1;
			}
			sysSave_.ints[3] = 3;
			sysSave_.ints[4] = 3;
			byte[] data = RecordStore.ReadRecord(0, 0);
			if (data != null && data.Length > 0) {
				sysSave_.FromBytes(data);
			}
			takeCharas_ = new bool[characters_.Length];
			for (int i = 0; i < takeCharas_.Length; i++) {
				// Only a stored 1 counts as true; any other value gives false. The loop below
				// reads bins[2] the same way for the chip models.
				takeCharas_[i] = sysSave_.bins[1][i] == 1;
			}
			takeChips_ = new bool[chipModels_.Length];
			for (int i = 0; i < takeChips_.Length; i++) {
				takeChips_[i] = sysSave_.bins[2][i] == 1;
			}
			language_ = sysSave_.ints[SYSINT_LANGUAGE];
		}

		public void SaveSystem()
		{
			// Writes to the same record (0, 0) that LoadSystem reads.
			RecordStore.WriteRecord(0, 0, sysSave_.ToBytes());
		}

		//------------------------------------------------------------------
		//	サウンド
		public void PlayBgm(int id)
		{
			SoundPlayer.GetInstance().Play(0, id);
		}

		// Queued, and played once a frame by PlaySeFinal.
		public void PlaySe(int id)
		{
			// A repeat within one frame is dropped, so each effect plays once per frame, in the
			// order it was first asked for.
			if (!seQueue_.Contains(id)) seQueue_.Add(id);
		}

		public void PlaySeFinal()
		{
			foreach (int id in seQueue_) {
				// Effects go to channel 1; BGM and jingles go to channel 0.
				SoundPlayer.GetInstance().Play(1, id);
			}
			seQueue_.Clear();
		}

		public void PlayJingle(int id)
		{
			// Jingle n is played as id 100 + n, e.g. 3 becomes 103.
			SoundPlayer.GetInstance().Play(0, 100 + id);
		}

		//------------------------------------------------------------------
		//	フォーム
		public bool IsPushSoftLabel(int labelId)
		{
			// The label number indexes softLabels_, and the key is matched by that label's text.
			return Canvas.GetInstance().IsPushSoftKey(softLabels_[labelId]);
		}

		public bool IsTopForm(FormBase form)
		{
			return FormManager.GetInstance().GetTopForm() == form;
		}

		//------------------------------------------------------------------
		//	Zソート描画
		public void ClearZSortObjects()
		{
			for (int i = 0; i < zsort_.Length; i++) ClearZSortObjects(i);
		}

		public void ClearZSortObjects(int list)
		{
			zsort_[list].Clear();
		}

		public void InsertGameObject(int list, int type, int id, int depth, int seb, int frame, int x, int y)
		{
			// The shorter overloads fill in flag 0, image 0 and alpha 255.
			InsertGameObject(list, type, id, depth, seb, frame, x, y, 0, 0, 255);
		}

		public void InsertGameObject(int list, int type, int id, int depth, int seb, int frame, int x, int y, int flag)
		{
			InsertGameObject(list, type, id, depth, seb, frame, x, y, flag, 0, 255);
		}

		public void InsertGameObject(int list, int type, int id, int depth, int seb, int frame, int x, int y, int flag, int image)
		{
			InsertGameObject(list, type, id, depth, seb, frame, x, y, flag, image, 255);
		}

		public void InsertGameObject(int list, int type, int id, int depth, int seb, int frame, int x, int y, int flag, int image, int alpha)
		{
			zsort_[list].Add(new int[] { type, id, depth, seb, frame, x, y, flag, image, alpha });
		}

		// By depth, then by the order of insertion.
		public void Zsort(int list)
		{
			// The list is replaced by a sorted copy. Objects inserted after this call stay
			// unsorted until Zsort runs again.
			zsort_[list] = zsort_[list].OrderBy(o => o[2]).ToList();
		}

		public void DrawZSortObjects(Graphics g, int list)
		{
			DrawZSortObjects(g, list, -1);
		}

		// The objects of the list whose group (bit 1 bars and balloons, bit 2 see-through) is in the mask.
		public void DrawZSortObjects(Graphics g, int list, int groupMask)
		{
			foreach (int[] o in zsort_[list]) {
				// A mask of -1 draws every object. Types 0 and 6 are group 1 and every other type
				// is group 2, so a mask of 1 draws only types 0 and 6.
				if (groupMask != -1 && (GetTypeGroup(o[0]) & groupMask) == 0) continue;
				// Only seb, frame, x and y are used here; id, depth, flag, image and alpha do not
				// affect the drawing.
				GetTypeResource(o[0]).DrawSeb(g, o[5], o[6], o[3], o[4]);
			}
		}

		private static int GetTypeGroup(int type)
		{
			return type == 0 || type == 6 ? 1 : 2;
		}

		// The sprite bank an object type draws from.
		private ResourceManager GetTypeResource(int type)
		{
			switch (type) {
			case 0:
			case 1:
			case 2:
				return resBody_;
			case 3:
			case 4:
			case 5:
				return resGame_;
			case 6:
			case 7:
				return resStgObj_;
			default:
				return resCom_;
			}
		}

		//------------------------------------------------------------------
		//	描画
		// A window of w × h in the middle of the 240 × 240 layout, moved down by y, with its title; returns its box.
		public int[] DrawWindow(Graphics g, int w, int h, int y, string title)
		{
			// For example, w 200, h 100 and y 10 give left 20 and top 80, and the box returned is
			// {20, 80, 220, 180}: corners, not a size.
			int left = (240 - w) / 2;
			int top = (240 - h) / 2 + y;
			DrawBox(g, left, top, left + w, top + h);
			if (title != null) {
				g.SetColor(255, 255, 255);
				g.DrawString(title, left + w / 2, top + 2, Graphics.HALIGN_CENTER);
			}
			return new int[] { left, top, left + w, top + h };
		}

		public void DrawBox(Graphics g, int x1, int y1, int x2, int y2)
		{
			// The caller's colour is saved here and restored at the end.
			int color = g.GetColor();
			g.SetColor(255, 255, 240);
			g.FillRect(x1, y1, x2 - x1, y2 - y1);
			g.SetColor(0, 0, 0);
			g.DrawRect(x1, y1, x2 - x1, y2 - y1);
			g.SetColor(color);
		}

		// A person: the body from the equipment bank at its frame, with the character's head.
		public void DrawHuman(Graphics g, int x, int y, int equipSeb, int bodyFrame, int charaId)
		{
			resBody_.DrawSeb(g, x, y, equipSeb, bodyFrame);
			// The head is sprite 0 of the resident bank at frame charaId, drawn 12 pixels above
			// the body.
			resResident_.DrawSeb(g, x, y - 12, 0, charaId);
		}

		public void DrawResident(Graphics g, int x, int y, int seb, int frame, int talkId)
		{
			resResident_.DrawSeb(g, x, y, seb, frame);
		}

		//------------------------------------------------------------------
		//	汎用
		public int[] IntegerVectorToIntAry(FastVector v)
		{
			int[] a = new int[v.elementCount];
			for (int i = 0; i < a.Length; i++) {
				// Every element must be a JInteger, or the cast throws.
				a[i] = ((java.lang.JInteger)v.elementData[i]).IntValue();
			}
			return a;
		}

		public int[] IntegerVectorToIntAry(java.util.Vector v)
		{
			int[] a = new int[v.Size()];
			for (int i = 0; i < a.Length; i++) {
				a[i] = ((java.lang.JInteger)v.ElementAt(i)).IntValue();
			}
			return a;
		}

		public static int Random(int n)
		{
			// n of 0 or less gives 0; otherwise the result is in 0 to n-1.
			return n <= 0 ? 0 : random_.Next(n);
		}

		public static int Clamp(int v, int min, int max)
		{
			// When min is greater than max, min wins.
			return System.Math.Max(min, System.Math.Min(v, max));
		}

		public static int ClampMin(int v, int min)
		{
			return v < min ? min : v;
		}

		public static int ClampMax(int v, int max)
		{
			return v > max ? max : v;
		}

		public static long ClampMax(long v, long max)
		{
			return v > max ? max : v;
		}

		public static void ArrayChange(int[] a, int i, int j)
		{
			int t = a[i];
			a[i] = a[j];
			a[j] = t;
		}

		public static void ArrayChange(bool[] a, int i, int j)
		{
			bool t = a[i];
			a[i] = a[j];
			a[j] = t;
		}

		public static void ArrayChange(FastVector v, int i, int j)
		{
			object t = v.elementData[i];
			v.elementData[i] = v.elementData[j];
			v.elementData[j] = t;
		}

		public static void ArrayChange(java.util.Vector v, int i, int j)
		{
			object t = v.ElementAt(i);
			v.SetElementAt(v.ElementAt(j), i);
			v.SetElementAt(t, j);
		}

		// Every int of a nested int array set to v.
		public static void ArrayInit(Array a, int v)
		{
			// Recurses through nested arrays and fills only int[] leaves, so every row of an
			// int[][] is set; elements of any other type are left unchanged.
			foreach (object o in a) {
				if (o is Array) ArrayInit((Array)o, v);
			}
			if (a is int[]) {
				int[] ints = (int[])a;
				for (int i = 0; i < ints.Length; i++) ints[i] = v;
			}
		}

		public static int Sum(int[] a)
		{
			int sum = 0;
			foreach (int v in a) sum += v;
			return sum;
		}

		public static int[][] ArrayCopy(int[][] a)
		{
			int[][] b = new int[a.Length][];
			// Each row is cloned, so changing b does not change a. A null row throws.
			for (int i = 0; i < a.Length; i++) b[i] = (int[])a[i].Clone();
			return b;
		}

		// An index drawn with the weights' odds; -1 when they are all 0.
		public static int RandomChoice(int[] weights)
		{
			int total = Sum(weights);
			if (total <= 0) return -1;
			// For example, weights {2, 0, 3} give a total of 5. With r = 3, row 0 fails (3 < 2)
			// and r becomes 1; row 1 fails (1 < 0) and r stays 1; row 2 matches (1 < 3), so 2 is
			// returned.
			int r = Random(total);
			for (int i = 0; i < weights.Length; i++) {
				if (r < weights[i]) return i;
				r -= weights[i];
			}
			return -1;
		}

		public static int Search(int[] a, int v)
		{
			// Returns -1 when v is not present.
			return Array.IndexOf(a, v);
		}

		public static string CommaSeparate(long v)
		{
			// Groups thousands with the current culture's separator, e.g. 1234567 becomes
			// "1,234,567" where the separator is a comma.
			return v.ToString("#,0");
		}
	}
}
