/*
 * Loads level layouts from a bundled JSON resource and keeps the player save in a file under the
 * persistent data path, encrypted with a key kept in PlayerPrefs. GetPlayerInfo must run before
 * SavePlayerData. It creates the file when missing and fills both mcJsPlayer, the parsed JSON, and
 * mcsPlayer, the typed copy the game edits. SavePlayerData copies mcsPlayer back into the JSON and
 * rewrites the whole file.
 */
using UnityEngine;
using SimpleJSON;
using System.IO;
using System.Text;

public class MngData {

	public static MdlData mcsPlayer;
	public static JSONNode mcJsPlayer;

	public static int xMapCount;

	/// <summary>
	/// cp is one-based, so level 1 reads entry 0 of the "map" array. The resource is reloaded and
	/// reparsed on every call.
	/// </summary>
	public static MdlMap ReadMap(int cp){
		MdlMap t = new MdlMap();
		
		TextAsset res = Resources.Load<TextAsset>("Data/map");
		string str = res.ToString();
		JSONNode js = JSON.Parse(str);

		// Set on each call so that callers can learn how many levels the resource holds.
		xMapCount = js["map"].Count;

		int c1,c2;
		//map
			c1 = js["map"][cp-1]["map"].Count;
			// Row width comes from row 0 and every row is sized to it, so a grid of 3 rows of 5
			// cells becomes int[3][5].
			c2 = js["map"][cp-1]["map"][0].Count;
			t.map = new int[c1][];
			for(int i=0;i<c1;i++)	{
				t.map[i] = new int[c2];
				for(int j=0;j<c2;j++){
					t.map[i][j] = js["map"][cp-1]["map"][i][j].AsInt;
				}
			}
		//ground
			c1 = js["map"][cp-1]["ground"].Count;
			c2 = js["map"][cp-1]["ground"][0].Count;
			t.ground = new int[c1][];
			for(int i=0;i<c1;i++)	{
				t.ground[i] = new int[c2];
				for(int j=0;j<c2;j++){
					t.ground[i][j] = js["map"][cp-1]["ground"][i][j].AsInt;
				}
			}
		//hero
			t.hero = new MdlHero();
			t.hero.twd =js["map"][cp-1]["hero"]["twd"].AsInt;
			t.hero.tx = js["map"][cp-1]["hero"]["tx"].AsInt;
			t.hero.ty = js["map"][cp-1]["hero"]["ty"].AsInt;
		//target
			t.target = new MdlTarget();
			t.target.twd = js["map"][cp-1]["target"]["twd"].AsInt;
			t.target.tx = js["map"][cp-1]["target"]["tx"].AsInt;
			t.target.ty = js["map"][cp-1]["target"]["ty"].AsInt;
		//enemy
			c1 = js["map"][cp-1]["enemy"].Count;
			t.enemy = new MdlEnemy[c1];
			for(int i=0;i<c1;i++){
				t.enemy[i] = new MdlEnemy();
				t.enemy[i].id = js["map"][cp-1]["enemy"][i]["id"].AsInt;
				t.enemy[i].twd = js["map"][cp-1]["enemy"][i]["twd"].AsInt;
				t.enemy[i].tx = js["map"][cp-1]["enemy"][i]["tx"].AsInt;
				t.enemy[i].ty = js["map"][cp-1]["enemy"][i]["ty"].AsInt;
			}

		return t;
	}


	/// <summary>
	/// 初始化存档
	/// </summary>
	public static void GetPlayerInfo(){
		string path = string.Format("{0}/redSurvive",Application.persistentDataPath);

		//首次进入
		if(!File.Exists(path)){
			// On first run the template is written out encrypted. The key is reused from
			// PlayerPrefs if present; otherwise it is generated once and stored so that later
			// loads can decrypt.
			FileStream fs = File.Open(path, FileMode.Create);

			TextAsset res = Resources.Load<TextAsset>("Template/player");
			string str = res.ToString();
			mcJsPlayer = JSON.Parse(str);
			str = mcJsPlayer.ToString();

			string key =PlayerPrefs.GetString("key",string.Empty);
			if(string.IsNullOrEmpty(key)){ 
				key = Encryption.GetLegalKey();
				PlayerPrefs.SetString("key",key);
			}			
			str = Encryption.EncryptDES(str,key);
			byte[] bData = Encoding.UTF8.GetBytes(str);
			fs.Write(bData,0,bData.Length);
			fs.Close();
		}else{
			FileStream fs = File.Open(path, FileMode.Open);
			long flen = fs.Length;
			byte[] bData = new byte[flen];
			fs.Read(bData,0,(int)flen);
			fs.Close();
			
			string str = Encoding.UTF8.GetString(bData);
			string key = PlayerPrefs.GetString("key");
			// If decryption fails, the raw text is parsed as is, so a file written in plain text
			// after a failed encryption still loads.
			str = Encryption.DecryptDES(str,key);
			mcJsPlayer = JSON.Parse(str);
		}

		//初始化
		mcsPlayer = new MdlData();
		mcsPlayer.mcnLifeAdd = mcJsPlayer["lifeAdd"].AsInt;
		mcsPlayer.mcnStageID = mcJsPlayer["stageID"].AsInt;
		mcsPlayer.mcnValidPropNum = mcJsPlayer["validPropNum"].AsInt;
		mcsPlayer.oeNewPlayer = mcJsPlayer["newPlayer"].AsBool;
		mcsPlayer.oeVIP = mcJsPlayer["vip"].AsBool;
		// Five slots, matching the five that SavePlayerData writes back.
		mcsPlayer.arrProp = new MdlProp[5];
		int len = mcJsPlayer["props"].Count;
		for(int i=0;i<len;i++){
			mcsPlayer.arrProp[i].id = mcJsPlayer["props"][i]["id"].AsInt;
			mcsPlayer.arrProp[i].num = mcJsPlayer["props"][i]["num"].AsInt;
		}

	}

	/// <summary>
	/// 存储当前玩家信息
	/// </summary>
	public static void SavePlayerData(int id,int num){
		//save gprport
		if(id > 0){
			int origin = mcJsPlayer["glv"][id-1].AsInt;
			// Only a higher value replaces the stored one: stored 2 with num 3 gives 3, and num 1
			// leaves 2. An id of 0 or less skips this step.
			if(origin < num){
				mcJsPlayer["glv"][id-1].AsInt = num;
			}
		}

		string path = string.Format("{0}/redSurvive",Application.persistentDataPath);

		// Truncate empties the existing file and throws if it is missing, so GetPlayerInfo must
		// have created it.
		FileStream fs = File.Open(path, FileMode.Truncate);
		
		mcJsPlayer["lifeAdd"].AsInt = mcsPlayer.mcnLifeAdd;
		mcJsPlayer["stageID"].AsInt = mcsPlayer.mcnStageID;
		mcJsPlayer["validPropNum"].AsInt = mcsPlayer.mcnValidPropNum;
		mcJsPlayer["newPlayer"].AsBool = mcsPlayer.oeNewPlayer;
		mcJsPlayer["vip"].AsBool = mcsPlayer.oeVIP;
		for(int i=0;i<5;i++){
			mcJsPlayer["props"][i]["id"].AsInt = mcsPlayer.arrProp[i].id;
			mcJsPlayer["props"][i]["num"].AsInt = mcsPlayer.arrProp[i].num;
		}
		
		string str = mcJsPlayer.ToString();
		string key = PlayerPrefs.GetString("key");
		str = Encryption.EncryptDES(str,key);
		byte[] bData = Encoding.UTF8.GetBytes(str);
		fs.Write(bData,0,bData.Length);
		fs.Close();
	}

}
