/*
 * Button handlers for the in-game UI. Each handler plays a click sound and then works through the
 * managers on CmdGame.Core, or through CGod.Core when it swaps scenes. The revive and god-mode
 * buttons first ask for confirmation and then send a purchase request to the Android activity. The
 * reply string is split on commas, mapped from pay id back to shop id, and sent to the matching
 * success handler. The confirm dialog is closed and a message is shown whether the payment
 * succeeds or fails.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class CUIEvent : MonoBehaviour
{
    //--------------------------------------------
    #region public
    //--------------------------------------------
    [HideInInspector]
    public int resInt;

    /// <summary>
    /// resInt1 is copied into mngProp.Index on a prop click, and resInt is the argument passed to
    /// mngProp.ActiveProp.
    /// </summary>
    [HideInInspector]
    public int resInt1;
    #endregion

    //--------------------------------------------
    #region event fun
    //--------------------------------------------

    public void On_prop_click()
    {
        // Prop clicks do nothing while the vice state is coff.
        if (FSM.SMVice != ESM.coff)
        {
            CSound.sound.Play("btn", 0.7f, false);
            var cmd = CmdGame.Core;
            var mngProp = cmd.mngProp;

            // The previous blink tween is stopped so that only one prop image fades at a time.
            mngProp.mtSelectedProp.Kill();

            // Kill leaves the old prop's alpha wherever the fade stopped, so that object is handed
            // to SetImgColorWhite.
            if (cmd.mngProp.xLastActiveProp)
            {
                cmd.mngUI.SetImgColorWhite(cmd.mngProp.xLastActiveProp);
            }

            // The image fades to alpha 0 over 0.3 s and back, looping forever, until the next prop
            // click kills the tween.
            mngProp.mtSelectedProp = gameObject.GetComponent<Image>().DOFade(0, 0.3f).SetLoops(-1, LoopType.Yoyo);

            // The clicked object is recorded so the next click can restore its colour, and Index
            // is set before ActiveProp runs.
            cmd.mngProp.xLastActiveProp = gameObject;
            mngProp.Index = resInt1;
            mngProp.ActiveProp(resInt);
        }

    }

    public void On_pause()
    {
        CSound.sound.Play("btn", 0.7f, false);
        var cmd = CmdGame.Core;
        cmd.mngUI.ShowPauseDlg();
    }

    public void On_home()
    {
        CSound.sound.Play("btn", 0.7f, false);
        var god = CGod.Core;

        CSound.music.StopAllSounds();

        CmdGame.Core.End(true);

        // Time scale is reset to 1 before the scene swap, whatever value was in effect while
        // paused.
        Time.timeScale = 1;

        // The current command object is destroyed before the start prefab replaces it in
        // god.curCmd.
        GameObject.Destroy(god.curCmd);
        god.curCmd = BaseUtils.LoadGameObject("Cmds/CmdStart");
    }

    public void On_resume()
    {
        CSound.sound.Play("btn", 0.7f, false);
        var cmd = CmdGame.Core;
        cmd.mngUI.HidePauseDlg();
    }

    public void On_Sound()
    {
        CSound.sound.Play("btn", 0.7f, false);

    }

    public void On_help()
    {
        CSound.sound.Play("btn", 0.7f, false);
        CmdGame.Core.mngUI.ShowGuideDlg();
    }

    public void On_next_level()
    {
        CSound.sound.Play("btn", 0.7f, false);
        var god = CGod.Core;
        // The level counter is advanced before the CmdGame prefab is loaded again in place of the
        // current one.
        god.curCp++;

        Time.timeScale = 1;

        GameObject.Destroy(god.curCmd);
        god.curCmd = BaseUtils.LoadGameObject("Cmds/CmdGame");
    }

    public void On_close_guide()
    {
        CSound.sound.Play("btn", 0.7f, false);

        var cmd = CmdGame.Core;
        cmd.mngUI.HideGuideDlg();
    }


    public void OnClick_revive()
    {
        CSound.sound.Play("btn", 0.7f, false);

        // The purchase request is sent only from the confirm callback, so declining sends nothing.
        Utils.ShowConfirm("确定以<color=red>1元</color>的价格购买一次<color=red>原地复活</color>吗？", () =>
        {
            ProcessRMB("fh");
        });
    }

    /// <summary>
    /// Restores sound, hides the fail dialog and sets hero hp to 3, then resumes play inside the
    /// mngTime callback.
    /// </summary>
    private void ReviveSuc()
    {
        CSound.sound.Play("btn", 0.7f, false);
        CSound.music.GoOnAllSound();

        var cmd = CmdGame.Core;
        cmd.mngUI.HideFailDlg();
        cmd.mngHero.SetHp(3);
        cmd.mngUI.FadeOutBlack();

        // Time scale, vice state and cmd.run are restored only when mngTime invokes this callback,
        // not immediately.
        cmd.mngTime.StartInvoke(0, 0.3f, () =>
        {
            Time.timeScale = 1;
            FSM.ChangeViceState(ESM.game);
            cmd.run = cmd.funGame;
        });
    }

    public void OnClick_godMode()
    {
        CSound.sound.Play("btn", 0.7f, false);

        Utils.ShowConfirm("确定以<color=red>5元</color>的价格购买一次<color=red>本关卡无敌</color>吗？", () =>
        {
            ProcessRMB("wd");
        });
    }

    private void GodModeSuc()
    {
        var cmd = CmdGame.Core;
        cmd.mngHero.ChangeGodMode(true);
    }

    #endregion

    //--------------------------------------------
    #region pay
    //--------------------------------------------

    private void ProcessRMB(string shoppId)
    {
        // An unknown shop id comes back as "0", and that value is still sent.
        string itemId = ShopPayModel.GetPayIdByShopId(shoppId);

        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                // The payload is the pay id followed by three fixed comma-separated fields; the
                // last two are fmGame and orderCallBack.
                string shopIdnew = itemId + ",heyouxi,fmGame,orderCallBack";
                jo.Call("callSDK", new object[2] { "PayComm", shopIdnew });
            }
        }
    }

    /// <summary>
    /// This method's name matches the last field sent in the payload.
    /// </summary>
    private void orderCallBack(string rs)
    {
        ProcessCallBackData(rs);
    }

    /// <summary>
    /// 处理返回的数据
    /// </summary>
    private void ProcessCallBackData(string rs)
    {
        // A null reply is ignored without any message.
        if (rs != null)
        {
            string[] msgArr = rs.Split(',');
            // A first field of "suc" means success, and the second field is the pay id. For
            // example, "suc,TOOL9" maps to "wd" and runs GodModeSuc.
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
    /// An id matching neither case runs no handler, but it still closes the dialog and shows the
    /// success message.
    /// </summary>
    public void CallBackOnCllick_Buy(string sg)
    {
        switch (sg)
        {
            case "wd":
                GodModeSuc();
                break;
            case "fh":
                ReviveSuc();
                break;
        }

        // DestroyImmediate removes the confirm dialog in this same call, before the message
        // appears.
        if (Utils.goConfirm != null)
        {
            DestroyImmediate(Utils.goConfirm);
        }
        Utils.ShowMessage("购买成功");
    }

    #endregion
}
