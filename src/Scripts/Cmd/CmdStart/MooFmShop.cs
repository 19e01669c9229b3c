/*
 * Shop panel logic. In Start it hides offers the player already has and sizes the grid to fit the
 * offers that remain. Buy clicks check the current prop-slot count for the two box offers, then
 * send a purchase request to the Android activity. A reply of "suc,<payId>" is mapped back to a
 * shop id and applied through CmdStart, and one-time offers are hidden after they are bought. The
 * cmd field is set only in Start, so every handler depends on Start having run first.
 */
using UnityEngine;
using Main;

public class MooFmShop : MonoBehaviour 
{
    private CmdStart cmd;
    public GameObject box1, box2, vip,goNew;

    public RectTransform grid;

	void Start () 
    {
        cmd = CmdStart.cmd;

        // Each offer hidden below subtracts one from this count.
        int childCount = grid.childCount;
        // The new-player offer is hidden once oeNewPlayer is false.
        if(!MngData.mcsPlayer.oeNewPlayer)
        {
            goNew.SetActive(false);
            childCount -= 1;
        }

        // With 4 slots box1 is hidden and box2 stays visible; with 5 or more, both are hidden.
        if(MngData.mcsPlayer.mcnValidPropNum >= 4)
        {
            box1.SetActive(false);
            childCount -= 1;
        }

        if (MngData.mcsPlayer.mcnValidPropNum >= 5)
        {
            box2.SetActive(false);
            childCount -= 1;
        }

        if(MngData.mcsPlayer.oeVIP)
        {
            vip.SetActive(false);
            childCount -= 1;
        }

        Vector2 size = grid.sizeDelta;
        // Each item is 145 wide with a 40 gap between items. For example, 3 items give 3*145 +
        // 2*40 = 515.
        size.x = childCount * 145 + (childCount - 1) * 40;
        grid.sizeDelta = size;
	}

    public void OnCllick_Buy(string sg)
    {
        switch (sg)
        {

            case "box1":
                {
                    // box1 is sold only at exactly 3 slots; at any other count the click does
                    // nothing.
                    if (MngData.mcsPlayer.mcnValidPropNum == 3)
                    {
                        ProcessRMB(sg);
                    }
                    break;
                }
            case "box2":
                {
                    // box2 needs exactly 4 slots; otherwise the message asks the player to expand
                    // the fourth bag first.
                    if (MngData.mcsPlayer.mcnValidPropNum == 4)
                    {
                        ProcessRMB(sg);
                    }
                    else
                    {
                        Utils.ShowMessage("请先扩充第四个背包");
                    }
                    break;
                }
            default:
                {
                    // Every other id goes straight to payment.
                    ProcessRMB(sg);
                    break;
                }
        }
    }

    private void ProcessRMB(string shoppId)
    {
        string itemId = ShopPayModel.GetPayIdByShopId(shoppId);


        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                // The trailing fields name fmShop and orderCallBack, not the game panel's fmGame.
                string shopIdnew = itemId + ",heyouxi,fmShop,orderCallBack";
                jo.Call("callSDK", new object[2] { "PayComm", shopIdnew });
            }
        }

    }

    void orderCallBack(string rs)
    {

        ProcessCallBackData(rs);
    }

    /// <summary>
    /// 处理返回的数据
    /// </summary>
    void ProcessCallBackData(string rs)
    {

        if (rs != null)
        {
            string[] msgArr = rs.Split(',');
            // Any reply whose first field is not "suc" closes the confirm dialog and shows the
            // payment-failed message.
            if (msgArr[0].Equals("suc"))
            {

                string shoppId = ShopPayModel.GetShopIdByPayId(msgArr[1]);
                CallBackOnCllick_Buy(shoppId);
            }
            else
            {

                if (Utils.goConfirm != null)
                {
                    DestroyImmediate(Utils.goConfirm);
                }
                Utils.ShowMessage("对不起！,您此次支付失败,请重新支付");
            }
        }

    }

    /// <summary>
    /// The hp packs add 5 or 18 and the prop packs add 3 or 7. The box, vip and new offers are
    /// hidden after a successful purchase.
    /// </summary>
    public void CallBackOnCllick_Buy(string sg)
    {
        switch (sg)
        {
            //购买道具
            case "5hp":
                cmd.BuyHPSuc(5);
                break;
            case "18hp":
                cmd.BuyHPSuc(18);
                break;
            case "3prop":
                cmd.BuyRandomPropSuc(3);
                break;
            case "7prop":
                cmd.BuyRandomPropSuc(7);
                break;
            case "box1":
                cmd.BuyBoxSuc();
                box1.SetActive(false);
                break;
            case "box2":
                cmd.BuyBoxSuc();
                box2.SetActive(false);
                break;
            case "vip":
                cmd.BuyVIPSuc();
                vip.SetActive(false);
                break;

            case "new":
                cmd.BuyNewSuc();
                goNew.SetActive(false);
                break;
        }

        if (Utils.goConfirm != null)
        {
            DestroyImmediate(Utils.goConfirm);
        }
        Utils.ShowMessage("购买成功");

    }

    /// <summary>
    /// Plays the click sound and returns to the start screen through the cached cmd.
    /// </summary>
    public void OnClick_back()
    {
        CSound.sound.Play("btn", 0.7f, false);
        cmd.GotoStart();
    }

}
