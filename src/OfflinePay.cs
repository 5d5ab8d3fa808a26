/*
 * Runs an in-app purchase that removes ads, as a state machine held in GameDefines.PAYSTATE and
 * shared through static fields of GameDefines, CYReceiver and main.AppData. ClickButton records
 * the goods ID, moves the state from 0 to 1 and may start a login. PayForRemoveAD is polled and
 * handles one step per call: 1 asks the user, 2 sends the order, 3 waits for the order result, 4
 * waits for payment verification, and 5 turns ads off and resets to 0. CloseAD_Success turns ads
 * off and stores that both in the save data and in PlayerPrefs.
 */
using bririlin.unity.ui;
using UnityEngine;

/// <summary>
/// All working members are static. Start and Update are private and empty, and the class derives
/// from nothing, so Unity never calls them.
/// </summary>
public class OfflinePay
{
    //处理离线版的去广告的支付,被点击支付时调用的方法,参数为商品的ID
	public OfflinePay ()
	{
	}

    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// Returns at once while a payment is in progress, so a second tap cannot replace GoodsId in
    /// the middle of the flow. If neither login branch matches, no login starts, but the state
    /// still stays 1.
    /// </summary>
    public static void ClickButton(string goodid)
    {
        if (GameDefines.PAYSTATE > 0)//如果正在进行付费活动,则直接返回
            return;
        else//如果没有在付费
        {
            GameDefines.GoodsId = goodid;//记录玩家购买的商品ID
            Debug.LogWarning("要购买的商品ID是：" + GameDefines.GoodsId + "---------WB");
            // State 1 is what makes the next PayForRemoveAD call show the purchase dialog.
            GameDefines.PAYSTATE = 1;//开始付费
            // Clearing this first stops a failure left over from an earlier attempt from raising
            // the failure dialog in state 3.
            CYReceiver.PayFailed = false;//将付费失败的标示变成false
            UnityEngine.Debug.LogWarning("即将拉起游戏登录模块");

            // The second branch runs only when sdkHasTellUseMScript is false, useSDKLogin is false
            // and login is not finished.
            if (GameDefines.sdkHasTellUseMScript && !GameDefines.USERLOGINISFINISH)//如果SDK允许我们使用继续脚本进入游戏
            {

                TalkingDataGA.Login();
                UnityEngine.Debug.LogWarning("拉起游戏登录模块完成");
            }
            else if (!ThirdPartyPlatform.useSDKLogin && !GameDefines.USERLOGINISFINISH)//当不允许混服，并且用户还没有登录
            {
                Debug.LogWarning("WB-----4444444444444444444");

                ThirdPartyPlatform.AtlanticLogin();
                UnityEngine.Debug.LogWarning("即将开始执行和JAVA服务器的通讯---WB");
            }
            return;
        }
    }

    //支付除去广告的方法
    public static bool PayForRemoveAD()
    {
        // State 1 returns true without showing anything until login is finished. It also does so
        // when the price is "0.00" or ads are already removed, so polling just continues in state
        // 1.
        if (GameDefines.PAYSTATE == 1)//弹出对话框询问是否花钱去除广告
        {
            if (GameDefines.USERLOGINISFINISH)//如果用户已经登录了
            {
                if (!("0.00".Equals(Assets.MonkeyScript.MonkeyGameLog.OfflineGamePrice)) && !GameDefines.PaySuccess_removeAD)
                {
                    Debug.LogWarning("从服务器返回的价格是：" + Assets.MonkeyScript.MonkeyGameLog.OfflineGamePrice + "----WB");
                    Dialog dialog = new Dialog(3, "付费去广告");
                    dialog.SetText("只需" + Assets.MonkeyScript.MonkeyGameLog.OfflineGamePrice + "元 ,即可去除广告，畅快游玩！");
                    dialog.SetButtons(new string[] {
					"前往购买",
					"取消"
				});
                    // Code 4 takes the purchase branch and 8 or 2 the cancel branch. Any other
                    // code falls to the return true below and leaves the state at 1, so the dialog
                    // comes back on the next call.
                    int i = dialog.Show();
                    if (i == 4)
                    {
                        Debug.LogWarning("点击了是按钮");
                        // On Android the flow moves to 2. In the Windows editor it jumps straight
                        // to 5, which skips the order and verification steps.
                        if (Application.platform ==  RuntimePlatform.Android)
                        {
                            Debug.LogWarning("这里是安卓设备");
                            GameDefines.PAYSTATE = 2;//向服务器发送订单信息的包
                        }
                        else if (Application.platform ==  RuntimePlatform.IPhonePlayer)
                        {
                            Debug.Log("IOS");
                        }
                        else if (Application.platform ==  RuntimePlatform.WindowsEditor)
                        {
                            Debug.LogWarning("这里是Unity");
                            GameDefines.PAYSTATE = 5;
                        }
                       
                        return true;
                    }
                    else if (i == 8 || i == 2)
                    {
                        Debug.LogWarning("点击了否或者取消按钮");
                        // Returning false with the state at 0 ends the flow without a purchase.
                        GameDefines.PAYSTATE = 0;
                        GameDefines.cancleConnecting = true;
                        return false;
                    }
                }
                return true;

            }
            else//如果用户还没有登录
            {
                return true;
            }
        }
        else if (GameDefines.PAYSTATE == 2)//向服务器发送订单信息的包,不等待服务器回应,只需要发送一个包即可
        {
            // The order is sent only once here, because the state moves on to 3 right away without
            // waiting for a reply.
            NetSender.Instance.RequestPayAddOrder(GameDefines.GoodsId, ThirdPartyPlatform.PayChannelID, ThirdPartyPlatform.ChannelId);
            Debug.LogWarning("向服务器发送了订单信息的包----WB");
            GameDefines.PAYSTATE = 3;
            return true;
        }
        else if (GameDefines.PAYSTATE == 3)//等待服务器返回订单结果
        {
            // The out argument writes the order ID into main.AppData.BuyGameorderID, and state 4
            // checks that ID.
            if (Globals.Instance.MCYReceiver.IfGetOrderFinish(GameDefines.GoodsId, out main.AppData.BuyGameorderID))//如果服务器已经返回订单信息的结果了
            {
                GameDefines.PAYSTATE = 4;
                Debug.LogWarning("GameDefines.PAYSTATE = " + GameDefines.PAYSTATE);
            }
            else
            {
                if (CYReceiver.PayFailed)
                {
                    Debug.LogWarning("购买失败----WB");
                    CYReceiver.PayFailed = false;
                    Dialog dialog = new Dialog(3, "购买失败");
                    dialog.SetText("购买失败，请重新购买");
                    dialog.SetButtons(new string[] {
					"购买",
					"取消"
				});
                    int i = dialog.Show();
                    if (i == 4)
                    {
                        Debug.LogWarning("点击了是按钮");
                        // The state stays at 3, so the following calls poll for the result of this
                        // new order.
                        NetSender.Instance.RequestPayAddOrder(GameDefines.GoodsId, ThirdPartyPlatform.PayChannelID, ThirdPartyPlatform.ChannelId);
                        Debug.LogWarning("再次向服务器发送了订单信息的包----WB");
                        return true;
                    }
                    else if (i == 8 || i == 2)
                    {
                        GameDefines.PAYSTATE = 0;
                        GameDefines.cancleConnecting = true;
                        return false;
                    }
                }
            }
            return true;
        }
        else if (GameDefines.PAYSTATE == 4)//等待支付验证包
        {
            // When verification arrives, the client asks the server whether the purchase
            // succeeded. PAYSTATE is not changed by this branch.
            if (Globals.Instance.MCYReceiver.IfPayOrderFinish(main.AppData.BuyGameorderID))//如果支付验证包回来了
            {
                Debug.LogWarning("IfPayOrderFinish包验证的结果是：" + Globals.Instance.MCYReceiver.IfPayOrderFinish(main.AppData.BuyGameorderID).ToString() + "----WB");
                NetSender.Instance.SendGetPayIsBuy();//向服务器询问支付是否成功
                Debug.LogWarning("GameDefines.PAYSTATE = " + GameDefines.PAYSTATE + "----WB");
                
            }
            else
            {
                if (CYReceiver.PayFailed)
                {
                    // SENDPACKAGAIN lets the query go out once, then it is cleared so the query is
                    // not resent on every poll.
                    if (GameDefines.SENDPACKAGAIN)
                    {
                        NetSender.Instance.SendGetPayIsBuy();//向服务器询问支付是否成功
                        GameDefines.SENDPACKAGAIN = false;//防止在等待的过程再次发送包过去
                    }
                    // While the result is still pending (IsBuy 0), the call returns false and the
                    // state stays at 4.
                    if (GameDefines.IsBuy == 0)//如果此时购买状态是还没有返回的
                    {
                        return false;
                    }
                    else if (GameDefines.IsBuy == 2)//如果付费失败,就再次弹出对话框让用户选择再次购买还是直接退出
                    {
                        CYReceiver.PayFailed = false;
                        Debug.LogWarning("购买失败----WB");
                        Dialog dialog = new Dialog(3, "购买失败");
                        dialog.SetText("购买失败，请重新购买");
                        dialog.SetButtons(new string[] {
					"购买",
					"取消"
				});
                        int i = dialog.Show();
                        if (i == 4)
                        {
                            Debug.LogWarning("点击了是按钮");
                            NetSender.Instance.RequestPayAddOrder(GameDefines.GoodsId, ThirdPartyPlatform.PayChannelID, ThirdPartyPlatform.ChannelId);
                            Debug.LogWarning("再次向服务器发送了订单信息的包----WB");
                            return true;
                        }
                        else if (i == 8 || i == 2)
                        {
                            GameDefines.PAYSTATE = 0;
                            GameDefines.cancleConnecting = true;
                            return false;
                        }
                        // Reached only when the dialog returns a code other than 4, 8 or 2. After
                        // a retry (code 4), IsBuy is left as it was.
                        GameDefines.IsBuy = 0;//重置购买开关

                    }
                }
            }
            return true;
        }
        else if (GameDefines.PAYSTATE == 5)//最后阶段
        {
            Debug.LogWarning("GameDefines.PAYSTATE =" + GameDefines.PAYSTATE + "----WB");
            Debug.LogWarning("支付完成---WB");
            Debug.LogWarning("开始关闭广告---WB");
            // Ads are turned off before the state is reset to 0, so the saved flag is already
            // written when the flow ends.
            CloseAD_Success();//开始关闭广告
            Debug.LogWarning("关闭广告成功---WB");
            GameDefines.PAYSTATE = 0;
            GameDefines.cancleConnecting = true;

            Dialog dia = new Dialog(0, "去广告成功");
            dia.SetText("恭喜去广告成功！！");
            dia.Show();
            return true;
        }
        return true;
    }

    //关闭广告(支付完成、IOS通知关掉广告、)
    public static void CloseAD_Success()
    {
        // Sets the removed-ads flag in three places: the in-memory fields on main.AppData and
        // GameDefines, slot 16 of the system save ints, which SaveSystem then persists, and the
        // "AD_OFF" PlayerPrefs key.
        Debug.LogWarning("通知TalkingDataGA调取AndroidADClose()方法----WB");
        TalkingDataGA.AndroidADClose();
        Debug.LogWarning("TalkingDataGA调取AndroidADClose()方法完毕----WB");
        main.AppData.m_IsPaySuccess_removeAD = 1;
        GameDefines.ADMOB_ENABLE = false;//将状态改成false
        main.AppData appData = main.AppData.GetInstance();
        appData.sysSave_.ints[16] = 1;//记录当前已经去除广告
        appData.SaveSystem();//保存数据
        PlayerPrefs.SetInt("AD_OFF",1);		//明文存储关闭广告标记,提前判断，减少计算
    }
}
