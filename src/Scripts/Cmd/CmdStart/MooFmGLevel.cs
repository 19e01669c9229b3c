/*
 * Level-select form. Start unlocks each level up to one past the highest cleared and lights the
 * earned stars. Update turns a horizontal drag into a half-second page slide of the grid and moves
 * the page indicator with it. Clicking a level destroys the menu command and starts loading the
 * game.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MooFmGLevel : MonoBehaviour {

    private CmdStart cmd;

    public Transform trSV;

    public Transform cntPoint;
    private Transform mcTrGrid;

    private Tweener mtMove;
    private float mcoX;
    private bool oePress;

    private int mcnPoint;

	void Start () 
    {
        cmd = CmdStart.cmd;
        mcTrGrid = trSV.GetChild(0);

        //------
		int curPass = MngData.mcsPlayer.mcnStageID;
        // Three rows of ten buttons; row i, column j holds level i*10+j+1, so row 1, column 4 is
        // level 15.
        int len = Mathf.CeilToInt(30 / 10.0f);
        Transform trGrid = trSV.GetChild(0);
        for (int i = 0; i < len;i++)
        {
            for (int j = 0; j < 10;j++)
            {
                Transform con = trGrid.GetChild(i);
                Transform grid = con.GetChild(j);
                int id = i * 10 + j + 1;

                // Example: with mcnStageID 4, levels 1 to 5 are unlocked and levels 1 to 4 get
                // stars, so level 5 is open but has none.
                if (id <= curPass + 1)
                {
                    UnlockLevel(grid, id);

                    if (id <= curPass)
                    {
                        // Star counts are stored per level at index id-1.
                        UpdateStar(grid, MngData.mcJsPlayer["glv"][id - 1].AsInt);
                    }
                }
            }
        }

	}

    void Update()
    {
        // The press position is kept until release, and only the x difference between press and
        // release counts.
        if(Input.GetMouseButtonDown(0))
        {
            if(!oePress)
            {
                oePress = true;
                mcoX = Input.mousePosition.x;
            }
        }
        else if(Input.GetMouseButtonUp(0) )
        {
            if(oePress)
            {
                oePress = false;

                float curX = Input.mousePosition.x;
                float diff = curX - mcoX;
                // A drag of more than 30 pixels to the right slides the grid 760 units right, and
                // more than 30 to the left slides it left; the x limits stop a slide past either
                // end.
                if (diff > 30)
                {
                    if (mcTrGrid.localPosition.x < -390)
                    {
                        // A new slide is ignored while the previous tween is still playing.
                        if (mtMove == null || !mtMove.IsPlaying())
                        {
                            mtMove = mcTrGrid.DOLocalMoveX(760, 0.5f).SetRelative();
                            PointMove(false);
                        }
                    }
                }
                else if (diff < -30)
                {
                    if (mcTrGrid.localPosition.x > -1500)
                    {
                        if (mtMove == null || !mtMove.IsPlaying())
                        {
                            mtMove = mcTrGrid.DOLocalMoveX(-760, 0.5f).SetRelative();
                            PointMove(true);
                        }
                    }
                }
            }
        }
    }

    private void UnlockLevel(Transform tr, int id)
    {
        tr.FindChild("lock").gameObject.SetActive(false);
        Transform trNum = tr.FindChild("num");
        trNum.gameObject.SetActive(true);

        Text numTxt = trNum.GetComponent<Text>();
        numTxt.text = id.ToString();

        Button btn = tr.GetComponent<Button>();
        btn.interactable = true;
    }

    private void UpdateStar(Transform tr, int num)
    {
        Transform trCnt  = tr.FindChild("cnt");
        for (int i = 0; i < num; i++)
        {
            // Enables star children 0..num-1, so the cnt child must have at least num children.
            trCnt.GetChild(i).gameObject.SetActive(true);
        }
    }

    private void PointMove(bool right)
    {
        Transform temp = cntPoint.GetChild(mcnPoint);
        temp.FindChild("hlight").gameObject.SetActive(false);
        temp.FindChild("normal").gameObject.SetActive(true);

        // The indicator index moves with each grid slide. A left drag moves it forward and a right
        // drag moves it back.
        mcnPoint = right ? mcnPoint + 1 : mcnPoint - 1;

        temp = cntPoint.GetChild(mcnPoint);
        temp.FindChild("hlight").gameObject.SetActive(true);
        temp.FindChild("normal").gameObject.SetActive(false);

    }

    public void OnClick_Item(int id)
    {
        CSound.sound.Play("btn", 0.7f, false);

        // A VIP can start any unlocked level; otherwise only level 1 starts a game and other
        // clicks do nothing.
        if (MngData.mcsPlayer.oeVIP)
        {
            CGod.Core.curCp = id;
            GameObject.Destroy(CGod.Core.curCmd);

            CGod.Core.loading = BaseUtils.LoadGameObject("Cmds/CmdLoading");
            CGod.Core.StartCoroutine(cmd.__LoadGame());
        }
        else
        {
            if(id==1)
            {
                GameObject.Destroy(CGod.Core.curCmd);

                CGod.Core.loading = BaseUtils.LoadGameObject("Cmds/CmdLoading");
                CGod.Core.StartCoroutine(cmd.__LoadGame());
            }
        }
    }

    public void OnClick_Back()
    {
        CSound.sound.Play("btn", 0.7f, false);
        CmdStart.cmd.GotoStart();
    }
}
