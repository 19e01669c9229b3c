/*
 * Runs delayed one-shot callbacks and repeating callbacks, identified by int ids, that advance
 * only when the owner calls Update with a frame delta. The lists are walked by index, and a
 * callback may start or stop timers while it runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class CTimer {

	private List<SActionNode> lstAction;
	private List<SLoopNode> lstLoop;
	private SActionNode mcsTempAction;
	private SLoopNode mcsTempLoop;

	public CTimer(){
		lstAction = new List<SActionNode>();
		countAction = 0;
		lstLoop = new List<SLoopNode>();
		countLoop = 0;
	}

	public int countAction{get;private set;}
	public int countLoop{get;private set;}
	
	public void Update (float deltaTime) {
		//loop
		if(countLoop > 0){
			for(int i=0;i<countLoop;i++){
				mcsTempLoop = lstLoop[i];
				if(mcsTempLoop.delay > 0){
					mcsTempLoop.delay -= deltaTime;
					if(mcsTempLoop.delay <= 0.0f){
						mcsTempLoop.fn();
					}	
				}else{
					// Example: delay 1, interval 0.5 and steps of 0.25 fire once on the fourth
					// call, and after that on every second call.
					mcsTempLoop.tm += deltaTime;
					if(mcsTempLoop.tm >= mcsTempLoop.interval){
						mcsTempLoop.tm = 0.0f;
						mcsTempLoop.fn();
					}
				}
				// If the callback removed this node, the slot now holds a different id, so i is
				// stepped back to visit that node.
				if(i < countLoop && lstLoop[i].id == mcsTempLoop.id){
					lstLoop[i] = mcsTempLoop;
				}else{
					i--;
				}
			}
		}
		//action
		if(countAction > 0){
			for (int i=0; i<countAction; i++) {				
				mcsTempAction = lstAction[i];
				mcsTempAction.delay -= deltaTime;
				if(mcsTempAction.delay <= 0.0f){
					mcsTempAction.fn();
					// The node is removed here only if the callback did not already stop it.
					// Either way the slot has changed, so i is stepped back.
					if(i < countAction && lstAction[i].id == mcsTempAction.id){
						lstAction.RemoveAt(i);
						countAction--;
					}
					i--;
				}else{
					lstAction[i] = mcsTempAction;
				}
			}			
		}
	}

	#region public
	
	public void StartInvoke(int id,float delay,System.Action fn){
		SActionNode node = new SActionNode();
		node.id = id;
		node.delay = delay;
		node.fn = fn;
		lstAction.Add(node);
		countAction ++;
	}

	/// <summary>
	/// Only the first node with a matching id is removed.
	/// </summary>
	public void StopInvoke(int id){
		for(int i=0;i<countAction;i++){
			SActionNode node = lstAction[i];
			if(node.id == id){
				lstAction.RemoveAt(i);
				countAction--;
				break;
			}
		}
	}

	public bool IsInvoking(int id){
		for(int i=0;i<countAction;i++){
			if(lstAction[i].id == id){
				return true;
			}
		}

		return false;
	}

	public void StartLoop(int id, float delay, float interval, System.Action fn){
		SLoopNode node = new SLoopNode();
		node.id = id;
		node.delay = delay;
		node.tm = 0.0f;
		node.interval = interval;
		node.fn = fn;
		lstLoop.Add(node);
		countLoop++;
	}

	public void StopLoop(int id){		
		for(int i=0;i<countLoop;i++){
			SLoopNode node = lstLoop[i];
			if(node.id == id){
				lstLoop.RemoveAt(i);
				countLoop--;
				break;
			}
		}	
	}
	
	public bool IsLooping(int id){
		for(int i=0;i<countLoop;i++){
			if(lstLoop[i].id == id){
				return true;
			}
		}	
		
		return false;
	}
	#endregion
}
