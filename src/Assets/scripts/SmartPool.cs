/*
 * Keeps reusable copies of one prefab under this object: MyAwake must run first to set the prefab
 * and limit and to make min inactive copies, SpawnItem hands one out active and DespawnItem
 * deactivates it and takes it back. With nothing free and max in use, Ignore creates more anyway,
 * ReUse takes the oldest in use, and anything else returns null.
 */
using UnityEngine;
using System.Collections.Generic;

public class SmartPool : MonoBehaviour {

	public PoolExceededMode OnMaxPoolSize = PoolExceededMode.Ignore;

	private GameObject xPrefab;
	private int mcnMax;
	private List<GameObject> lstFree = new List<GameObject>();	//池中未用的
	private List<GameObject> lstUsed = new List<GameObject>();	//已取出的 最早的在前

	public void MyAwake(string n,GameObject prefab,int min,int max){
		xPrefab = prefab;
		mcnMax = max;
		for(int i=0;i<min;i++){
			GameObject go = CreateItem();
			go.SetActive(false);
			lstFree.Add(go);
		}
	}

	public GameObject SpawnItem(){
		// Copies destroyed elsewhere compare equal to null and are dropped before counting.
		lstFree.RemoveAll(g => g == null);
		lstUsed.RemoveAll(g => g == null);
		GameObject go = null;
		if(lstFree.Count > 0){
			go = lstFree[lstFree.Count - 1];
			lstFree.RemoveAt(lstFree.Count - 1);
		}else if(lstUsed.Count < mcnMax || OnMaxPoolSize == PoolExceededMode.Ignore){
			go = CreateItem();
		}else if(OnMaxPoolSize == PoolExceededMode.ReUse && lstUsed.Count > 0){
			go = lstUsed[0];
			lstUsed.RemoveAt(0);
		}else{
			return null;
		}
		go.SetActive(true);
		lstUsed.Add(go);
		return go;
	}

	public void DespawnItem(GameObject go){
		if(go == null){ return; }
		lstUsed.Remove(go);
		go.SetActive(false);
		go.transform.SetParent(transform);
		if(!lstFree.Contains(go)){
			lstFree.Add(go);
		}
	}

	private GameObject CreateItem(){
		GameObject go = Object.Instantiate(xPrefab) as GameObject;
		go.transform.SetParent(transform);
		return go;
	}
}
