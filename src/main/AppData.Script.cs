using bririlin.unity.ui;
using form;

namespace main
{
	// The game's scripts: lists of commands that items, research, territories and lords carry,
	// and the popups over the village.
	public partial class AppData
	{
		public const int SCRIPT_ITEM = 9;			//	{9, item}: the item is had (a notice of a new item)
		public const int SCRIPT_CHARA = 10;			//	{10, character}: the character joins the village
		public const int SCRIPT_CHIP = 11;			//	{11, model}: the facility may be built
		public const int SCRIPT_MONEY = 12;			//	{12, money}
		public const int SCRIPT_EVENT = 13;			//	{13, event}
		public const int SCRIPT_ITEM_STATE = 14;	//	{14, item, state}
		public const int SCRIPT_ANIMAL = 15;		//	{15, character}: the animal comes (its item is had)
		public const int SCRIPT_PAGES = 16;			//	{16, picture…}: pages of a notice, their texts the args
		public const int SCRIPT_HELP = 17;			//	{17}: help pages, their texts the args
		public const int SCRIPT_MESSAGE = 18;		//	{18, frames}: a message, the args, that goes by itself
		public const int SCRIPT_LORD_STATE = 19;	//	{19, lord, state}: a lord conquered (2)
		public const int SCRIPT_REINFORCE = 23;		//	{23, soldier type, gain, first}: the shogunate strengthens a troop
		public const int POPUP_TIME = 60;

		// Runs the commands from line start. now: their notices are shown at once; otherwise they wait for the
		// popups before them. Returns the first notice shown.
		public SubForm ExecuteScript(int[][] script, bool now, string args, int[] iargs, int start)
		{
			SubForm first = null;
			if (script == null) return null;
			for (int i = start; i < script.Length; i++) {
				int[] c = script[i];
				if (!now && (c[0] == SCRIPT_ITEM || c[0] == SCRIPT_CHARA)) {
					AddPopupScriptBuffer(c, -1, null);
					continue;
				}
				SubForm notice = ExecuteCommand(c, args);
				if (notice != null) {
					FormManager.GetInstance().Push(notice);
					if (first == null) first = notice;
				}
			}
			return first;
		}

		private SubForm ExecuteCommand(int[] c, string args)
		{
			switch (c[0]) {
			case SCRIPT_ITEM: {
				data.ItemData item = itemData_[c[1]];
				item.stock_++;
				if (item.state_ < 3) item.ChangeState(3);
				item.new_ = true;
				SubForm notice = new SubForm(item.CheckEquip() ? 26 : 25);
				notice.itemData_ = item;
				return notice;
			}
			case SCRIPT_CHARA:
			case SCRIPT_ANIMAL: {
				data.Character chara = characters_[c[1]];
				if (chara.type_ == 3) {
					foreach (data.ItemData item in itemData_) {
						if (item.category_ == 4 && item.equipSpecial_[1] == chara.id_) item.stock_++;
					}
				} else if (!chara.CheckVillage()) {
					frmGame_.AppearNewVillager(chara);
				}
				SubForm notice = new SubForm(24);
				notice.chara_ = chara;
				return notice;
			}
			case SCRIPT_CHIP: {
				data.ChipModel model = chipModels_[c[1]];
				model.ChangeState(1);
				model.new_ = true;
				SubForm notice = new SubForm(23);
				notice.chipModel_ = model;
				return notice;
			}
			case SCRIPT_MONEY:
				AddMoney(c[1], 7);
				return null;
			case SCRIPT_EVENT:
				ExecEvent(c[1], args);
				return null;
			case SCRIPT_ITEM_STATE:
				itemData_[c[1]].ChangeState(c[2]);
				return null;
			case SCRIPT_REINFORCE:
				lordGeneral_.soldierAddition_[c[1]] += c[2];
				AddPopupMessage(0, MyFormBase.LT("幕府の<0>が<1>増強されました", data.LordData.SOLDIERTYPENAMES_LONG[c[1]] + "\t" + c[2] * data.LordData.POWER_ADD));
				return null;
			case SCRIPT_LORD_STATE:
				lordData_[c[1]].state_ = c[2];
				return null;
			case SCRIPT_PAGES: {
				SubForm notice = new SubForm(7);
				notice.eventIds_ = new int[c.Length - 1];
				System.Array.Copy(c, 1, notice.eventIds_, 0, notice.eventIds_.Length);
				notice.textAry_ = (args ?? "").Split('\t');
				return notice;
			}
			case SCRIPT_HELP: {
				SubForm help = new SubForm(11);
				help.textAry_ = (args ?? "").Split('\t');
				help.pagesNum_ = help.textAry_.Length;
				return help;
			}
			case SCRIPT_MESSAGE: {
				SubForm message = new SubForm(12);
				message.message_ = args;
				message.value1_ = c[1];
				return message;
			}
			}
			return null;
		}

		//------------------------------------------------------------------
		//	ポップアップ
		// A message over the village for a while: {type, text, id, time}.
		public void AddPopupMessage(int type, string text, int id, int a, int b, int c)
		{
			popupMessages_.AddElement(new object[] { type, text, id, POPUP_TIME });
		}

		public void RemovePopupMessages(int id)
		{
			for (int i = popupMessages_.elementCount - 1; i >= 0; i--) {
				if ((int)((object[])popupMessages_.elementData[i])[2] == id) popupMessages_.RemoveElementAt(i);
			}
		}

		// The oldest popup ages; it goes when its time is up.
		public void UpdatePopupMessage()
		{
			if (popupMessages_.elementCount == 0) return;
			object[] p = (object[])popupMessages_.elementData[0];
			p[3] = (int)p[3] - 1;
			if ((int)p[3] <= 0) popupMessages_.RemoveElementAt(0);
		}

		public void DrawPopupMessage(Graphics g, int y)
		{
			if (popupMessages_.elementCount == 0) return;
			object[] p = (object[])popupMessages_.elementData[0];
			g.SetColor(255, 255, 255);
			g.DrawString2((string)p[1], 120, y, Graphics.HALIGN_CENTER);
		}

		//------------------------------------------------------------------
		//	研究
		// The research under way (save ints[25], its progress ints[26]) goes on; done, the item is had.
		public void ProgressResearch(int steps)
		{
			int id = save_.ints[25];
			if (id == -1) return;
			data.ItemData item = itemData_[id];
			save_.ints[26] += steps;
			if (save_.ints[26] < item.labTimeMax_) return;
			save_.ints[25] = -1;
			save_.ints[26] = 0;
			item.ChangeState(3);
			item.new_ = true;
			AddPopupMessage(0, MyFormBase.LT("『<co=0,0,255><0></co>』の研究が完了しました", item.name_));
		}
	}
}
