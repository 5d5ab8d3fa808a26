// The game's global switches: the remove-ads purchase, the screens, the QR overlay.
public class GameDefines
{
	public enum SceneType
	{
		ST_BOOT,
		ST_TITLE,
		ST_GAME,
		ST_ACTION,
	}

	public static SceneType nowScreen = SceneType.ST_BOOT;

	public static string URL_SITE = "http://support-site.example/android/";

	public static bool ADMOB_ENABLE = true;			//	広告を出す（去广告で消える）
	public static bool PaySuccess_removeAD = false;	//	去广告の購入済み
	public static bool B_NeedCallSDKQuit = false;	//	終了はSDKの画面で
	public static bool NoLanguageFrom = false;		//	言語ボタンを出さない
	public static bool canclickbutton = false;		//	QRコードを表示中

	//	支付
	public static int PAYSTATE = 0;					//	0=なし,1=確認,2=注文送信,3=注文待ち,4=支付確認待ち,5=成功
	public static string GoodsId = "";
	public static bool sdkHasTellUseMScript = false;
	public static bool USERLOGINISFINISH = false;
	public static bool cancleConnecting = false;
	public static bool SENDPACKAGAIN = false;
	public static int IsBuy = 0;					//	0=未返答,1=成功,2=失敗
}

// Logging without UnityEngine's using: passes on to UnityEngine.Debug.
public static class Debug
{
	public static void Log(params object[] message)
	{
		UnityEngine.Debug.Log(string.Join(" ", message));
	}

	public static void LogWarning(params object[] message)
	{
		UnityEngine.Debug.LogWarning(string.Join(" ", message));
	}
}
