/*
 * Controls the start menu. It keeps at most one form under trUI, swapping forms in the Goto
 * methods, and applies purchases to the saved player record. It also provides the coroutine that
 * switches to the game command. The static cmd lets forms such as the level select reach it.
 */
using UnityEngine;
using System.Collections;
using Main;

using Action = System.Action;
using UnityEngine.UI;
using System.Collections.Generic;

public class CmdStart : MonoBehaviour {

    //--------------------------------------------
    #region public
    //--------------------------------------------
    public static CmdStart cmd = null;
    public Transform trUI;
    #endregion

    //--------------------------------------------
    #region private
    //--------------------------------------------
    private GameObject mcGoForm;
    private GraphicRaycaster gRay;

    #endregion

    #region life cycle fun
    //--------------------------------------------

    private void OnEnable()
    {
        cmd = this;
    }

    private void OnDisable()
    {
        cmd = null;
    }

    private void Start()
    {
        CSound.music.StopAllSounds();
        CSound.music.PlayMusic("start", 0.5f, true);

        // The first child of trUI is taken as the current form, so the first Goto call destroys
        // it.
        mcGoForm = trUI.GetChild(0).gameObject;
        gRay = trUI.GetComponent<GraphicRaycaster>();

    }

    /// <summary>
    /// Waits a frame, sets the guide and prop flags, then loads the game command. The level select
    /// starts this on CGod.Core, so it keeps running after the current command object is destroyed.
    /// </summary>
    public IEnumerator __LoadGame()
    {
        yield return 1;

        CGod.Core.oPlayGuide = true;
        CGod.Core.oeInitDataProp = false;

        CGod.Core.curCmd = BaseUtils.LoadGameObject("Cmds/CmdGame");
    }
    #endregion
    //--------------------------------------------
    #region event func
    //--------------------------------------------
    public void GotoGLevel()
    {
        // Destroying the current form before loading the next keeps exactly one form under trUI.
        if (mcGoForm != null)
        {
            GameObject.Destroy(mcGoForm);
        }

        mcGoForm = BaseUtils.LoadUI("Forms/fmGLevel", trUI);
    }

    public void GotoStart()
    {
        if (mcGoForm != null)
        {
            GameObject.Destroy(mcGoForm);
        }

        mcGoForm = BaseUtils.LoadUI("Forms/fmStart", trUI);
    }

    public void GotoShop()
    {
        if (mcGoForm != null)
        {
            GameObject.Destroy(mcGoForm);
        }

        mcGoForm = BaseUtils.LoadUI("Forms/fmShop", trUI);
    }

    public void GotoAbout()
    {
        if (mcGoForm != null)
        {
            GameObject.Destroy(mcGoForm);
        }

        mcGoForm = BaseUtils.LoadUI("Forms/fmAbout", trUI);
    }
    #endregion

    #region 购买
    /// <summary>
    /// Pool of prop ids; each random purchase draws one uniformly.
    /// </summary>
    private int[] arrId = { 3, 5, 7, 8, 10,11, 12 };
    public void BuyHPSuc(int num, bool save=true)
    {
        MngData.mcsPlayer.mcnLifeAdd += num;
        if (save)
        {
            MngData.SavePlayerData(0, 0);
        }
    }

    /// <summary>
    /// For each draw, the prop first stacks onto an active slot with the same id, otherwise it
    /// fills the first slot whose count is zero or less. Only the first mcnValidPropNum slots are
    /// searched. Example: with two valid slots {5, 2} and {7, 0}, drawing 3 finds no match, so slot
    /// 1 becomes {3, 1}.
    /// </summary>
    public void BuyRandomPropSuc(int num, bool save = true)
    {
        int validNum = MngData.mcsPlayer.mcnValidPropNum;
        int len = arrId.Length;
        int id;
        int freshPos;
        bool fresh;
        for (int i = 0; i < num;i++)
        {
            id = Random.Range(0, len);
            id = arrId[id];
            fresh= false;
            for (int j = 0; j < validNum;j++)
            {
                if (MngData.mcsPlayer.arrProp[j].id == id && MngData.mcsPlayer.arrProp[j].num > 0)
                {
                    MngData.mcsPlayer.arrProp[j].num += 1;
                    fresh = true;
                    break;
                }
            }

            if(!fresh)
            {
                for (int j = 0; j < validNum;j++)
                {
                    if (MngData.mcsPlayer.arrProp[j].num <= 0)
                    {
                        MngData.mcsPlayer.arrProp[j].id = id;
                        MngData.mcsPlayer.arrProp[j].num = 1;
                        fresh = true;
                        break;
                    }
                }

                if(!fresh)
                {
                    // When every valid slot holds another prop, one random slot in 0..validNum-1
                    // (integer Range excludes the max) gains a count but keeps its own id.
                    freshPos = Random.Range(0, validNum);
                    MngData.mcsPlayer.arrProp[freshPos].num += 1;
                }
            }
        }

        if (save)
        {
            MngData.SavePlayerData(0, 0);
        }
    }

    public void BuyBoxSuc()
    {
        // Makes one more prop slot usable in BuyRandomPropSuc and SaveData.
        MngData.mcsPlayer.mcnValidPropNum += 1;

        MngData.SavePlayerData(0, 0);
    }

    public void BuyVIPSuc(bool save=true)
    {
        MngData.mcsPlayer.oeVIP = true;
        //临时解锁所有关卡

        if(save)
        {
            MngData.SavePlayerData(0, 0);
        }
    }

    public void BuyNewSuc()
    {
        MngData.mcsPlayer.oeNewPlayer = false;

        // Each inner call passes save=false, so the whole bundle is written in the single save at
        // the end.
        BuyVIPSuc(false);

        BuyRandomPropSuc(8, false);
        BuyHPSuc(10, false);
        MngData.SavePlayerData(0, 0);
    }
    #endregion

    public void SetUIState(bool flag)
    {
        // Enabling or disabling the raycaster turns pointer input to this UI on or off.
        gRay.enabled = flag;
    }
}
