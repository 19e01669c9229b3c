/*
 * Hides the first logo image once the second logo is fully shown.
 */
using UnityEngine;

public partial class CmdLogo : MonoBehaviour {
	//第二个logo完全显示
	private void OnLogo2Shown(){
		imgLogo1.gameObject.SetActive(false);
	}
}
