/*
 * Drives the in-game HUD and modal dialogs under cmd.UIMain, and Init must run before any other
 * method. Dialogs live on stkDlg and are handled by DealWithDlg. The first one opened freezes
 * Time.timeScale and pauses the vice state, later ones hide the dialog beneath, and closing the
 * last one restores both. Dialog tweens use SetUpdate(true) so they still play while time is
 * frozen. The guide dialog also switches cmd.run between funGuide and funGame, and xCanvas is
 * shared by the red damage flash and the fade to black, with mtCanvas holding whichever tween
 * currently drives it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG;
using DG.Tweening;

public class CMngUI
{
    private CmdGame cmd;
    public Text lbHp;
    private Transform trHp;
    private Text lbScore;
    /// <summary>
    /// Five prop slot parents, indexed 0 to 4, found as children named "1" to "5" of comProp.
    /// </summary>
    private Transform[] arrProp;

    /// <summary>
    /// Open dialogs with the visible one on top; only DealWithDlg pushes and pops it.
    /// </summary>
    private Stack<GameObject> stkDlg;
    private GameObject xDlg;
    private GameObject xHelp;
    private int xPage = 1;
    private Image xCanvas;
    /// <summary>
    /// The current tween on xCanvas; it is completed or killed before a new one starts on the
    /// canvas.
    /// </summary>
    private Tweener mtCanvas;
    private Tweener mtHp;
    private GameObject xHand;

    private Transform mcTrPropBox;

    public CMngUI()
    {
    }

    public void Init()
    {
        cmd = CmdGame.Core;
        trHp = cmd.UIMain.FindChild("fmGame/comHp");
        lbHp = trHp.FindChild("num").GetComponent<Text>();
        arrProp = new Transform[5];
        mcTrPropBox = cmd.UIMain.FindChild("fmGame/comProp");
        for (int i = 0; i < 5; ++i)
        {
            string str = string.Format("{0}", i + 1);
            arrProp[i] = mcTrPropBox.FindChild(str);
        }
        lbScore = cmd.UIMain.FindChild("fmGame/comScore/score").GetComponent<Text>();
        UpdateScore(CGod.Core.score);

        xCanvas = cmd.UIMain.FindChild("redCanvas").GetComponent<Image>();

        stkDlg = new Stack<GameObject>();
    }

    public void UpdateHp(int num)
    {
        lbHp.text = "" + num;
    }
    
    public GameObject UpdateProp(int id, int num, int index)
    {
        GameObject go = BaseUtils.LoadGameObject("Widget/goProp");
        RectTransform tr = go.transform as RectTransform;
        // index selects one of the five slots; the CUIEvent stores the prop id in resInt and the
        // slot index in resInt1.
        tr.SetParent(arrProp[index]);
        tr.localScale = Vector3.one;
        tr.localPosition = Vector3.zero;
        tr.FindChild("num").GetComponent<Text>().text = "" + num;
        Image im = go.GetComponent<Image>();
        string str = string.Format("PropIcon/prop{0}", id);
        im.sprite = Resources.Load<Sprite>(str);
        MonoHelp mh = go.GetComponent<MonoHelp>();
        mh.id = id;
        CUIEvent ce = go.GetComponent<CUIEvent>();
        ce.resInt = id;
        ce.resInt1 = index;
        return go;
    }

    public void GetPropFx(MdlTile m, GameObject ui, int id = -1)
    {
        Vector3 v = m.go.transform.position;
        v = cmd.camMain.WorldToViewportPoint(v);
        // Viewport coordinates 0..1 are scaled to an 800x480 layout and shifted so the centre is
        // the origin: viewport (0.75, 0.5) becomes local (200, 0).
        v.x *= 800f;
        v.y *= 480f;
        v.z = 0;
        v.x -= 400f;
        v.y -= 240f;
        GameObject go = BaseUtils.LoadGameObject("Widget/fxProp", cmd.UIMain);
        RectTransform tr = go.transform as RectTransform;
        tr.localScale = Vector3.one;
        tr.localPosition = v;
        if (id == -1)
            id = m.id;
        Image im = go.GetComponent<Image>();
        string str = string.Format("PropIcon/prop{0}", id);
        im.sprite = Resources.Load<Sprite>(str);
        DG.Tweening.TweenCallback mtDestroy = () =>
        {
            UnityEngine.Object.Destroy(go);
        };
        // With a target slot, the icon pops in and then flies to the slot in 0.25 s; without one,
        // it pops in and back out over two yoyo loops and is destroyed.
        if (ui)
        {
            Tweener t;
            DG.Tweening.TweenCallback mtFlyToSlot = () =>
            {
                t = tr.DOMove(ui.transform.position, 0.25f, false);
                t.OnComplete(() =>
                {
                    UnityEngine.Object.Destroy(go);
                    if (cmd.mngProp.isFirstProp)
                    {
                        ui.SetActive(true);
                    }
                    // On chapter 1 the guide hand is shown whenever a flying icon lands.
                    if (CGod.Core.curCp == 1)
                    {
                        ShowGuideHand();
                    }
                });
            };
            // While cmd.mngProp.isFirstProp is set, the slot stays hidden until the flying icon
            // lands and is shown in the completion callback.
            if (cmd.mngProp.isFirstProp)
            {
                ui.SetActive(false);
            }
            t = tr.DOScale(0, 0.5f).From();
            t.OnComplete(mtFlyToSlot);
        }
        else
        {
            Tweener t = tr.DOScale(0, 0.5f).From();
            t.SetLoops(2, LoopType.Yoyo);
            t.OnComplete(mtDestroy);
        }
    }

    public GameObject UpdatePropNum(int index, int num)
    {
        GameObject go = null;
        // A positive count updates the existing goProp label and returns it; zero or less destroys
        // the slot's first child and returns null.
        if (num > 0)
        {
            Transform tr = arrProp[index].FindChild("goProp");
            go = tr.gameObject;
            tr = tr.FindChild("num");
            tr.GetComponent<Text>().text = "" + num;
        }
        else
        {
            UnityEngine.Object.Destroy(arrProp[index].GetChild(0).gameObject);
        }
        return go;
    }

    public GameObject GetGoByPropIndex(int index)
    {
        return arrProp[index].GetChild(0).gameObject;
    }
    
    public void UpdateScore(int num)
    {
        lbScore.text = "" + num;
    }

    public void FlashRedCanvas()
    {
        // Completing the previous tween first runs its callback, which settles the canvas state
        // before the new flash starts at half-opaque red and fades out in 0.5 s.
        mtCanvas.Complete();
        xCanvas.gameObject.SetActive(true);
        xCanvas.color = new Color(1, 0, 0, 0.5f);
        mtCanvas = xCanvas.DOFade(0, 0.5f);
        mtCanvas.OnComplete(() =>
        {
            xCanvas.gameObject.SetActive(false);
        });
    }

    public void EyesToBlack()
    {
        // Kill(false) stops a running flash without its callback, which would otherwise deactivate
        // the canvas during the fade to black.
        mtCanvas.Kill(false);
        xCanvas.color = new Color(0, 0, 0, 0);
        xCanvas.gameObject.SetActive(true);
        mtCanvas = xCanvas.DOFade(1, 0.5f);
        // The fade runs on unscaled time, because the fail dialog opened below sets timeScale to 0
        // when it is the first dialog.
        mtCanvas.SetUpdate(true);
        CSound.music.PauseAllSound();
        CSound.sound.StopAllSounds();
        CSound.sound.Play("lose", 0.7f);
        ShowFailDlg();
    }

    public void FadeOutBlack()
    {
        mtCanvas.Kill(false);
        mtCanvas = xCanvas.DOFade(0, 0.3f);
    }

    public void ScaleHp()
    {
        // Completing first returns the label to its end scale before a new pulse, so repeated hits
        // never compound; the two yoyo loops grow it to 2x and shrink it back within 0.4 s.
        mtHp.Complete();
        mtHp = trHp.DOScale(new Vector3(2, 2, 1), 0.2f).SetLoops(2, LoopType.Yoyo);
        mtHp.SetUpdate(true);
    }

    public void ShowPauseDlg()
    {
        xDlg = BaseUtils.LoadGameObject("Forms/fmPause", cmd.UIMain);
        RectTransform tr = xDlg.transform as RectTransform;
        tr.localScale = Vector3.one;
        tr.localPosition = new Vector3(0, 0, 0);
        tr.sizeDelta = new Vector2(4, 4);
        DealWithDlg(xDlg, true);
    }

    public void HidePauseDlg()
    {
        DealWithDlg(null, false);
    }

    public void ShowGuideHand()
    {
        xHand = BaseUtils.LoadUI("Widget/goHand", cmd.UIMain);
        RectTransform tr = xHand.transform as RectTransform;
        tr.localScale = Vector3.one;
        tr.localPosition = Vector3.zero;
        tr.sizeDelta = Vector2.zero;
    }

    public void HideGuideHand()
    {
        UnityEngine.Object.Destroy(xHand);
    }

    public void ShowGuideDlg()
    {
        xDlg = BaseUtils.LoadGameObject("Forms/fmGuide", cmd.UIMain);
        RectTransform tr = xDlg.transform as RectTransform;
        tr.localScale = Vector3.one;
        tr.localPosition = new Vector3(0, 0, 0);
        tr.sizeDelta = new Vector2(4, 4);
        DealWithDlg(xDlg, true);
        // The coroutine hands input to funGuide only after 0.3 s, measured with cmd.xDeltaTime.
        cmd.StartCoroutine(__ShowGuideDlg());
        xPage = 1;
    }

    public void HideGuideDlg()
    {
        DealWithDlg(null, false);
        // Closing the guide returns the per-frame handler to funGame.
        cmd.run = cmd.funGame;
        cmd.mngInput.ResetActive();
    }

    private IEnumerator __ShowGuideDlg()
    {
        float tt = 0;
        while (tt < 0.3f)
        {
            tt += cmd.xDeltaTime;
            yield return 1;
        }
        cmd.run = cmd.funGuide;
        cmd.mngInput.ResetActive();
    }

    public void funGuide()
    {
        // Only a positive twd from input turns a page.
        if (cmd.mngInput.twd <= 0)
            return;
        // Pages advance one per input, from 1 up to 5; the input after page 5 closes the dialog.
        if (xPage < 5)
        {
            ++xPage;
            CSound.sound.Play("fanye", 0.7f);
            DeactiveAllPage();
            string str = string.Format("mg/bg{0}", xPage);
            xDlg.transform.FindChild(str).gameObject.SetActive(true);
        }
        else
        {
            HideGuideDlg();
        }
    }

    private void DeactiveAllPage()
    {
        for (int i = 0; i < 3; ++i)
        {
            xDlg.transform.FindChild("mg/bg1").gameObject.SetActive(false);
            xDlg.transform.FindChild("mg/bg2").gameObject.SetActive(false);
            xDlg.transform.FindChild("mg/bg3").gameObject.SetActive(false);
        }
    }

    private static void PlayStarSound()
    {
        CSound.sound.Play("star", 0.7f);
    }

    public void ShowSucDlg()
    {
        xDlg = BaseUtils.LoadGameObject("Forms/fmSuc", cmd.UIMain);
        RectTransform tr = xDlg.transform as RectTransform;
        tr.localScale = Vector3.one;
        tr.localPosition = new Vector3(0, 0, 0);
        tr.sizeDelta = new Vector2(4, 4);
        DealWithDlg(xDlg, true);
        // Stars 1 to num are shown, each popping in 0.3 s after the previous one and playing its
        // sound on start; unscaled time is needed because the dialog froze timeScale.
        int num = cmd.GetStarNum();
        for (int i = 0; i < num; ++i)
        {
            Transform star = tr.FindChild(string.Format("mg/star{0}", i + 1));
            star.gameObject.SetActive(true);
            star.DOScale(Vector3.zero, 0.3f).From().SetDelay(0.3f * (i + 1)).SetUpdate(true).OnStart(PlayStarSound);
        }
    }

    public void HideSucDlg()
    {
        DealWithDlg(null, false);
    }

    public void ShowFailDlg()
    {
        xDlg = BaseUtils.LoadGameObject("Forms/fmFail", cmd.UIMain);
        RectTransform tr = xDlg.transform as RectTransform;
        tr.localScale = Vector3.one;
        tr.localPosition = new Vector3(0, 0, 0);
        tr.sizeDelta = new Vector2(4, 4);
        DealWithDlg(xDlg, true);
    }

    public void HideFailDlg()
    {
        DealWithDlg(null, false);
    }

    private void DealWithDlg(GameObject dlg, bool isAdd)
    {
        if (isAdd)
        {
            dlg.transform.FindChild("mg").DOScale(Vector3.zero, 0.3f).From().SetEase(Ease.OutBack).SetUpdate(true);
            // Only the first dialog freezes time and pauses; a dialog opened on top hides the
            // Image of the one below it.
            if (stkDlg.Count == 0)
            {
                Time.timeScale = 0;
                FSM.ChangeViceState(ESM.pause);
            }
            else
            {
                GameObject go = stkDlg.Peek();
                go.GetComponent<Image>().enabled = false;
            }
            stkDlg.Push(dlg);
        }
        else
        {
            // The dlg argument is ignored when closing; the dialog removed is always the top of
            // the stack.
            dlg = stkDlg.Pop();
            Tweener t = dlg.transform.FindChild("mg").DOScale(0, 0.3f);
            t.SetUpdate(true);
            t.OnComplete(() =>
            {
                UnityEngine.Object.Destroy(dlg);
                // This check runs after the 0.3 s close tween, so it sees the stack as it is at
                // that moment.
                if (stkDlg.Count == 0)
                {
                    Time.timeScale = 1;
                    FSM.BackViceState();
                }
                else
                {
                    xDlg = stkDlg.Peek();
                    xDlg.GetComponent<Image>().enabled = true;
                }
            });
        }
    }

    public void ShowHelpMsg(string str, Vector3 pos)
    {
        // Only one help message exists at a time; a new call replaces the old one.
        if (xHelp)
            UnityEngine.Object.Destroy(xHelp);
        xHelp = BaseUtils.LoadGameObject("Forms/comHelp", cmd.UIMain);
        RectTransform tr = xHelp.transform as RectTransform;
        tr.localScale = Vector3.one;
        tr.sizeDelta = Vector3.zero;
        tr.position = pos;
        tr.FindChild("bg/msg").GetComponent<Text>().text = str;
    }

    public void HideHelpMsg()
    {
        UnityEngine.Object.Destroy(xHelp);
    }

    public void SetImgColorWhite(GameObject go)
    {
        Image im = go.GetComponent<Image>();
        im.color = Color.white;
    }

    public Transform PropList
    {
        get { return mcTrPropBox; }
    }
}
