// Stand-ins for the SDKs and servers of the Android build: the TalkingData bridge, the sign-in
// platform (a guest login that succeeds), and the payment server (NetSender, Globals, CYReceiver)
// with the price (MonkeyGameLog). Billing answers unpaid: an order is created and its payment
// never succeeds; only a test's own call (CYReceiver.MarkPaid) marks it paid.
using System.Collections.Generic;

public static class TalkingDataGA
{

	public static void Login()
	{
		ThirdPartyPlatform.AtlanticLogin();
	}

	// The SDK's own quit screen.
	public static void DoSDKCallQuit()
	{
		UnityEngine.Debug.Log("[sdk] quit dialog");
	}

	// Hides the native ad banner.
	public static void AndroidADClose()
	{
		UnityEngine.Debug.Log("[sdk] ads closed");
	}
}

public static class ThirdPartyPlatform
{
	public static bool useSDKLogin = false;
	public static string PayChannelID = "1";
	public static string ChannelId = "guest";

	// A guest sign-in: it succeeds at once.
	public static void AtlanticLogin()
	{
		UnityEngine.Debug.Log("[sdk] guest login");
		GameDefines.USERLOGINISFINISH = true;
	}
}

public class NetSender
{
	public static readonly NetSender Instance = new NetSender();
	public readonly List<string> sent_ = new List<string>();

	public void RequestPayAddOrder(string goodsId, string payChannelId, string channelId)
	{
		sent_.Add("order " + goodsId);
		Globals.Instance.MCYReceiver.AddOrder(goodsId);
	}

	public void SendGetPayIsBuy()
	{
		sent_.Add("isbuy");
		Globals.Instance.MCYReceiver.AnswerIsBuy();
	}
}

public class Globals
{
	public static readonly Globals Instance = new Globals();
	public CYReceiver MCYReceiver = new CYReceiver();
}

// The payment server's answers.
public class CYReceiver
{
	public static bool PayFailed;
	private readonly Dictionary<string, string> orders_ = new Dictionary<string, string>();
	private readonly HashSet<string> paid_ = new HashSet<string>();
	private string lastOrder_;
	private int nextId_ = 1;

	public void AddOrder(string goodsId)
	{
		lastOrder_ = "order" + nextId_++;
		orders_[goodsId] = lastOrder_;
		UnityEngine.Debug.Log("[server] " + lastOrder_ + " for " + goodsId + ": unpaid");
		PayFailed = true;
		GameDefines.SENDPACKAGAIN = true;
	}

	public bool IfGetOrderFinish(string goodsId, out string orderId)
	{
		return orders_.TryGetValue(goodsId, out orderId);
	}

	public bool IfPayOrderFinish(string orderId)
	{
		return orderId != null && paid_.Contains(orderId);
	}

	public void AnswerIsBuy()
	{
		bool paid = lastOrder_ != null && paid_.Contains(lastOrder_);
		GameDefines.IsBuy = paid ? 1 : 2;
		if (paid) GameDefines.PAYSTATE = 5;
	}

	// A test's own call: the order's payment went through.
	public void MarkPaid(string orderId)
	{
		paid_.Add(orderId);
		PayFailed = false;
	}
}

namespace Assets.MonkeyScript
{
	public static class MonkeyGameLog
	{
		public static string OfflineGamePrice = "6.00";		//	元, from the server
	}
}
