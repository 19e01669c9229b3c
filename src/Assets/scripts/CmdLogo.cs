/*
 * Shows the first logo and then the second, covering them with a fading shade image, and then
 * loads the "main" scene.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public partial class CmdLogo : MonoBehaviour {
	public Image imgLogo1;
	public Image imgLogo2;
	public Image imgShade;
	
	// Use this for initialization
	void Start () {
		FadeShade1();
	}
	
	private void FadeShade1(){
		imgShade.DOFade(0f,2f);
		// The fade back in begins 3 s after the reveal starts, that is 1 s after the 2 s reveal
		// ends.
		Tweener t1 = imgShade.DOFade(1,2f).SetDelay(3);
		t1.OnComplete(()=>{
			imgLogo1.gameObject.SetActive(false);
			FadeShade2();
		});
	}
	
	private void FadeShade2(){
		Tweener t2 = imgShade.DOFade(0f,2f);
		t2.OnComplete(OnLogo2Shown);
		t2 = imgShade.DOFade(1,2f).SetDelay(4);
		t2.OnComplete(()=>{ Application.LoadLevel("main");});		
	}
}
