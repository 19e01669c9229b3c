/*
 * Two shared instances, one for sound effects and one for music, each own a pool of audio objects.
 * Play and PlayMusic take an object from the pool, load a clip from Resources under "Sounds/",
 * start it and record it in lstAudio. For clips that do not loop, the coroutine __DAS waits out
 * the clip's length and then returns the object to the pool. The Stop, Pause and GoOn methods find
 * entries in that list by clip name, and isSilent blocks new playback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CSound {

	private const string obPath = "Sounds/audio";
	private const string audioPath = "Sounds";
	
	private bool isSilent;

	/// <summary>
	/// One entry per playing clip: the pooled object, the clip name as passed to Play, and flags
	/// that __DAS reads each frame.
	/// </summary>
	private class SAudio{
		public GameObject go;
		public string name;
		public bool isStop;
		public bool isPause;
	}
	
	private List<SAudio> lstAudio = new List<SAudio>();
	
	private static CSound _sound;
	private static CSound _music;

	/// <summary>
	/// Created lazily by Init or on the first Play, so calling Init with a different name
	/// afterwards has no effect.
	/// </summary>
	private SmartPool pool;

	#region property
	public static CSound sound{
		get{
			if(_sound == null){
				_sound = new CSound();
			}
			return _sound;
		}
	}
	
	public static CSound music{
		get{
			if(_music == null){
				_music = new CSound();
			}
			return _music;
		}
	}

	public bool IsSilent{
		get{ return isSilent; } 
		// Turning silence on stops and despawns everything already playing; turning it off
		// restarts nothing.
		set{ 
			isSilent = value; 
			if(isSilent){
				StopAllSounds();
			}
		}
	}

	#endregion

	#region public function
	public void Init(string n){
		if(pool == null){
			InitPool(n);
			lstAudio = new List<SAudio>();		
		}
	}

	public void Init(string n,int min,int max){
		if(pool == null){
			InitPool(n,min,max);
			lstAudio = new List<SAudio>();		
		}
	}

	public void Play(string str,float v = 0.7f,bool loop = false){
		if(isSilent){ return ; }

		if(pool == null){
			InitPool("sound");
		}

		SAudio sa = new SAudio();
		sa.go = pool.SpawnItem();
		if(sa.go != null){
			AudioSource audioSource = sa.go.audio;
			string sound = string.Format("{0}/{1}",audioPath,str);
			audioSource.clip = Resources.Load<AudioClip>(sound);
			audioSource.loop = loop;
			audioSource.volume = v;
			audioSource.Play();
			sa.name = str;
			lstAudio.Add(sa);
			if(!audioSource.loop){
				// Waits 0.1 s past the clip length before despawning, e.g. a 2 s clip is released
				// after 2.1 s of unpaused time.
				pool.StartCoroutine(__DAS(audioSource.clip.length + 0.1f,()=>{
					pool.DespawnItem(audioSource.gameObject);
					lstAudio.Remove(sa);
				},sa));
			}
		}
	}

	public void Stop(string n){
		int len = lstAudio.Count;
		// Only the first entry with that name is stopped, so the same clip started twice needs two
		// calls.
		for(int i=0;i<len;i++)	{
			if( lstAudio[i].name.Equals(n)){
				// Setting isStop makes the clip's __DAS coroutine exit without running its despawn
				// callback, because the object was already despawned here.
				lstAudio[i].isStop = true;
				pool.DespawnItem(lstAudio[i].go);
				lstAudio.RemoveAt(i);
				break;
			}
		}
	}

	public void StopAllSounds(){
		int len = lstAudio.Count;
		// Always removes index 0 while counting len down, so the list drains from the front
		// without skipping entries.
		for(int i=0;i<len;len--){
			lstAudio[i].isStop = true;
			pool.DespawnItem(lstAudio[i].go);
			lstAudio.RemoveAt(i);
		}
	}

	public void Pause(string n){
		int len = lstAudio.Count;
		for(int i=0;i<len;i++)	{
			if( lstAudio[i].name.Equals(n)){
				if(!lstAudio[i].isPause){
					lstAudio[i].isPause = true;
					lstAudio[i].go.audio.Pause();
				}
				break;
			}
		}
	}

	public void GoOn(string n){
		if(isSilent){ return ;}
		int len = lstAudio.Count;
		for(int i=0;i<len;i++)	{
			if( lstAudio[i].name.Equals(n)){
				if(lstAudio[i].isPause){
					lstAudio[i].isPause = false;
					lstAudio[i].go.audio.Play();
				}
				break;
			}
		}
	}

	public bool isPaused(string n){
		int len = lstAudio.Count;
		for(int i=0;i<len;i++)	{
			if( lstAudio[i].name.Equals(n)){
				return lstAudio[i].isPause;
			}
		}
		// A name that is not in the list counts as paused.
		return true;
	}

	public void PauseAllSound(){
		int len = lstAudio.Count;
		for(int i=0;i<len;i++)	{
			lstAudio[i].isPause = true;
			lstAudio[i].go.audio.Pause();
		}
	}

	public void GoOnAllSound(){
		if(isSilent){ return ;}
		int len = lstAudio.Count;
		for(int i=0;i<len;i++)	{
			lstAudio[i].isPause = false;
			lstAudio[i].go.audio.Play();
		}
	}

	public void setMaxPoolProcessType(PoolExceededMode mode){
		pool.OnMaxPoolSize = mode;
	}

	public void PlayMusic(string str, float v = 0.5f, bool loop = true){
		if(isSilent){ return ; }

		if(pool == null){
			InitPool("music");
		}
		
		SAudio sa = new SAudio();
		sa.go = pool.SpawnItem();
		if(sa.go != null){
			AudioSource audioSource = sa.go.audio;
			string music = string.Format("{0}/{1}",audioPath,str);
			audioSource.clip = Resources.Load<AudioClip>(music);
			audioSource.loop = loop;
			audioSource.volume = v;
			audioSource.Play();
			sa.name = str;
			lstAudio.Add(sa);
			if(!audioSource.loop){
				pool.StartCoroutine(__DAS(audioSource.clip.length + 0.1f,()=>{
					pool.DespawnItem(audioSource.gameObject);
					lstAudio.Remove(sa);
				},sa));
			}
		}
	}

	/// <summary>
	/// Uses realtimeSinceStartup, so time scaling does not stretch the wait. While the clip is
	/// paused, t0 is reset each frame, so paused time is never added to tt.
	/// </summary>
	private IEnumerator __DAS(float s,System.Action a,SAudio sa){
		float tt = 0.0f;
		float t0 = Time.realtimeSinceStartup;
		while(tt < s){
			while(sa.isPause && !sa.isStop){
				t0 = Time.realtimeSinceStartup;
				yield return 1;
			}
			tt += Time.realtimeSinceStartup - t0;
			t0 = Time.realtimeSinceStartup;
			if(sa.isStop){
				yield break;
			}
			yield return 1;
		}
		
		a();//播放完毕	
	}

	#endregion

	#region 
	private void InitPool(string n){
		Object o = Resources.Load(obPath);
		GameObject ob = Object.Instantiate(o) as GameObject;
		
		GameObject go = new GameObject(n);
		ob.transform.parent = go.transform;
		pool = go.AddComponent<SmartPool>();
		// The pool is bounded by 0 and 2, in the same argument order as the min/max overload
		// below.
		pool.MyAwake(n,ob,0,2);
	}

	private void InitPool(string n,int min,int max){
		Object o = Resources.Load(obPath);
		GameObject ob = Object.Instantiate(o) as GameObject;
		
		GameObject go = new GameObject(n);
		ob.transform.parent = go.transform;
		pool = go.AddComponent<SmartPool>();
		pool.MyAwake(n,ob,min,max);
	}
	#endregion
}
