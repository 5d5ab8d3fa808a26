/*
 * Holds build-wide settings as static fields, and the empty constructor sets nothing. Most debug
 * switches are computed from DEBUG and PTW by static initializers. These run in textual order
 * once, when the type is first used, so changing DEBUG afterwards does not update them.
 */
using UnityEngine;
using bririlin.common.cfg;

namespace cfg{
	// 設定ファイル
	public class MyConfig : Config{
	public MyConfig () {
	}

		//=================================================
		//	共通変更可能
		//=================================================
		
		
		public static int		APPLI_TYPE = 2;					//	会社内をどうするか（携帯版か共通かで。0/1/2）
		//	ローカルの時はAPPLI_TYPE設定
		public static bool		DEBUG			= false;			//	重複？
		/// <summary>
		/// PTW only matters where a setting reads it; with DEBUG false it changes no field in this
		/// class.
		/// </summary>
		public static bool		PTW				= false;		//	かよう版
		/// <summary>
		/// With DEBUG false every derived switch here is false. With DEBUG true, the ones written
		/// as !PTW are also off when PTW is true.
		/// </summary>
		public static bool		COUNT_ENABLE	= DEBUG? true: false;			//	isDebug
		public static bool		PRINT			= DEBUG? true: false;
		/// <summary>
		/// For example, DEBUG true with PTW false makes this true, while DEBUG true with PTW true
		/// leaves it false.
		/// </summary>
		public static bool		USE_UNUSE_CHECK = DEBUG? !PTW: false;
		public static int		LANGUAGE		= -1;				//	-1=機器にしたがう、日=0,中=1,HK=2,TW=3
		public static bool		LOWDEPTH_TEST	= false;		//	iPod向け対応テスト日本以外
		public static bool		FULLSCREEN		= false;			//	フルスクリーン化する。
		public static int		AD_SIZE			= 0;			//	AdMob表示サイズ
		public static bool		LOCALIZE_FONT_SCALE	= false; //	ローカライズフォント適用でフォントサイズの切り捨てずに小数点も含めて適用する
	
		public static bool		ICLOUD			= true;		//	iCloud使うかどうか？

		public static string BASE64_PUBLIC_KEY = "YOUR_BASE64_PUBLIC_KEY";
		public static string AD_UNIT_ID		= "YOUR_AD_UNIT_ID";	// AdMob ID

		//	★★事前に用意する口座番号
		public static bool	TRACE_URL			= true;		//	URL集計するかどうか
		public static bool	DEBUG_UID			= true;		//	IDは、アプリに組み込まれたのを使うか(編集メニューから実行しても再ビルドできない)
		public static string UID = "YOUR_UID";			// DEBUG_UIDがfalseのときはここにセットして

		//	★新規ユーザー制限
		public static bool	REGIST_ENABLE	= false;		//	新規ユーザー( から立ち上げたとき）次回から、刷新機能が使えないように。
		//	★非常に相性が悪い関係なので気をつけて
		public static bool	TRIAL_VERSION	= false;		//	体験版です。app.envのdebugFreeとdebugNewbieで、最初から好きなとこにする

		//	★広告広告
		public static bool ADMOB_ENABLE = false;	//	Admob表示全体の制御（テスト表示中、審査中は出さないように）「広告は、オンライン得点状況を改造するものではない」が不安なら

		//=================================================
		//	共通固定パラメータ
		//=================================================
	
		//	デバッガー表示と、その内容
		public static bool DEBUG_CMD		= DEBUG? true: false;		//	ヴィレッジで、■デバッグコマンドを出す
		/// <summary>
		/// Both branches give false, so this stays off whatever DEBUG is, and SHOW_MEM below does
		/// the same.
		/// </summary>
		public static bool DEBUG_SEND_SC	= DEBUG? false: false;		//	通貨送信テストのメニュー出す。	サーバー側で残り通貨を調整してくれる
		public static bool DEBUG_CMD_DEV	= DEBUG? true: false;		//	運営会社側が使うことがあるデバッグコマンドを用意	アイテム個数を増やしてくれる
		public static bool SHOW_DEBUG		= DEBUG? !PTW: false;		//	デバッグ情報をデバッグウィンドウ
		public static bool SHOW_FPS			= DEBUG? true: false;		//	FPS数字	DEBUG?
		public static bool SHOW_MEM			= DEBUG? false: false;		//	数字	
		public static bool MUTE_SE			= DEBUG? !PTW: false;		//	シーンが代わったときのSEを殺すなら
		public static bool FPS_UNLIMITED	= DEBUG? !PTW: false;		//	FPSを無限にする		DEBUG?
		public static bool SHOW_GUIDEPOINT	= DEBUG? !PTW: false;		//	主人公座標の確認用点
		public static bool DEBUG_SLOW		= DEBUG? !PTW: false;		//	遅くする（DEBUGの再生ボタン）
		public static bool DEBUG_FAST		= DEBUG? true: false;		//	速くする（DEBUGの再生ボタン）
		public static bool DEBUG_MONEYUP	= DEBUG? !PTW: false;		//	お金を多めに発生させる
		/// <summary>
		/// This and UNITY_EDITOR are plain constants, not tied to DEBUG.
		/// </summary>
		public static bool DEBUGWINDOW_LITE	= false;					//	簡易版
		public static bool UNITY_EDITOR		= false;					//	editor中

		//	媒体ID
		public static int		PID				= 70;							//	媒体ID
		//	定型文
		public static string	APPLI_NAME		= "ninja_android_ja";			//	アプリ名
		public static string	OUTPUT_CSV_NAME	= "Ninja Village";				//	CSV出力する時の『ゲーム名』
		public static string	URL_SITECLICK	= "http://portal.example:81/gm/android/aloneCommon/BtSiteClick.php?";
		public static string	URL_GETSELFSITE	= "http://portal.example:81/gm/android/aloneCommon/GetBtSite.php?";
	}
}
