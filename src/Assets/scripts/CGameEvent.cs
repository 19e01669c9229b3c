/*
 * Plays the "step" sound with an argument of 0.7 whenever On_step is called.
 */
using UnityEngine;

public class CGameEvent : MonoBehaviour {
	
	#region function
	
	public void On_step(){
		CSound.sound.Play("step",0.7f);
	}
	#endregion
}
