using UnityEngine;
using System.Collections.Generic;


public class CGod : MonoBehaviour {

#region single instance
	public static CGod Core;
#endregion

#region 公共变量
	/// <summary>
	/// 总分(生存关-2总分？)
	/// </summary>
	public int score;//总分，初始为0
	/// <summary>
	/// hushenqiu
	/// </summary>
	public int hushenqiu;//玩家在关卡中获得护身球数限制,进入关卡重置为0
	/// <summary>
	/// sheet 
	/// </summary>
	public int sheet;//打了多少回(打死怪物数)
	/// <summary>
	/// lv 
	/// </summary>
	public int level;//当前闯过几关
	/// <summary>
	/// c p
	/// </summary>
	public int curCp;//当前第几关
	/// <summary>
	/// hero hp
	/// </summary>
	public int heroHp;//自身hp
	/// <summary>
	/// 当局中可用道具
	/// </summary>
	public List<MdlProp> lstProp;//玩家关卡用道具
	/// <summary>
	/// 引导  游戏开始时只引导一次
	/// </summary>
	public bool oPlayGuide;//游戏开始时只引导一次
	public bool oeInitDataProp;//进入新的关卡（存储成功的起始时刻）需对道具动态初始化
	public GameObject curCmd;
	public GameObject loading;
	#endregion
	
#region 机制
	void OnEnable(){
		Core = this;
	}
	void Awake(){
		heroHp = 3;
		curCp = 1;
		Encryption.Init();
		MngData.GetPlayerInfo();
		CSound.music.Init("music");
		CSound.sound.Init("sound");
		CSound.sound.IsSilent = false;
		CSound.music.IsSilent = false; 
		CSound.music.PlayMusic("start",0.5f,true);
	}

	void Update () {
		if(Input.GetKeyDown("escape")){
			Application.Quit();
		}
	}

#endregion

}
