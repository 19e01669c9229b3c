using UnityEngine;

public class MonoFX : MonoBehaviour {
	
	public GameObject go2delete;
	
	private ParticleSystem ps;
	
	// Use this for initialization
	void Start () {
		ps = GetComponent<ParticleSystem>();
		if(go2delete == null){ go2delete = this.gameObject;}
	}
	
	// Update is called once per frame
	void Update () {
		if(!ps.IsAlive(true)){
			Destroy(go2delete);
		}
	}
}
