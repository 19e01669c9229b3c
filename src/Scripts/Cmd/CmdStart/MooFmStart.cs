/*
 * Drives the start screen's buttons, each playing the button sound first. Start goes straight to
 * level selection for VIP players; for others it destroys the current command, creates a loading
 * object and runs the load coroutine on the core. The new-player pack asks for confirmation, then
 * calls the Android activity, whose reply reaches orderCallBack; success marks the pack bought and
 * hides its button.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class MooFmStart : MonoBehaviour
{
    private CmdStart cmd;
    public GameObject goNew;

	void Start () 
    {
        cmd = CmdStart.cmd;
        // The pack button stays visible only while the player has new-player status.
        if (!MngData.mcsPlayer.oeNewPlayer)
            goNew.SetActive(false);
	}

    public void OnClick_Start()
    {
        CSound.sound.Play("btn");
        if (MngData.mcsPlayer.oeVIP)
            cmd.GotoGLevel();
        else
        {
            Destroy(CGod.Core.curCmd);
            CGod.Core.loading = BaseUtils.LoadGameObject("Cmds/CmdLoading");
            CGod.Core.StartCoroutine(cmd.__LoadGame());
        }
    }

    public void OnClick_GameShop()
    {
        CSound.sound.Play("btn");
        cmd.GotoShop();
    }

    public void OnClick_New()
    {
        CSound.sound.Play("btn");
        Utils.ShowConfirm("确定要以<color=red>20元</color>的价格购买<color=red>新手礼包</color>吗？", ()=> 
        {
            ProcessRMB("new");
        });
    }

    void ProcessRMB(string shoppId)
    {
        string shortId = ShopPayModel.GetPayIdByShopId(shoppId);

        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                // The comma-joined string starts with the pay id; its last field names
                // orderCallBack, the method expected to receive the reply.
                object[] args = { "PayComm", shortId + ",heyouxi,fmStart,orderCallBack" };
                jo.Call("callSDK", args);
            }
        }
    }

    void orderCallBack(string rs)
    {
        ProcessCallBackData(rs);
    }

    void ProcessCallBackData(string rs)
    {
        if (rs != null)
        {
            string[] list = rs.Split(',');

            // A reply such as "suc,id" succeeds and needs the second field; any other first field
            // shows the failure message.
            if (list[0].Equals("suc"))
            {
                string sg = ShopPayModel.GetShopIdByPayId(list[1]);
                CallBackOnCllick_Buy(sg);
            }
            else
            {
                if (Utils.goConfirm != null)
                    DestroyImmediate(Utils.goConfirm);

                Utils.ShowMessage("对不起！,您此次支付失败,请重新支付");
            }
        }
    }

    public void CallBackOnCllick_Buy(string sg)
    {
        cmd.BuyNewSuc();
        goNew.SetActive(false);

        if (Utils.goConfirm != null)
            DestroyImmediate(Utils.goConfirm);

        Utils.ShowMessage("购买成功");
    }

    public void On_About()
    {
        CSound.sound.Play("btn");
        cmd.GotoAbout(); 
    }

    public void On_More()
    {
        CSound.sound.Play("btn");
        Application.OpenURL("http://www.play.cn/");
    }
}
