using System;
using bririlin.unity.form;
using bririlin.unity.ui;
using bririlin.unity.util;
using form;

namespace main
{
	// The game's state behind the village, the world and the dialogs.
	public partial class AppData
	{
		// By the category that AddMoney/SubMoney are given: 0 sales, 1 troops and march, 2 fireworks, 3 shop, 4 upkeep, 5 villagers, 6 research, 7 other.
		public static readonly string[] REPORTTEXT = { "施設の売上", "合戦", "旅人の宿泊", "お店", "維持費", "村人", "研究", "その他" };
		public static readonly int[] REPORTFLAGS = { 1, 3, 1, 2, 2, 2, 2, 3 };	//	1=収入,2=支出
		public static readonly string[] TECKNAME = { "建築", "農業", "商業", "武術", "忍術", "医術" };
		public static readonly int[] TECKORDER = { 0, 1, 2, 3, 4, 5 };

		public static string[] talks_ = new string[0];		//	会話 "話者\t次\t文…"

		public int COLOR_FONT_BLACK = Graphics.GetColorOfRGB(30, 30, 30);
		public int COLOR_RULED_LINE = Graphics.GetColorOfRGB(200, 190, 160);
		public int COLOR_SELECT_BG = Graphics.GetColorOfRGB(200, 200, 255);

		public data.ItemData[] itemData_ = new data.ItemData[0];
		public data.ChipModel[] chipModels_ = new data.ChipModel[0];
		public data.LordData[] lordData_ = new data.LordData[0];
		public data.LordData lordGeneral_;
		public data.SkillData[] skillData_ = new data.SkillData[0];
		public data.StageData[] stageData_ = new data.StageData[0];
		public data.TerritoryData[] territoryData_ = new data.TerritoryData[0];
		public string[] manualTexts_ = new string[0];
		public bool[] takeChips_ = new bool[0];
		public int[] eventNum_ = new int[256];
		public int[] technology_ = new int[6];
		public int[] technologyMax_ = new int[6];
		public int[] technologyIcon_ = new int[6];
		public long[][][] recordReports_ = { new long[][] { new long[8], new long[8] }, new long[][] { new long[8], new long[8] } };
		public game.Map map_;
		public ResourceManager[] resChip_ = { new ResourceManager(null, null, null, null, null, null, null) };
		public FastVector viewFighters_ = new FastVector();
		public int warLord_ = -1;
		public int warMarchTime_;
		public int warMarchTimeMax_ = -1;
		public string saveLine_ = "";

		//------------------------------------------------------------------
		//	お金
		public bool CheckMoney(long cost)
		{
			return save_.lngs[0] >= cost;
		}

		// Pays: the money goes down and the report's row (category) goes up.
		public void SubMoney(long cost, int category)
		{
			save_.lngs[0] -= cost;
			recordReports_[0][1][category] += cost;
			recordReports_[1][1][category] += cost;
		}

		// The monthly upkeep: each building's, and a villager's by level.
		public int GetUpkeep()
		{
			int upkeep = 0;
			for (int i = 0; i < map_.buildings_.Size(); i++) {
				upkeep += ((game.Building)map_.buildings_.ElementAt(i)).model_.upkeep_;
			}
			foreach (data.Character c in characters_) {
				if (c.CheckVillage()) upkeep += c.level_ * UPKEEP_LEVEL;
			}
			return upkeep;
		}

		public const int UPKEEP_LEVEL = 10;

		// A new month: the upkeep is paid, the month's profits are counted, the month's report starts anew.
		public void NewMonth()
		{
			foreach (data.ChipModel m in chipModels_) {
				if (m != null) m.lastMonthProfit_ = 0;
			}
			for (int i = 0; i < map_.buildings_.Size(); i++) {
				game.Building b = (game.Building)map_.buildings_.ElementAt(i);
				b.lastMonthProfit_ = b.monthProfit_;
				b.monthProfit_ = 0;
				b.model_.lastMonthProfit_ += b.lastMonthProfit_;
			}
			recordReports_[0] = new long[][] { new long[8], new long[8] };
			SubMoney(GetUpkeep(), 4);
		}

		public void NewYear()
		{
			recordReports_[1] = new long[][] { new long[8], new long[8] };
		}


		//------------------------------------------------------------------
		//	フォーム
		// Takes every menu off the stack, wherever it stands (a form pushed from a menu stays).
		public bool RemoveAllMenuForms()
		{
			FormManager formMan = FormManager.GetInstance();
			for (int i = formMan.GetFormCount() - 1; i >= 0; i--) {
				FormBase f = formMan.GetForm(i);
				if (f is SubForm && ((SubForm)f).IsMenu()) formMan.Remove(f);
			}
			return true;
		}

		public bool IsPushSoftLabel(int labelId, int key)
		{
			return IsPushSoftLabel(labelId) || Canvas.GetInstance().CheckKeyPulse(key);
		}

		// <0>, <1>… in text filled from the tab-separated args.
		public string Replace(string text, string args)
		{
			return MyFormBase.LT(text, args);
		}

		//------------------------------------------------------------------
		//	イベント
		public void ExecEvent(int id)
		{
			ExecEvent(id, null, null);
		}

		public void ExecEvent(int id, string args)
		{
			ExecEvent(id, args, null);
		}

		// The event's talk (res/events.txt → res/talks.txt), its <0>, <1>… filled from args.
		public void ExecEvent(int id, string args, int[] iargs)
		{
			eventNum_[id]++;
			if (iargs != null && eventMoney_[id] > 0) AddMoney(iargs[0], 7);
			if (iargs != null && eventMoney_[id] < 0) SubMoney(iargs[0], 7);
			int talk = eventTalks_[id];
			if (talk == -1) return;
			FormManager.GetInstance().Push(MakeTalk(talk, args));
		}

		// The talk form of talks_[index]: "speaker\tnext\tpage…".
		public SubForm MakeTalk(int index, string args)
		{
			string[] t = talks_[index].Split('\t');
			int speaker = int.Parse(t[0]);
			if (speaker == -1) speaker = save_ == null ? 0 : save_.ints[13];
			string[] pages = new string[t.Length - 2];
			Array.Copy(t, 2, pages, 0, pages.Length);
			SubForm f = SubForm.MakeTalkForm(speaker, string.Join("\t", pages), args);
			f.nextIndex_ = int.Parse(t[1]);
			return f;
		}

		public bool CheckAlreadyEvent(int id)
		{
			return eventNum_[id] > 0;
		}

		public SubForm ExecuteScript(int[][] script, bool now)
		{
			return ExecuteScript(script, now, null, null, 0);
		}

		public SubForm ExecuteScript(int[] command, bool now, string args, int[] iargs)
		{
			return ExecuteScript(new int[][] { command }, now, args, iargs, 0);
		}

		public SubForm ExecuteScript(int[][] script, bool now, string args, int[] iargs)
		{
			return ExecuteScript(script, now, args, iargs, 0);
		}

		public void AddPopupMessage(int type, string text)
		{
			AddPopupMessage(type, text, -1, 0, 0, 0);
		}

		//------------------------------------------------------------------
		//	村と合戦
		// The person of the character on the map, null when it is not in the village.
		public game.Human SearchHuman(int charaId)
		{
			for (int i = 0; i < allHumans_.elementCount; i++) {
				game.Human h = (game.Human)allHumans_.elementData[i];
				if (h.characterIndex_ == charaId) return h;
			}
			return null;
		}

		// How many villagers may go to war: more for the shogunate's corps, and with each province taken.
		public int GetBattleForceMax(data.LordData lord)
		{
			return (lord.CheckCorpsBattle() ? 6 : 3) + GetConquestTotal();
		}

		// Who speaks for the war party: its first member, or the guide.
		public int GetBattleForceTalker()
		{
			return warBattleForce_.Length > 0 ? warBattleForce_[0] : 0;
		}

		// The provinces taken: the daimyo conquered.
		public int GetConquestTotal()
		{
			int n = 0;
			foreach (data.LordData lord in lordData_) {
				if (lord.type_ == 1 && lord.state_ == 2 && lord != lordGeneral_) n++;
			}
			return n;
		}

		// What the shogunate gives for the provinces taken.
		public long GetImperialBonus()
		{
			return GetConquestTotal() * 1000L;
		}

		//------------------------------------------------------------------
		//	描画
		// The body's sprite bank: the next bank shows the armour worn.
		public int GetEquipSeb(data.Character chara, int defaultSeb)
		{
			return chara.GetEquip(2) == null ? defaultSeb : defaultSeb + 1;
		}

		public int GetBodyFrame(int motion, int counter)
		{
			return motion * 4 + counter / 4 % 4;
		}

		public int GetBodyFrame(data.Character chara, int motion, int counter, bool turn, int n)
		{
			return (turn ? 100 : 0) + GetBodyFrame(motion, counter);
		}

		public void DrawHuman(Graphics g, int x, int y, int equipSeb, int bodyFrame, int charaId, int a, int b, int c)
		{
			DrawHuman(g, x, y, equipSeb, bodyFrame, charaId);
		}

		public void DrawSeb(Graphics g, int x, int y, Seb seb, Image[] img, int frame, int sx, int sy, int opt, int h)
		{
			seb.Draw(g, x, y, img, frame);
		}

		public void DrawIcon(Graphics g, int x, int y, int icon)
		{
			resCom_.DrawSeb(g, x, y, 20, icon);
		}

		public void DrawChipModel(Graphics g, data.ChipModel model, int x, int y, bool turn, int frame, bool animate, data.Character chara, game.Human human, int counter)
		{
			DrawChipModel(g, model, x, y, turn, frame, animate);
		}

		public void DrawChipModel(Graphics g, data.ChipModel model, int x, int y, bool turn, int frame, bool animate)
		{
			resChip_[model.seb_ / 1000].DrawSeb(g, x, y, model.seb_ % 1000, frame);
		}

		public void DrawFukidashi(Graphics g, int x, int y, int kind, int frame)
		{
			resCom_.DrawSeb(g, x, y, 14, kind);
		}

		public void DrawForceNum(Graphics g, long v, int x, int y, int anchor)
		{
			g.DrawString(CommaSeparate(v), x, y, anchor);
		}

		public void DrawNumImage(Graphics g, int set, long v, int x, int y, int pad, int anchor)
		{
			DrawNumImage(g, set, "", v, "", x, y, pad, anchor);
		}

		public void DrawNumImage(Graphics g, int set, string pre, long v, string suf, int x, int y, int anchor)
		{
			DrawNumImage(g, set, pre, v, suf, x, y, 0, anchor);
		}

		// A number in a digit-image set: recorded as its text.
		public void DrawNumImage(Graphics g, int set, string pre, long v, string suf, int x, int y, int pad, int anchor)
		{
			g.DrawString(pre.Replace(";", "+") + v + suf, x, y, anchor);
		}

		public void DrawRankingGauge(Graphics g, int x, int y, int w, int value, int max, int style)
		{
			g.SetColor(60, 100, 200);
			g.FillRect(x, y, max <= 0 ? 0 : w * Clamp(value, 0, max) / max, 4);
		}

		// The part index of count equal parts between left and right, gap apart: {from, to}.
		public int[] GetEvenlyDivisionArea(int left, int right, int gap, int index, int count)
		{
			int w = (right - left - gap * (count - 1)) / count;
			int from = left + (w + gap) * index;
			return new int[] { from, from + w };
		}
	}
}
