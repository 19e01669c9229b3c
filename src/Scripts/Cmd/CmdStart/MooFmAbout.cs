/*
 * Back button for the about panel: plays a click sound and calls CmdStart's GotoStart.
 */
using UnityEngine;

public class MooFmAbout : MonoBehaviour {

    private CmdStart cmd;

    private void Start()
    {
        cmd = CmdStart.cmd;
    }

    public void On_Back()
    {
        CSound.sound.Play("btn", 0.7f, false);
        cmd.GotoStart();
    }
}
