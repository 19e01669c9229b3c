/*
 * Shows a prop's help text while a pointer is held on it. Pointer down blocks other control and
 * adds fun to the game's run delegate; releasing or leaving undoes both and hides the message.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MonoHelp : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler 
{
    [HideInInspector]
    public int id;

    private bool oActive = false;
    private float tt = 0;

    public void OnPointerDown(PointerEventData eventData)
    {
        CMngInput.oeCtrl = false;
        CmdGame.Core.run += fun;
    }
     

    public void OnPointerExit(PointerEventData eventData)
    {
        CMngInput.oeCtrl = true;
        CmdGame.Core.run -= fun;

        tt = 0;
        oActive = false;
        CmdGame.Core.mngUI.HideHelpMsg();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        CMngInput.oeCtrl = true;
        CmdGame.Core.run -= fun;
        tt = 0;
        oActive = false;
        CmdGame.Core.mngUI.HideHelpMsg();
    }

    private void fun()
    {
        // Time builds up each frame until it passes 0.2 s, and then the message is shown once per
        // press.
        if(tt>0.2f && oActive==false)
        {
            oActive = true;
            string msg = Utils.GetPropIntroById(id);
            CmdGame.Core.mngUI.ShowHelpMsg(msg, transform.position);
        }
        else
        {
            tt += Time.deltaTime;
        }
    }
}
