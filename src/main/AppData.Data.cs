using System;
using System.IO;
using bririlin.unity.io;
using bririlin.unity.util;

namespace main
{
	// The game's tables from res/, a new game, and the saved games.
	public partial class AppData
	{
		public const int SAVEINT_MAX = 64;
		public const int SAVESTR_MAX = 4;
		public const int SAVELNG_MAX = 2;
		public const int START_MONEY = 30000;

		public int slot_;						//	遊んでいるセーブスロット
		public int[] eventTalks_ = new int[256];	//	イベント番号 → 会話
		public int[] eventMoney_ = new int[256];	//	1=数値分の報酬,-1=数値分の損失

		// The tables whose rows change in a game: read afresh for each new game.
		private void LoadGameTables()
		{
			string[][] rows = ReadTable("chipmodels");
			int max = 0;
			foreach (string[] r in rows) max = Math.Max(max, int.Parse(r[0]));
			// Sized by the largest id, not by the row count, so ids missing from the table stay
			// null; hence the null checks when marking and saving.
			chipModels_ = new data.ChipModel[max + 1];
			foreach (string[] r in rows) {
				data.ChipModel m = new data.ChipModel();
				m.Load(r);
				chipModels_[m.id_] = m;
			}
			itemData_ = LoadRows("items", r => { data.ItemData d = new data.ItemData(); d.Load(r); return d; });
			lordData_ = LoadRows("lords", r => { data.LordData d = new data.LordData(); d.Load(r); return d; });
			// The first row is the general lord and the last the village's; a table of one row
			// makes both the same.
			lordGeneral_ = lordData_[0];
			lordVillage_ = lordData_[lordData_.Length - 1];
			LoadWorld();
			territoryData_ = LoadRows("territories", r => { data.TerritoryData d = new data.TerritoryData(); d.Load(r); return d; });
			data.ConditionData[] conditions = LoadRows("conditions", r => { data.ConditionData d = new data.ConditionData(); d.Load(r); return d; });
			int levels = 0;
			foreach (data.ConditionData c in conditions) levels = Math.Max(levels, c.level_ + 1);
			// One array per level from 0 to the highest; a level with no conditions gets an empty
			// array.
			checkScriptData_ = new data.BaseData[levels][];
			for (int l = 0; l < levels; l++) checkScriptData_[l] = Array.FindAll(conditions, c => c.level_ == l);
			checkScriptIndex_ = new int[levels];
		}

		// The talks and the events that show them, and the manual.
		private void LoadTalks()
		{
			string[][] manual = ReadTable("manual");
			manualTexts_ = new string[manual.Length];
			for (int i = 0; i < manual.Length; i++) manualTexts_[i] = manual[i][0];
			string[][] rows = ReadTable("talks");
			talks_ = new string[rows.Length];
			for (int i = 0; i < rows.Length; i++) {
				// A talk's columns are joined back with tabs, one string per row.
				talks_[i] = string.Join("\t", rows[i]);
			}
			// -1 marks an event with no talk; event numbers in the table must be below 256.
			for (int i = 0; i < eventTalks_.Length; i++) eventTalks_[i] = -1;
			foreach (string[] r in ReadTable("events")) {
				eventTalks_[int.Parse(r[0])] = int.Parse(r[1]);
				eventMoney_[int.Parse(r[0])] = int.Parse(r[2]);
			}
		}

		//------------------------------------------------------------------
		//	ニューゲーム
		// A fresh game in the slot: the village from res/map.txt, the money, the date, and the first villager:
		// the chosen carried-over character (copyCharaId), or the leader, named residentName.
		public void NewGame(int slot, string village, string family, int copyCharaId, string residentName)
		{
			slot_ = slot;
			save_ = new SaveData(SAVEINT_MAX, SAVESTR_MAX, new int[0], SAVELNG_MAX);
			save_.strs[0] = Plain(village);
			save_.strs[1] = Plain(family);
			save_.lngs[0] = START_MONEY;
			save_.ints[25] = -1;
			save_.ints[33] = 1;			//	土地の権利証
			for (int t = 0; t < 4; t++) save_.ints[28 + t] = 1;	//	使える兵種
			LoadGameTables();
			ResetGameState();
			// Carried-over chips start with state 1; the loop stops at the shorter of the two
			// arrays.
			for (int i = 0; i < takeChips_.Length && i < chipModels_.Length; i++) {
				if (takeChips_[i] && chipModels_[i] != null) chipModels_[i].state_ = 1;
			}
			data.Character first = null;
			// The last character with bit 64 is the leader; unless copyCharaId is given, at least
			// one character must carry it.
			foreach (data.Character c in characters_) {
				if (c.Check(64)) first = c;
			}
			if (copyCharaId >= 0) first = characters_[copyCharaId];
			foreach (data.Character c in characters_) {
				// The chosen first is skipped, because JoinVillage gives it state 2.
				if (c.type_ == 0 && c.Check(2) && c != first) c.ChangeState(1);
			}
			first.name_ = Plain(residentName);
			JoinVillage(first, false);
		}

		// A name as the player sees it: without the marks the dialog's defaults carry.
		private static string Plain(string name)
		{
			return name.Replace("\b", "");
		}

		// What a game builds up starts empty, on the village map of res/.
		private void ResetGameState()
		{
			recordReports_ = new long[][][] { new long[][] { new long[8], new long[8] }, new long[][] { new long[8], new long[8] } };
			eventNum_ = new int[256];
			allHumans_.RemoveAllElements();
			humans_[0].RemoveAllElements();
			humans_[1].RemoveAllElements();
			delayEvents_.RemoveAllElements();
			popupMessages_.RemoveAllElements();
			popupScriptBuffer_.RemoveAllElements();
			fireworks_.RemoveAllElements();
			lordEvents_.RemoveAllElements();
			warLord_ = -1;
			map_ = new game.Map();
			map_.Load(ReadTable("map"));
		}

		// A character comes to live in the village, in a house with room: at home, or walking in from the entrance.
		public game.Human JoinVillage(data.Character chara, bool walkIn)
		{
			chara.ChangeState(2);
			game.Human human = new game.Human(chara.id_, game.Human.KIND_RESIDENT);
			human.house_ = map_.FindHouse();
			// FindHouse may find none: then the villager has no house and starts at the entrance
			// even when not walking in.
			if (human.house_ != null) human.house_.human_ = human;
			human.PlaceAt(human.house_ != null && !walkIn ? human.house_.mapchip_ : map_.GetEntrance());
			allHumans_.AddElement(human);
			humans_[0].AddElement(human);
			if (walkIn) human.WalkIn(map_);
			return human;
		}

		//------------------------------------------------------------------
		//	セーブ
		// The slot's saved game (store 0, record 1+slot), and its summary in the system save.
		public void SaveGame()
		{
			// saveLine_ tells which step was reached, should one fail.
			saveLine_ = "0";
			RecordStore.WriteRecord(0, 1 + slot_, GameToBytes());
			saveLine_ = "1";
			WriteSummary(false);
			saveLine_ = "2";
			SaveSystem();
		}

		// The suspend data (store 0, record 3+slot): where a game stopped when the app was left.
		public void SaveSuspend()
		{
			RecordStore.WriteRecord(0, 3 + slot_, GameToBytes());
			WriteSummary(true);
			SaveSystem();
		}

		// The slot's row on the title: the date as year·10⁶+month·10⁴+week, the village and the money.
		private void WriteSummary(bool suspend)
		{
			// Year 3, month 4 and week 2 give 3040002.
			int date = save_.ints[5] * 1000000 + save_.ints[6] * 10000 + save_.ints[7];
			// Normal and suspend rows lie at separate indexes, which keep apart only for slots 0
			// and 1.
			sysSave_.ints[(suspend ? 8 : 6) + slot_] = date;
			sysSave_.strs[(suspend ? 7 : 3) + slot_] = save_.strs[0];
			sysSave_.strs[(suspend ? 9 : 5) + slot_] = save_.lngs[0].ToString();
			sysSave_.ints[10] = slot_;
		}

		public void LoadGame(int slot, bool suspend)
		{
			byte[] data = RecordStore.ReadRecord(0, (suspend ? 3 : 1) + slot);
			// Nothing is changed when the record is missing or empty.
			if (data == null || data.Length == 0) throw new IOException("no saved game in slot " + slot);
			slot_ = slot;
			// Tables and state come first: GameFromBytes writes into the existing rows and lists,
			// and its saved counts must not exceed the arrays read from res/.
			LoadGameTables();
			ResetGameState();
			GameFromBytes(data);
			sysSave_.ints[10] = slot;
		}

		private byte[] GameToBytes()
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms);
			byte[] save = save_.ToBytes();
			w.Write(save.Length);
			w.Write(save);
			w.Write(characters_.Length);
			foreach (data.Character c in characters_) c.Save(w);
			w.Write(itemData_.Length);
			foreach (data.ItemData item in itemData_) item.Save(w);
			w.Write(chipModels_.Length);
			foreach (data.ChipModel m in chipModels_) {
				// A flag per id, since null entries have nothing to save; GameFromBytes restores
				// only the flagged ones.
				w.Write(m != null);
				if (m != null) m.Save(w);
			}
			w.Write(territoryData_.Length);
			foreach (data.TerritoryData t in territoryData_) t.Save(w);
			w.Write(lordData_.Length);
			foreach (data.LordData l in lordData_) l.Save(w);
			// This order must be the order in which GameFromBytes reads.
			map_.Save(w);
			foreach (long[][] period in recordReports_) {
				foreach (long[] rows in period) {
					foreach (long v in rows) w.Write(v);
				}
			}
			foreach (int v in eventNum_) w.Write(v);
			w.Flush();
			return ms.ToArray();
		}

		private void GameFromBytes(byte[] data)
		{
			BinaryReader r = new BinaryReader(new MemoryStream(data));
			save_ = new SaveData(SAVEINT_MAX, SAVESTR_MAX, new int[0], SAVELNG_MAX);
			save_.FromBytes(r.ReadBytes(r.ReadInt32()));
			int n = r.ReadInt32();
			for (int i = 0; i < n; i++) characters_[i].Restore(r);
			n = r.ReadInt32();
			for (int i = 0; i < n; i++) itemData_[i].Restore(r);
			n = r.ReadInt32();
			for (int i = 0; i < n; i++) {
				if (r.ReadBoolean()) chipModels_[i].Restore(r);
			}
			n = r.ReadInt32();
			for (int i = 0; i < n; i++) territoryData_[i].Restore(r);
			n = r.ReadInt32();
			for (int i = 0; i < n; i++) lordData_[i].Restore(r);
			map_.Restore(r);
			foreach (long[][] period in recordReports_) {
				foreach (long[] rows in period) {
					for (int i = 0; i < rows.Length; i++) rows[i] = r.ReadInt64();
				}
			}
			for (int i = 0; i < eventNum_.Length; i++) eventNum_[i] = r.ReadInt32();
			// Humans are not saved, so each villager is rebuilt; its state goes back to 0 before
			// JoinVillage sets it to 2.
			foreach (data.Character c in characters_) {
				if (c.CheckVillage()) {
					c.state_ = 0;
					JoinVillage(c, false);
				}
			}
		}

		// What carries over to the next game: the characters and the chips a game ended with.
		public void SaveTakeData()
		{
			for (int i = 0; i < takeCharas_.Length; i++) {
				sysSave_.bins[1][i] = (byte)(takeCharas_[i] ? 1 : 0);
			}
			for (int i = 0; i < takeChips_.Length && i < sysSave_.bins[2].Length; i++) {
				sysSave_.bins[2][i] = (byte)(takeChips_[i] ? 1 : 0);
			}
			SaveSystem();
		}
	}
}
