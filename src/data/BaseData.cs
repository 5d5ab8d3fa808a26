/*
 * Base record for one data cell: an id that is -1 until set, a bit-flag word and a read flag. Its
 * virtual hooks default to timing 0 and false.
 */
using UnityEngine;

namespace data{
	public class BaseData{		//	各セルのデータ
		internal static main.AppData apdat_;
		public int id_;			//
		public int flag_;		//	ビットで入っている（敵で出たとか、宝箱開けたとか手入力で空になって、取り直しとか）
		public bool read_;		//	Validate処理済みか、文脈で起動したらtrue		コントローラが勝手にセットしてくれる

		public BaseData(){
			apdat_ = main.AppData.GetInstance();
			id_ = -1;
			flag_ = 0;
		}

		public bool Check(int bit) {
			// True if any masked bit is set, e.g. flag_ 5 with bit 4.
			return (flag_ & bit) != 0;
		}

		public virtual int GetTiming(){
			return 0;		//	0=1度でも出たらアウト, 1=10分ごと, 2=毎回抽選
		}

		public virtual bool CheckTerm() {
			return false;		//	conditionsをチェック
		}
		
		public virtual bool CheckNotFind() {
			return false;		//	キャラ出現登録がなければtrue
		}
	}
}
