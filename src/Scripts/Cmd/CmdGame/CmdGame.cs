/*
 * Runs one game session. Start creates the containers and the camera reference, resets the state
 * flags and score, then builds the managers and runs all Init calls, then the Prepare calls,
 * before music starts and the loading object is removed. Each frame, Update measures an unscaled
 * delta, calls whatever the run delegate currently holds, and ticks the timer. Win, loss and fail
 * paths clear or replace run, shut the managers down through End, and save progress with a star
 * rating from GetStarNum. The static Core points at the enabled instance so other scripts can
 * reach the managers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

using Action = System.Action;

public class CmdGame : MonoBehaviour
{
    //--------------------------------------------
    #region public
    //--------------------------------------------

    public static CmdGame Core = null;

    public Transform UIMain;


    [HideInInspector]
    public Transform cntFloor, cntBlock, cntRole;


    [HideInInspector]
    public CMngScene mngScene;

    [HideInInspector]
    public CMngHero mngHero;

    [HideInInspector]
    public CMngInput mngInput;

    [HideInInspector]
    public CMngProp mngProp;

    [HideInInspector]
    public CMngEnemy mngEnemy;

    [HideInInspector]
    public CMngUI mngUI;

    [HideInInspector]
    public CTimer mngTime;

    /// <summary>
    /// Per-frame hook called by Update only when non-null; it is set to funGame in Start, cleared
    /// on win or fail, and MonoHelp adds and removes its own handler with += and -=.
    /// </summary>
    [HideInInspector]
    public Action run;

    [HideInInspector]
    public MdlMap sceneInfo;

    [HideInInspector]
    public Camera camMain;

    /// <summary>
    /// Indexed [i, j] and written through SetGrid; it must be assigned before SetGrid is called.
    /// </summary>
    [HideInInspector]
    public byte[,] grid;

    [HideInInspector]
    public AStar.PathFinder pathFinder;


    #endregion

    //--------------------------------------------
    #region private
    //--------------------------------------------
    [HideInInspector]
    public Tweener mtCamShake;


    #endregion

    //--------------------------------------------
    #region ui
    //--------------------------------------------


    #endregion
    //--------------------------------------------
    #region Block
    //--------------------------------------------


    #endregion
    //--------------------------------------------
    #region Level_edit
    //--------------------------------------------




    #endregion
    //--------------------------------------------
    #region life cycle fun
    //--------------------------------------------

    private void OnEnable()
    {
        Core = this;
    }


    private void OnDisable()
    {
        // Cleared only if it still points here, so disabling an older instance does not wipe out a
        // newer one.
        if (Core == this) Core = null;
    }

    private void Start()
    {

        // Containers are created first, so they exist before any manager is constructed or
        // initialized.
        CreateCnt();

        //----------------------
        camMain = Camera.main;

        //----------------------
        FSM.ChangeMainState(ESM.game);
        FSM.ChangeMainState(ESM.none);
        FSM.bNum = 0;
        FSM.bHero = 0;

        //------------------

        run = this.funGame;
        // Score starts at zero, so the ratio in GetStarNum only reflects this session.
        CGod.Core.score = 0;

        //------------------
        mngTime = new CTimer();

        // Every manager is constructed before any Init runs, and every Init runs before any
        // Prepare, so one manager's Init can reach the others through Core.
        mngScene = new CMngScene();
        mngHero = new CMngHero();
        mngInput = new CMngInput();
        mngProp = new CMngProp();
        mngEnemy = new CMngEnemy();
        mngUI = new CMngUI();

        //---------------
        mngInput.Init();
        mngUI.Init();
        mngScene.Init();
        mngHero.Init();
        mngEnemy.Init();
        //-------------
        mngScene.Prepare();
        mngHero.Prepare();
        mngProp.Prepare();

        //-----------
        mngScene.RoundCamera();

        CSound.music.StopAllSounds();
        CSound.sound.StopAllSounds();
        CSound.music.PlayMusic("game", 0.1f, true);

        // The loading object is set up in the level-select form before this command is loaded, and
        // it is removed only after the scene is prepared.
        GameObject.Destroy(CGod.Core.loading);

        // Seeds the timestamp so that the first xDeltaTime is measured from the end of Start.
        xlastTime = Time.realtimeSinceStartup;
    }

    private float xlastTime;

    [HideInInspector]
    public float xDeltaTime;

    private void Update()
    {
        // Built from realtimeSinceStartup, so unlike Time.deltaTime it ignores Time.timeScale.
        xDeltaTime = Time.realtimeSinceStartup - xlastTime;
        xlastTime = Time.realtimeSinceStartup;

		if (null != run) {
			run ();
		}

        // The timer still ticks with scaled time after run has been cleared on win or fail.
        mngTime.Update(Time.deltaTime);
    }

    public void funGame()
    {
        mngInput.funGame();
        mngHero.funGame();
    }

    public void funGuide()
    {
        mngInput.funGuide();
        mngUI.funGuide();
    }
    #endregion
    //--------------------------------------------
    #region public fun
    //--------------------------------------------

    public void SetGrid(int i, int j, byte b)
    {
        grid[i, j] = b;
    }

    #endregion
    //--------------------------------------------
    #region block fun
    //--------------------------------------------
    private void CreateCnt()
    {
        //--
        cntBlock = new GameObject("cntBlock").transform;
        cntBlock.SetParent(this.transform);


        //--
        cntFloor = new GameObject("cntFloor").transform;
        cntFloor.SetParent(this.transform);


        //--
        cntRole = new GameObject("cntRole").transform;
        cntRole.SetParent(this.transform);
    }
    #endregion
    //--------------------------------------------
    #region Level_edit fun
    //--------------------------------------------
    /// <summary>
    /// 游戏失败
    /// </summary>
    public void GameOver()
    {
        // Progress is saved through End before this command object is destroyed and the start menu
        // is loaded in its place.
        End(true);

        GameObject.Destroy(CGod.Core.curCmd);
        CGod.Core.curCmd = BaseUtils.LoadGameObject("Cmds/CmdStart");
    }

    /// <summary>
    /// 游戏胜利
    /// </summary>
    public void GameSuc()
    {
        End(false);
        // Clearing run stops input and hero updates once the win dialog is up.
        run = null;

        CSound.music.StopAllSounds();
        CSound.sound.StopAllSounds();

        CSound.sound.Play("win", 0.7f, false);


        FSM.ChangeViceState(ESM.coff);

        mngUI.ShowSucDlg();
    }

    public void GameFail()
    {
        run = null;
        FSM.ChangeViceState(ESM.coff);
        // WaitForSeconds uses scaled time, so the fade to black starts a quarter second later
        // under the current timeScale.
        StartCoroutine(__GameFail());
    }

    private IEnumerator __GameFail()
    {
        yield return new WaitForSeconds(0.25f);
        mngUI.EyesToBlack();
    }

    public void End(bool isEnd)
    {
        mngHero.End(isEnd);
        mngProp.End(isEnd);
        mngScene.End(isEnd);

        // Saving happens after all three managers have ended, so the prop counts read from mngProp
        // are final.
        SaveData();

    }

    public void SaveData()
    {
        // The stored stage only ever rises. Replaying level 3 after clearing level 7 keeps 7.
        if (CGod.Core.curCp > MngData.mcsPlayer.mcnStageID)
        {
            MngData.mcsPlayer.mcnStageID = CGod.Core.curCp;
        }

        MngData.mcsPlayer.mcnValidPropNum = mngProp.ValidPropNum;

        // Copies the first five prop slots, so both arrays must hold at least five entries.
        const int MAX_VALID_PROP_NUM = 5;
        for (int i = 0; i < MAX_VALID_PROP_NUM;i++)
        {
            MngData.mcsPlayer.arrProp[i] = mngProp.ArrProp[i];
        }

        MngData.SavePlayerData(CGod.Core.curCp, GetStarNum());
    }

    public int GetStarNum()
    {
        const int MAX_NUM = 3;
        const int MIN_NUM = 1;

        float rate = 1;

        // A zero maxScore leaves rate at 1, which always gives three stars.
        if (mngEnemy.maxScore != 0)
        {
            rate = (float)CGod.Core.score / mngEnemy.maxScore;
        }

        int num = MIN_NUM;

        // Example: score 45 of maxScore 50 gives 0.9, so three stars; 30 of 50 gives 0.6, so two
        // stars; 20 of 50 gives 0.4, so the minimum of one star.
        if (rate >= 0.9f)
        {
            num = MAX_NUM;
        }
        else if (rate >= 0.5f)
        {
            num = 2;
        }

        return num;
    }

    #endregion
}
