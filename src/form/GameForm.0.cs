using bririlin.unity.ui;
using bririlin.unity.util;
using game;

namespace form
{
	// The first part of GameForm: the village and the world map.
	public partial class GameForm : MyFormBase
	{
		//	状態
		public const int STATE_NORMAL = 0;
		public const int STATE_BUILD = 1;
		public const int STATE_ROAD = 2;
		public const int STATE_DESTRUCT = 3;
		public const int STATE_REPLACE = 4;
		public const int STATE_CATCH = 5;
		public const int STATE_TERRITORY = 6;
		public const int STATE_WORLD = 7;
		public const int STATE_WORLD_CONQUEST = 8;
		public const int STATE_WORLD_OPEN = 9;
		public const int STATE_WORLD_ANIMAL = 10;
		public const int STATE_CAPTURE = 11;
		public const int STATE_TERRITORY_ENABLE = 12;
		public const int STATE_CASKET = 13;
		public const int STATE_JOIN = 14;

		public const int DLGID_TESTLIMIT = 100;
		public const int FADE_NONE = -1;

		public int state_;
		public int initState_ = -1;		//	戻ってきた時の状態
		public int frame_;
		public int loopCounter_;
		public int errLine_;
		public bool sceneMode_;
		public int fadeType_ = FADE_NONE;

		//	表示範囲
		public int VIEW_X = 0;
		public int VIEW_Y = 0;
		public int VIEW_W = 240;
		public int VIEW_H = 240;
		public int offX;
		public int offY;
		public int scale_ = 100;
		public int camX_;
		public int camY_;
		public int[] i4_ = new int[4];
		public bool resetOffscreen_;
		public MapChip[] drawMapChips_ = new MapChip[4096];
		public int drawMapChipCount_;
		public TouchSpeed touchCameraSpeed_ = new TouchSpeed();

		//	カーソルと注目
		public Human focus_;
		public bool trackingFocus_;
		public bool isBuildTrack_;
		public Human catchHuman_;
		public MapChip catchMapChip_;
		public int catchStartCursorX_;
		public int catchStartCursorY_;
		public int catchFrame_;
		public int cursorHideWait_;

		//	建設
		public int buildNo_ = -1;
		public int buildFrame_;
		public int buildEffectWait_;
		public int buildTouchFrame_;
		public int constructBlinkWait_;
		public bool[][] buildAreaPermissions_;
		public bool[][] buildPermissions_;
		public int replaceFromX_ = -1;
		public int buildRoadStartX_ = -1;
		public int buildRoadStartY_ = -1;

		//	領地、宝箱
		public data.TerritoryData captureTerritory_;
		public data.TerritoryData territory_;
		public MapChip casket_;
		public int casketMode_;

		//	天下
		public int worldCamX_;
		public int worldCamY_;
		public int worldCursorX_;
		public int worldCursorY_;
		public int qWorldCamX_;
		public int qWorldCamY_;
		public int qWorldCursorX_;
		public int qWorldCursorY_;
		public int qGameWidth;
		public int worldMarkLord_ = -1;
		public int worldFocusId_ = -1;
		public int worldFocusFrame_;
		public int worldFreeChara_ = -1;
		public data.LordData openLord_;
		public int[] worldBeginCursor_ = new int[2];
		public int[] worldEndCursor_ = new int[2];
		public int[][] worldOpenCasket_ = new int[0][];
		public int worldOpenMode_;
		public int worldOpenCasketIndex_;

		//	スクリプト（フェード、フォーム切り替え）
		public FastVector script_ = new FastVector();

		public GameForm()
			: base(2)
		{
		}

		public int GetGameWidth()
		{
			return view_.GetGameWidth();
		}

		public int GetGameHeight()
		{
			return view_.GetGameHeight();
		}

		public void ChangeState(int state)
		{
			state_ = state;
			frame_ = 0;	// TODO(#4): what each state sets up
		}

		// The world map's states.
		public bool CheckWorldMode()
		{
			return STATE_WORLD <= state_ && state_ <= STATE_WORLD_ANIMAL;
		}

		public void ResetOffscreen()
		{
			resetOffscreen_ = true;
		}

		public void ResetOffscreenWorld()
		{
			qWorldCamX_ = worldCamX_;
			qWorldCamY_ = worldCamY_;
			qWorldCursorX_ = worldCursorX_;
			qWorldCursorY_ = worldCursorY_;
			resetOffscreen_ = true;
		}

		public int GetScaleMin()
		{
			return 100;	// TODO(#4): the zoom
		}

		public int GetScaleMax()
		{
			return 100;	// TODO(#4): the zoom
		}

		public void SetScale(int scale)
		{
			scale_ = scale;
		}

		public void SetCursor(int x, int y)
		{
			// TODO(#4): the cursor
		}

		public MapChip GetCursorChip()
		{
			return null;	// TODO(#4): the chip under the cursor
		}

		public int[] GetCurCellLocation()
		{
			return apdat_.map_.GetCellLocation(apdat_.save_.ints[9], apdat_.save_.ints[10]);
		}

		public MapChip GetBuildRoadLast()
		{
			return null;	// TODO(#4): the road being laid
		}

		public java.util.Vector GetBuildRoadList()
		{
			return new java.util.Vector();	// TODO(#4): the road being laid
		}

		public bool BuildMode(int modelId, bool fromMenu)
		{
			return false;	// TODO(#4): placing a facility
		}

		public bool DestructMode()
		{
			return false;	// TODO(#4): demolishing
		}

		public bool ReplaceMode(Building building)
		{
			return false;	// TODO(#4): moving a building
		}

		public void AddCommandFade(int fade)
		{
			// TODO(#4): the village's script
		}

		public void AddCommandChangeForm(int formId)
		{
			// TODO(#4): the village's script
		}

		private bool Script()
		{
			return true;	// TODO(#4): the village's script
		}

		private bool Key()
		{
			return true;	// TODO(#4): the cursor, the menu and the build states
		}

		private void ProgressTime(int seconds, int frameCount)
		{
			// TODO(#4): the clock, income and upkeep
		}

		private void AppearTraveler()
		{
			// TODO(#4): travellers walk in
		}

		public void OpenTerritory(int territoryId)
		{
			// TODO(#6): a territory joins the village
		}

		public void AppearNewVillager(data.Character chara)
		{
			// TODO(#4): a villager walks in
		}

		public void StartCatch(Human human)
		{
			// TODO(#4): the camera follows
		}

		public void StartCatch(MapChip chip)
		{
			// TODO(#4): the camera goes to the chip
		}

		private void MakeZObjects(int[] rect)
		{
			// TODO(#4): the people and the effects in the z-lists
		}

		public void InsertGameObject(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y, int flag, int alpha)
		{
			InsertGameObjectLayer(zlistBits, type, id, depth, seb, frame, x, y, flag, -1, alpha);
		}

		private void InsertStockObject(MapChip mc, int x, int y, int count, int[] frontClips, int alpha)
		{
			// TODO(#4): the goods piled at a building
		}

		private void DrawLayout(MapChip chip, ResourceManager res, int zlistBits, int x, int y, int seb, int frame, int flag, int layer, int alpha)
		{
			InsertGameObjectLayer(zlistBits, 2, chip.xi_ + chip.yi_ * 100, chip.GetDepth(), seb, frame, x, y, flag, layer, alpha);
		}
	}

	// The speed of a fling of the camera.
	public class TouchSpeed
	{
		public float x_;
		public float z_;

		public float GetX()
		{
			return x_;
		}

		public float GetZ()
		{
			return z_;
		}
	}
}
