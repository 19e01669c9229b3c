/*
 * Closes a popup. On_Back plays a click and disables every listed button so it cannot fire again.
 * It then shrinks the "form" child to zero over 0.3 seconds regardless of time scale and destroys
 * the object.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MonoUIEvent : MonoBehaviour {

	public Button[] btns;
	private Transform cnt;
	private Transform form;

	// Use this for initialization
	void Start () {
	    cnt = transform;
		form = cnt.FindChild("form");
	}

	#region function
	public void On_Back(){
		CSound.sound.Play("btn");
		for(int i=0,len=btns.Length;i<len;i++){
			btns[i].interactable = false;		
		}			
		form.DOScale(0.0f,0.3f).SetUpdate(true).OnComplete(()=>{
			Destroy(gameObject);
		});
	}
#endregion
}
