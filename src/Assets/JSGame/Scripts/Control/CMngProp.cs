/*
 * Manages the hero's props: five inventory slots, pickups on the map, and the targeted active
 * props that are aimed by tapping a tile. Init builds three object pools (net, lightning and
 * target-marker) and the slot UI. Prepare and End carry slot contents between stages through
 * CGod.Core.lstProp. ActiveProp is the entry point for active props: it shows reachable tiles in
 * lstTile and stores a target handler in fun2, which the caller invokes with the chosen tile. The
 * shared flag oAvalid decides whether the cleanup appended to fun2 runs after a handler.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
public class CMngProp {
	private CmdGame cmd;
	private static CMngProp inst;
	#region 网
	public SmartPool pmNet;
	#endregion
	#region 主动道具判定
	/// <summary>
	/// Inventory slots. Only the first mcnValidPropNum are searched by AddProp; a slot whose num is
	/// 0 counts as empty whatever its id.
	/// </summary>
	private MdlProp[] arrProp;
	/// <summary>
	/// Pickup objects placed on the map by CreateProps.
	/// </summary>
	private List<GameObject> lstProp;
	/// <summary>
	/// True while a prop is selected and waiting for a target tile; GeneralUseProp and cancelling
	/// set it back to false.
	/// </summary>
	private bool isActive;
	/// <summary>
	/// Target markers currently shown; ClickTargetTest searches this list, and HideRange returns
	/// its objects to pmTile.
	/// </summary>
	private List<STile> lstTile;
	private SmartPool pmTile;
	/// <summary>
	/// Target handler for the selected prop, called with column then row. Each PropEff_ method
	/// replaces it, then ActiveProp appends a cleanup step.
	/// </summary>
	public System.Action<int, int> fun2;
	private int mIndex;//本次使用的道具index
	private int xActivedId;
	/// <summary>
	/// Nets placed by the spider-web prop that have not yet caught anything.
	/// </summary>
	private List<MdlNet> lstNet;
	#endregion
	public GameObject xLastActiveProp;//上次激活的道具
	public bool isFirstProp;
	
	/// <summary>
	/// Set by a target handler to tell the cleanup appended in ActiveProp whether to run. Handlers
	/// that refuse the tile set it false so the prop stays selected; handlers that clean up
	/// themselves also set it false so cleanup is not done twice.
	/// </summary>
	private bool oAvalid;
	
	#region 电击相关
	private SmartPool pmElec;
	public List<MdlEnemy>lstElecE;//电击时被电的敌人
	#endregion
	
	#region 动画
	public Tweener mtSelectedProp;//选中的道具动画
	#endregion
	
	private int mcnValidPropNum;//目前可有的道具数量
	
	public int ValidPropNum{
		get{return mcnValidPropNum;}
	}
	public MdlProp[] ArrProp{
		get{return arrProp;}
	}
	public CMngProp() {
	}
	

	/// <summary>
	/// Must run before any other method: it sets the static instance used by AddOneExtraBox and
	/// creates the pools under the game object. arrProp always has 5 entries, but only
	/// mcnValidPropNum of them are usable.
	/// </summary>
	public void Init() {
		cmd=CmdGame.Core;
		inst=this;
		{
			var go=new GameObject("pmNet");
			go.transform.SetParent(cmd.transform);
			pmNet=go.AddComponent<SmartPool>();

			go=UnityEngine.Resources.Load<GameObject>("Widget/goNet");
			pmNet.MyAwake("net",go,1,1);
		}
		#region 电击
		{
			var pnl=new GameObject("pmElec");
			pnl.transform.parent=CmdGame.Core.transform;
			pmElec=pnl.AddComponent<SmartPool>();

			var goElec=Resources.Load<GameObject>("FX/fxElec");
			pmElec.MyAwake("elec",goElec,1,2);
		}
		#endregion
		

		//prop 初始化
		
		arrProp=new MdlProp[5];
		//tile
		lstTile=new List<STile>();
		isActive=false;
		{
			var go=new GameObject("pmPropTile");
			go.transform.SetParent(cmd.transform);
			pmTile=go.AddComponent<SmartPool>();
			go=Resources.Load<GameObject>("Widget/fxTarget");
			pmTile.MyAwake("propTile",go,1,5);
		}
		InitPropUI();
	}

	/// <summary>
	/// Moves props saved by End(false) into the slots. The list is then nulled so it is applied
	/// only once.
	/// </summary>
	public void Prepare() {
		var cg=CGod.Core;
		if(cg.lstProp!=null) {
			var cnt=cg.lstProp.Count;
			for(int i=0;i<cnt;i++) {
				AddProp(cg.lstProp[i].id,cg.lstProp[i].num);	
			}
			cg.lstProp=null;
		}
		
	}

	/// <summary>
	/// 创建单个道具
	/// </summary>
	public GameObject CreateProps(int id, int i,int j) {
		// i is the row and j the column, so they are passed to SetPosByTPos swapped. The object is
		// raised 0.2 above the tile.
		string path=string.Format("Prop/prop{0}",id);
		var go=BaseUtils.LoadGameObject(path,cmd.cntBlock);
		var p=go.transform;
		Utils.SetPosByTPos(p,j,i);
		p.position+=new Vector3(0,0.2f,0);
		if(lstProp==null)
			lstProp=new List<GameObject>();
		lstProp.Add(go);
		
		return go;
	}

	/// <summary>
	/// Fills in the pickup callback of a map tile. Ids 1, 2, 4, 6 and 9 take effect at once; any
	/// other id is stored in a slot. The cleanup added at the end runs after that effect because
	/// delegates run in the order they were added.
	/// </summary>
	public void DealWithPropFun(MdlTile p) {
		switch(p.id) {
		case 1://回血
			p.fun=((m)=>{
				CSound.sound.Play("getHeal",0.7f);
				cmd.mngHero.AddUp();
				Vector3 v=cmd.mngHero.Pos;
				v.y+=0.5f;
				Utils.CreateFx_heal(v);
			});
			break;
		case 2://增加分数
			p.fun=((m)=>{
				cmd.mngHero.AddScoreAdditive(3);
			});
			break;
		case 4://增加护身符
			p.fun=((m)=>{
				CSound.sound.Play("getHudun",0.7f);
				CGod.Core.hushenqiu++;
				cmd.mngHero.AddHushenqiu(1);
			});
			break;
		case 6://增加轨道
			p.fun=((m)=>{
				CSound.sound.Play("getHudun",0.7f);
				CGod.Core.sheet+=2;
				cmd.mngScene.PlaceSheet(2);
			});
			break;
		case 9://升级
			p.fun=((m)=>{
				CSound.sound.Play("levelup",0.7f);
				FSM.bNum++;
				Utils.RemoveNumAfterSeconds(1);
				cmd.mngHero.LevelUp();
				var v=cmd.mngHero.Pos;
				Utils.CreateFx_lup(v);
			});
			break;
		default://道具
			p.fun=((m)=>{
				CSound.sound.Play("getProp",0.7f);
				var go=AddProp(m.id);
				cmd.mngUI.GetPropFx(m,go);
			});
			break;
		}
		// The pickup object leaves lstProp as soon as the callback is assigned, not when it is
		// picked up.
		lstProp.Remove(p.go);
		//在这个行为后补加的行为
		p.fun+=(m)=>{
			Object.Destroy(m.go);
			cmd.mngEnemy.ActiveShixianggui();
			
			// Puts a plain block where the pickup was. DOMoveY(...).From() makes it rise from
			// y=-0.5 to its resting height, and clearing fun keeps the pickup from firing twice.
			m.go=cmd.mngScene.CreateTile("MapObj/block1",m.ty,m.tx);
			m.fun=null;
			m.go.transform.DOMoveY(-0.5f,0.5f).From();
		};
	}
	
	/// <summary>
	/// Adds to an existing stack with the same id if one exists, otherwise to the first empty slot.
	/// If every usable slot holds another id, nothing changes and null is returned. Example: with 3
	/// slots {id3:2, id5:0, id7:1}, AddProp(7) stacks slot 2 to 2, and AddProp(8) fills slot 1.
	/// </summary>
	public GameObject AddProp(int id, int num=1) {
		GameObject go=null;
		int index=0;
		int emptyId=-1;
		for(;index<mcnValidPropNum;index++) {
			//如果有同样类型的就叠加
			if(arrProp[index].id==id&&arrProp[index].num!=0) {
				break;
			}
			if(emptyId<0&&arrProp[index].num==0) {
				emptyId=index;
			}
		}
		// Stacking wins over an empty slot found earlier in the loop.
		if(index<mcnValidPropNum) {
			arrProp[index].num+=num;
			isFirstProp=false;
			go=cmd.mngUI.UpdatePropNum(index,arrProp[index].num);
		} else if(emptyId>=0&&emptyId<mcnValidPropNum) {
			arrProp[emptyId].id=id;
			arrProp[emptyId].num=num;
			isFirstProp=true;
			go=cmd.mngUI.UpdateProp(id,num,emptyId);
		}
		return go;
	}
	
	/// <summary>
	/// When num reaches 0 the slot becomes free for AddProp again.
	/// </summary>
	public void RemoveProp(int index) {
		if(arrProp[index].num>0) {
			arrProp[index].num--;
			//update ui
			cmd.mngUI.UpdatePropNum(index,arrProp[index].num);
		}
	}

	/*道具特效 start*/
	
	/// <summary>
	/// 主动激活道具
	/// </summary>
	/// <param name="id">Id.</param>
	public void ActiveProp(int id) {
		// First press: the hero is locked in place, reachable tiles are shown, and fun2 is set.
		// Pressing the same prop again cancels; pressing a different prop cancels and activates
		// the new one by recursion, which now takes this first branch.
		if(!isActive) {//第一次激活
			FSM.ChangeViceState(ESM.noMove);
			isActive=true;
			xActivedId=id;
			oAvalid=true;
			switch(id) {
			case 3://冲刺
				PropEff_chongci();
				break;
			case 5://分身
				PropEff_fenshen();
				break;
			case 7://火炎光焰
				PropEff_huoyan();
				break;
			case 8://闪电
				PropEff_shandian();
				break;
			case 10://闪现
				PropEff_shanxian();
				break;
			case 11://大火焰
				PropEff_dahuoyan();
				break;
			case 12://蜘蛛网
				PropEff_zhizhuwang();
				break;
			}
			// Runs after the specific handler. It only restores the state and un-highlights the
			// slot icon if the handler left oAvalid true.
			fun2+=(x,y)=>{
				if(oAvalid){	
					FSM.BackViceState();
					FSM.ChangeViceState(ESM.coff);
					mtSelectedProp.Kill();	
					cmd.mngUI.SetImgColorWhite(xLastActiveProp);
				}
			};
		}else if(id==xActivedId) {//第二次激活
			//此时用不用都可以
			FSM.BackViceState();
			isActive=false;
			HideRange();
			mtSelectedProp.Kill();
			cmd.mngUI.SetImgColorWhite(xLastActiveProp);
			xLastActiveProp=null;
		}else {//防止第二次激活两个激活状态共存的特殊情况
			FSM.BackViceState();
			isActive=false;
			HideRange();
			ActiveProp(id);
		}
		
		
	}
	/// <summary>
	/// Slot index of the prop being used. It must be set before fun2 fires, because GeneralUseProp
	/// decrements this slot.
	/// </summary>
	public int Index{
		set{mIndex=value;}
	}
	
	
	private void PropEff_huoyan() {
		int tx,ty;
		cmd.mngHero.GetTPos(out tx,out ty);
		// Straight lines out from the hero; each line stops at the first obstacle.
		ShowRange(tx,ty,3+CGod.Core.level,false);
		fun2=PropEff_huoyanFun2;
	}
	private void PropEff_huoyanFun2(int toX,int toY) {
		GeneralUseProp();
		CSound.sound.Play("fire",0.8f,true);
		int tx,ty;
		cmd.mngHero.GetTPos(out tx,out ty);
		//火炎
		var go=BaseUtils.LoadGameObject("Widget/goFire",cmd.transform);
		Utils.SetPosByTPos(go.transform,tx,ty);
		go.SetActive(false);
		cmd.mngHero.FaceTwd(toX,toY);
		Utils.SetTwd(go.transform,tx,ty,toX,toY);
		// Centre of the target tile in world space: x is column+0.5 and z is -(row+0.5).
		Vector3 pos=new Vector3(toX+0.5f,0,-toY-0.5f);
		var t=go.transform.DOMove(pos,2f);
		// With SetSpeedBased, the 2 given to DOMove is a speed in units per second, not a
		// duration.
		t.SetSpeedBased();
		t.OnStart(()=>{
			go.SetActive(true);
		});
		// The first enemy the fireball enters is damaged and the tween is killed. Killing it does
		// not run OnComplete, so the object is destroyed and the state reset here.
		t.OnUpdate(()=>{
			
			Utils.GetTPos(go.transform.position, out tx,out ty);
			var tiles=cmd.sceneInfo.tiles;
			if(tiles[ty][tx]&&tiles[ty][tx] is MdlEnemy) {
				CSound.sound.Stop("fire");
				var e=tiles[ty][tx] as MdlEnemy;
				e.funGetDamage(e);
				t.Kill();
				Object.Destroy(go,0.3f);
				FSM.ChangeViceState(ESM.none);
				CSound.sound.Play("hit-prop",0.7f);
				Utils.ShakeScreen();
				pos=e.tr.position;
				pos.y+=0.5f;
				Utils.CreateFx_hit(pos);
			}
		});
		t.OnComplete(()=>{
			CSound.sound.Stop("fire");
			Object.Destroy(go);
			FSM.ChangeViceState(ESM.none);
		});
	}
	
	
	private void PropEff_chongci() {
		int tx,ty;
		cmd.mngHero.GetTPos(out tx,out ty);
		ShowRange(tx,ty,3+CGod.Core.level,false);
		fun2=PropEff_chongciFun2;
	}
	/// <summary>
	/// An enemy tile is refused and the prop stays selected. Otherwise the hero dashes at speed 12
	/// and damages each enemy tile crossed.
	/// </summary>
	private void PropEff_chongciFun2(int toX,int toY) {
		MdlTile[][] tiles=cmd.sceneInfo.tiles;
		var chanSelected=tiles[toY][toX];
		if(chanSelected is MdlEnemy) {//如果在敌人格子 就return
			oAvalid=false;
			return;
		}
		
		oAvalid=true;
		CSound.sound.Play("push",0.7f);
		GeneralUseProp();
		var tr=cmd.mngHero.TrEn;
		Vector3 pos=Utils.GetPosByTPos(toX,toY);
		int tx,ty;
		cmd.mngHero.GetTPos(out tx,out ty);
		Utils.SetTwd(tr,tx,ty,toX,toY);
		
		//记录路径中出现过的敌人方格
		var lst=new List<SPoint>();
		
		var t=tr.DOMove(pos,12f);
		t.SetSpeedBased();
		t.OnUpdate(()=>{
			// Converts the hero's world position to a tile by flooring x and -z.
			tx=Mathf.FloorToInt(tr.position.x);
			ty=Mathf.FloorToInt(-tr.position.z);
				if(tiles[ty][tx]!=null&&tiles[ty][tx]is MdlEnemy) {
					//打一下
					//如果曾没打过
					int cnt=lst.Count;
					// lst stores the enemy tiles already hit, so an enemy is damaged once even
					// though it is seen on many frames.
					bool isNew=true;
					for(int i=0;i<cnt;i++) {
						if(lst[i].tx==tx){
							if(lst[i].ty==ty){
								isNew=false;
								break;
							}
						}
					}
					if(isNew){
						var e=tiles[ty][tx] as MdlEnemy;
						SPoint sp=new SPoint(tx,ty);
						lst.Add(sp);
						CSound.sound.Play("hit-prop",0.7f);
						Utils.ShakeScreen();
						pos=e.tr.position;
						pos.y+=0.5f;
						Utils.CreateFx_hit(pos);
						e.funGetDamage(e);
					}
				}
			cmd.mngHero.SetTPos(tx,ty);
			cmd.mngScene.SheetTest();
		});
		t.OnComplete(()=>{
			tx=Mathf.FloorToInt(tr.position.x);
			ty=Mathf.FloorToInt(-tr.position.z);
			cmd.mngHero.SetTPos(tx,ty);
			FSM.ChangeViceState(ESM.none);
		});
		
		

	}
	
	
	
	
	
	
	
	
	/// <summary>
	/// 闪现
	/// </summary>
	private void PropEff_shanxian() {
		int tx,ty;
		cmd.mngHero.GetTPos(out tx,out ty);
		// Diamond range, Manhattan distance 3+level; obstacle tiles are left out but do not block
		// tiles behind them.
		ShowRange(tx,ty,3+CGod.Core.level);
		fun2=PropEff_shanxianFun2;
	}
	private void PropEff_shanxianFun2(int toX,int toY) {
		MdlTile[][] tiles=cmd.sceneInfo.tiles;
		var chanSelected=tiles[toY][toX];
		if(chanSelected!=null&&chanSelected is MdlEnemy) {
			oAvalid=false;
			return;
		}
		// Guided stage: a jump to a column below 4 fails the game after one second.
		if(CGod.Core.curCp==1){//1 引导 
			cmd.mngUI.HideGuideHand();
			if(toX<4){
				Utils.DoDelay(1f,()=>{
					cmd.GameFail();
				});
			}
		}
		//2 逻辑分离
		CSound.sound.Play("shunyi",0.7f);
		GeneralUseProp();
		var hero=cmd.mngHero;
		hero.SetTPos(toX,toY);
		Utils.SetPosByTPos(hero.TrEn,toX,toY);
		cmd.mngScene.SheetTest();
		
		FSM.ChangeViceState(ESM.none);
		// Does the selection cleanup itself and sets oAvalid false so the appended cleanup does
		// not repeat it.
		xLastActiveProp.transform.localScale=Vector3.one;
		mtSelectedProp.Kill();
		cmd.mngUI.SetImgColorWhite(xLastActiveProp);
		oAvalid=false;
	}
	
	
	
	
	/// <summary>
	/// 闪电
	/// </summary>
	private void PropEff_shandian() {
		int tx,ty;
		cmd.mngHero.GetTPos(out tx,out ty);
		ShowRange(tx,ty,1+CGod.Core.level);
		fun2=PropEff_shandianFun2;
	}
	/// <summary>
	/// Only accepts a tile holding an enemy; any other tile keeps the prop selected.
	/// </summary>
	private void PropEff_shandianFun2(int toX,int toY) {
		var tiles=cmd.sceneInfo.tiles;
		if(tiles[toY][toX]&&tiles[toY][toX] is MdlEnemy) {
			oAvalid=true;
			GeneralUseProp();
			int x,y;
			cmd.mngHero.GetTPos(out x,out y);
			cmd.mngHero.FaceTwd(toX,toY);
			lstElecE=new List<MdlEnemy>();
			//fx 即效

			ShandianLogic(x,y,toX,toY);
			
			FSM.ChangeViceState(ESM.none);
		} else {
			oAvalid=false;
		}

	}
	/// <summary>
	/// Chain lightning. A bolt goes from (x,y) to (tx,ty) if that tile is on the map and holds an
	/// enemy not yet hit. When the effect ends, the enemy is damaged and the chain tries the four
	/// diagonal tiles. lstElecE stops an enemy from being hit twice, which ends the chain.
	/// </summary>
	private void ShandianLogic(int x,int y, int tx,int ty) {
		var tiles=cmd.sceneInfo.tiles;
		int rowNum=tiles.Length;
		int colNum=tiles[0].Length;
		FSM.ChangeViceState(ESM.none);
		if(tx>=0&&tx<colNum){
			if(ty>=0&&ty<rowNum){
				if(tiles[ty][tx]&&tiles[ty][tx] is MdlEnemy) {
					var e=tiles[ty][tx] as MdlEnemy;	
					if(!lstElecE.Contains(e)) {
						CSound.sound.Play("elec",0.7f);
						lstElecE.Add(e);
						
						// bNum counts bolts still in flight; it is decremented when each one
						// lands.
						FSM.bNum++;
						//fx
						Vector3 fromPos=Utils.GetPosByTPos(x,y);
						Vector3 toPos=Utils.GetPosByTPos(tx,ty);
						float dt=Utils.CreateFx_elec(pmElec,fromPos,toPos);
						Utils.DoDelay(dt,((tx1,ty1)=>{
							e.funGetDamage(e);
							FSM.bNum--;
							ShandianLogic(tx1,ty1,tx1-1,ty1-1);
							ShandianLogic(tx1,ty1,tx1+1,ty1-1);
							ShandianLogic(tx1,ty1,tx1-1,ty1+1);
							ShandianLogic(tx1,ty1,tx1+1,ty1+1);
						}),tx,ty);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// 分身
	/// </summary>
	private void PropEff_fenshen() {
		int tx,ty;
		cmd.mngHero.GetTPos(out tx,out ty);
		ShowRange(tx,ty,3+CGod.Core.level);
		fun2=PropEff_fenshenFun2;
	}
	
	
	
	/// <summary>
	/// An enemy tile is refused. If CreateFenshen fails, GeneralUseProp is never reached, so the
	/// prop is not used up and stays selected.
	/// </summary>
	private void PropEff_fenshenFun2(int toX,int toY) {
		//行为判定
		var tiles=cmd.sceneInfo.tiles;
		if(tiles[toY][toX]&&tiles[toY][toX] is MdlEnemy) {
		
			oAvalid=false;
			return;
		
		}
		
		if(cmd.mngHero.CreateFenshen(toX,toY)) {
			CSound.sound.Play("fenshen",0.7f);
			GeneralUseProp();
			//行为
			oAvalid=false;
			mtSelectedProp.Kill();
			cmd.mngUI.SetImgColorWhite(xLastActiveProp);
			FSM.ChangeViceState(ESM.none);
			xLastActiveProp.transform.localScale=Vector3.one;
		} else {
			oAvalid=false;
		}
	
	}
	
	
	/// <summary>
	/// 道具特效之蜘蛛网
	/// </summary>
	private void PropEff_zhizhuwang() {
		int tx,ty;
		cmd.mngHero.GetTPos(out tx,out ty);
		ShowRange(tx,ty,1+CGod.Core.level,false);
		fun2=PropEff_zhizhuwangFun2;
	}
	private void PropEff_zhizhuwangFun2(int toX,int toY) {
		GeneralUseProp();
		CSound.sound.Play("net",0.7f);
		
		//行为
		MdlNet n=new MdlNet();
		n.tx=toX;
		n.ty=toY;
		// A new net starts with num 2; it is checked at once in case an enemy or the hero already
		// stands on it.
		n.num=2;
		n.en=pmNet.SpawnItem();
		var t=n.en.transform;
		t.FindChild("mg/wang").renderer.material.color=Color.white;
		Utils.SetPosByTPos(n.en.transform,n.tx,n.ty);
		if(lstNet==null) 
			lstNet=new List<MdlNet>();
		lstNet.Add(n);

		ZhizhuwangTest();
		FSM.ChangeViceState(ESM.none);
		xLastActiveProp.transform.localScale=Vector3.one;
		mtSelectedProp.Kill();
		cmd.mngUI.SetImgColorWhite(xLastActiveProp);
		oAvalid=false;
	}
	public void ZhizhuwangTest() {
		var e=cmd.mngEnemy;
		var hero=cmd.mngHero;
		int heroTx,heroTy;
		hero.GetTPos(out heroTx,out heroTy);
		if(lstNet!=null) {
			// i is the live count and j the index; both go down on removal so the next net is not
			// skipped. An enemy is checked first; otherwise a net on the hero's tile catches the
			// hero and its object becomes the hero's BuffNet.
			for(int i=lstNet.Count,j=0;j<i;j++) {
				if(e.BeNettedTest(lstNet[j])) {
					lstNet.RemoveAt(j);j--;i--;
				}else if(lstNet[j].tx==heroTx) {
					if(lstNet[j].ty==heroTy) {
						//该方格上有网
						hero.NetHero();
						hero.BuffNet=lstNet[j].en;
						lstNet.RemoveAt(j);j--;i--;
					}
				}
			}
		}
	
	}
	
	/// <summary>
	/// 大火炎
	/// </summary>
	private void PropEff_dahuoyan() {
		int tx,ty;
		cmd.mngHero.GetTPos(out tx,out ty);
		ShowRange(tx,ty,3+CGod.Core.level);
		fun2=PropEff_dahuoyanFun2;
	}
	/// <summary>
	/// Burns a plus shape of 5 tiles around the target: the centre and its four neighbours.
	/// Diagonal cells have cx+cy==2 and are skipped. Cells off the map get no effect; for a target
	/// at (0,0) only the centre, (1,0) and (0,1) burn.
	/// </summary>
	private void PropEff_dahuoyanFun2(int toX,int toY) {
		CSound.sound.Play("dahuoyan",0.7f);
		GeneralUseProp();
		var tiles=cmd.sceneInfo.tiles;
		int rowNum=tiles.Length;
		int colNum=tiles[0].Length;
		for(int i=toY-1;i<=toY+1;i++) {
			for(int j=toX-1;j<=toX+1;j++) {
				int cy=Mathf.Abs(i-toY);
				int cx=Mathf.Abs(j-toX);
				if(cy+cx==1)
				{
					//gen fx
					if(i>=0&&i<rowNum) {
						if(j>=0&&j<colNum) {
							//left right up down 四方格的
							var go=BaseUtils.LoadGameObject("Widget/fxFire",cmd.transform);
							Utils.SetPosByTPos(go.transform,j,i);
							Object.Destroy(go,0.25f);
							if(tiles[i][j]!=null&&tiles[i][j] is MdlEnemy) {
								var e=tiles[i][j] as MdlEnemy;
								CSound.sound.Play("hit-prop",0.7f);
								e.funGetDamage(e);
							}
						}
					}
				}else if(cx+cy==0){//center 中心
					if(i>=0&&i<rowNum) {
						if(j>=0&&j<colNum) {
							var go=BaseUtils.LoadGameObject("Widget/fxFire",cmd.transform);
							Utils.SetPosByTPos(go.transform,j,i);
							Object.Destroy(go,0.25f);
							if(tiles[i][j]!=null&&tiles[i][j] is MdlEnemy) {
								var e=tiles[i][j] as MdlEnemy;
								CSound.sound.Play("hit-prop",0.7f);
								e.funGetDamage(e);
							}
						}
					}
				}
			}
		}
		
		FSM.ChangeViceState(ESM.none);
		xLastActiveProp.transform.localScale=Vector3.one;
		mtSelectedProp.Kill();
		cmd.mngUI.SetImgColorWhite(xLastActiveProp);
		oAvalid=false;
	}
	
	/*--道具辅助函数--------*/
	/// <summary>
	/// 显示可移动方格(一般用于符合曼哈顿距离的判定)
	/// </summary>
	/// <param name="tx">Tx.</param>
	/// <param name="ty">Ty.</param>
	/// <param name="range">Range.</param>
	private void ShowRange(int tx,int ty, int range) {
		
			var tiles=cmd.sceneInfo.tiles;
			MdlTile tile;
			STile st;
			st=new STile();
			int dist;
			int rowNum=tiles.Length;
			int colNum=tiles[0].Length;
			for(int i=ty-range;i<=ty+range;i++) {
				for(int j=tx-range;j<=tx+range;j++) {
					if(i<0||i>=rowNum||j<0||j>=colNum) {
						continue;
					}
					if(tx==j&&ty==i) {
						continue;
					}
					tile=tiles[i][j];
					dist=Mathf.Abs(i-ty)+Mathf.Abs(j-tx);
					if(tile==null||!tile.isObs){
						if(dist<=range) {
							st.tx=j;
							st.ty=i;
							st.go=pmTile.SpawnItem();
							Utils.SetPosByTPos(st.go.transform,j,i);
							lstTile.Add(st);
						}
					}
				}
			}
	}
	/// <summary>
	/// 显示可移动方格(一般用于十字形的判定)
	/// </summary>
	/// <param name="tx">Tx.</param>
	/// <param name="ty">Ty.</param>
	/// <param name="range">Range.</param>
	private void ShowRange(int tx,int ty, int range,bool isIgnoreObs) {
		var tiles=cmd.sceneInfo.tiles;
		MdlTile tile;
		STile st;
		st=new STile();
		int rowNum=tiles.Length;
		int colNum=tiles[0].Length;
		for(int i=ty-1;i>=ty-range;i--) {
			if(i<0) {
				break;
			}
			tile=tiles[i][tx];
			if(tile==null||!tile.isObs){
				st.tx=tx;
				st.ty=i;
				st.go=pmTile.SpawnItem();
				Utils.SetPosByTPos(st.go.transform,tx,i);
				lstTile.Add(st);
			} else if(!isIgnoreObs){
				break;
			}
		}
		for(int i=ty+1;i<=ty+range;i++) {
			if(i>=rowNum) {
				break;
			}
			tile=tiles[i][tx];
			if(tile==null||!tile.isObs){
				st.tx=tx;
				st.ty=i;
				st.go=pmTile.SpawnItem();
				Utils.SetPosByTPos(st.go.transform,tx,i);
				lstTile.Add(st);
			} else if(!isIgnoreObs){
				break;
			}
		}
		for(int i=tx-1;i>=tx-range;i--) {
			if(i<0) {
				break;
			}
			tile=tiles[ty][i];
			if(tile==null||!tile.isObs){
				st.tx=i;
				st.ty=ty;
				st.go=pmTile.SpawnItem();
				Utils.SetPosByTPos(st.go.transform,i,ty);
				lstTile.Add(st);
			} else if(!isIgnoreObs) {
				break;
			}
		}
		for(int i=tx+1;i<=tx+range;i++) {
			if(i>=colNum) {
				break;
			}
			tile=tiles[ty][i];
			if(tile==null||!tile.isObs){
				st.tx=i;
				st.ty=ty;
				st.go=pmTile.SpawnItem();
				Utils.SetPosByTPos(st.go.transform,i,ty);
				lstTile.Add(st);
			} else if(!isIgnoreObs){
				break;
			}
		}
	}
	

	
	
	/// <summary>
	/// 隐藏可以移动方格
	/// </summary>
	private void HideRange() {
		
		// The count is taken first because the loop always removes index 0, leaving the list
		// empty.
		int cnt=lstTile.Count;
		for(int i=0;i<cnt;i++) {
			pmTile.DespawnItem(lstTile[0].go);
			lstTile.RemoveAt(0);
		}
	}

	
	public bool IsActive {
		get {
			return isActive;
		}
	}
	/// <summary>
	/// End(false) saves every slot with items for the next stage. End(true) drops them and clears
	/// the static instance, so AddOneExtraBox does nothing afterwards.
	/// </summary>
	public void End(bool isEnd) {
		var cg=CGod.Core;
		if(!isEnd) {
			cg.lstProp=new List<MdlProp>();
			int cnt=arrProp.Length;
			MdlProp m;
			for(int i=0;i<cnt;i++) {
				if(arrProp[i].num>0) {
					m=new MdlProp();
					m.id=arrProp[i].id;
					m.num=arrProp[i].num;
					cg.lstProp.Add(m);
				}
			}
		} else {
			cg.lstProp=null;
			inst=null;
		}

	}
	
	
	/// <summary>
	/// 判定是否点击了目标点
	/// </summary>
	/// <returns><c>true</c>, if target test was cliced, <c>false</c> otherwise.</returns>
	/// <param name="tx">Tx.</param>
	/// <param name="ty">Ty.</param>
	public bool ClickTargetTest(int tx,int ty) {
		int tsum=lstTile.Count;
		for(int i=0;i<tsum;i++) {
			if(tx==lstTile[i].tx) {
				if(ty==lstTile[i].ty) {
					return true;
				}
			}
		}			
		return false;
	}
	
	/// <summary>
	/// 道具使用总体步骤
	/// </summary>
	private void GeneralUseProp(){
		RemoveProp(mIndex);
		FSM.ChangeViceState(ESM.coff);
		isActive=false;
		HideRange();
	}

	private void InitPropUI() {
		// The oeInitDataProp flag makes the copy from saved player slots happen once; AddProp can
		// only place items into the usable slots.
		mcnValidPropNum=MngData.mcsPlayer.mcnValidPropNum;
		//数据迁移
		if(CGod.Core.oeInitDataProp==false) {
			CGod.Core.oeInitDataProp = true;
			for(int i=0;i<5;i++) {
				if(MngData.mcsPlayer.arrProp[i].num>0) {
					AddProp(MngData.mcsPlayer.arrProp[i].id,MngData.mcsPlayer.arrProp[i].num);
				}
			}
		}
		var tr=cmd.mngUI.PropList;
		var sum=tr.childCount;
		for(int i=0;i<sum;i++) {
			
			var t=tr.GetChild(i);
			if(i<mcnValidPropNum) {
				if(!t.gameObject.activeInHierarchy) {
					t.gameObject.SetActive(true);
				}
				
			} else {
				if(t.gameObject.activeInHierarchy) {
					t.gameObject.SetActive(false);
				}
			}

		}

	}
	

	/// <summary>
	/// Opens one more slot, up to 5. The child at the old count is shown before the count goes up,
	/// so e.g. count 3 shows child 3 and becomes 4.
	/// </summary>
	public static void AddOneExtraBox() {
		if(inst==null) {
			return;
		}
		if(inst.mcnValidPropNum<5) {
			var tr=inst.cmd.mngUI.PropList;
			tr.GetChild(inst.mcnValidPropNum).gameObject.SetActive(true);
			inst.mcnValidPropNum+=1;
		}
	}
}
