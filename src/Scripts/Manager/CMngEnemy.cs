/*
 * Creates, drives and removes the enemies of a grid-based turn game. Init reads the scene's enemy
 * list and gives each known id its hit points, score and behaviour delegates. Each creator also
 * records the enemy in the scene tile array and marks its grid cell as occupied. On each enemy
 * turn, GeneralEnemyAction calls every enemy's funAct, and most of these fall back to EnemyAction,
 * which moves one step along a path toward the hero or attacks when adjacent. FSM.bNum is a shared
 * counter of actions still running: each action raises it, and each path through the action code
 * lowers it again, either directly, in a tween callback or through Utils.RemoveNumAfterSeconds.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;
using AStar;

/**
 * 怪物管理类
 **/

public class CMngEnemy	{
	private CmdGame cmd;
	/// <summary>
	/// Live enemies in creation order; enemies are added by the creators and removed only in
	/// DeleteEnemy.
	/// </summary>
	private List<MdlEnemy> lstEn;
	
	
	/// <summary>
	/// One-shot latch so ActiveShixianggui wakes id 1 enemies only once per level.
	/// </summary>
	private bool isActiveShixianggui;
	/// <summary>
	/// Sum of the score of every enemy in the scene data, filled while the enemies are created.
	/// </summary>
	public int maxScore;
	
	public CMngEnemy() {

	}

	/// <summary>
	/// The command object must be captured before GeneralCreateEnemy, because every creator uses it
	/// for the grid, tiles and prefab parent.
	/// </summary>
	public void Init() {
		this.cmd = CmdGame.Core;
        isActiveShixianggui = false;
		GeneralCreateEnemy();
		CGod.Core.score = 0;
	}
	
	#region 集中生成Enemy相关函数
	/// <summary>
	/// Ids 1 to 9 go to their creator and any other id is skipped but still counted in maxScore.
	/// The score is added after the creator sets it, so the value is per type. For example, one id
	/// 2 (30) and two id 3 (20 each) give maxScore 70.
	/// </summary>
	private void GeneralCreateEnemy() {
		this.lstEn = new List<MdlEnemy>();
		this.maxScore = 0;
		int count = cmd.sceneInfo.enemy.Length;
		MdlEnemy e;
		for(int i=0; i<count; i++) {
			e = cmd.sceneInfo.enemy[i];
			switch(e.id) {
			case 1:
				CreateShixianggui(e);				
				break;
			case 2:
				CreateWaixingren(e);
				break;
			case 3:
				CreateZhizhu(e);
				break;
			case 4:
				CreateDoubler(e);
				break;
			case 5:
				CreateBat(e);
				break;
			case 6:
				CreateGongjianshou(e);
				break;
			case 7:
				CreateCijiaguai(e);
				break;
			case 8:
				CreateXiong(e);
				break;
			case 9:
				CreateNvwu (e);
				break;
			default:
				break;
			}
			maxScore += e.score;
		}
	}
	#endregion
		
	#region 怪物相关函数
	/**
	 * 调用敌人的行为委托 
	 **/
	public void GeneralEnemyAction() {
		// Count is read once before the loop, so enemies added during the loop do not act this
		// turn. Enemies with a null funAct, such as time monsters before activation, are skipped.
		int count = lstEn.Count;
		MdlEnemy e;
		for(int i=0; i<count; i++) {
			e = lstEn[i];
			if(e.funAct != null) {
				e.funAct(e);
			}
		}
	}
	
	/**
	 * 敌人的普通行动 
	 **/
	private void EnemyAction(MdlEnemy e) {
		// A netted enemy spends its turn struggling: one net charge is used, the net is faded to
		// half alpha and the enemy shakes. At zero charges the net returns to its pool.
		if(e.isNetted) {
			e.xNet.num--;
			FSM.bNum--;
			e.xNet.en.transform.FindChild("mg/wang").GetComponent<Renderer>().material.color = new Color(1, 1, 1, 0.5f);
			if(e.xNet.num <= 0) {
				e.isNetted = false;
				cmd.mngProp.pmNet.DespawnItem(e.xNet.en);
			}
			e.tr.DOShakePosition(0.25f, 0.2f, 10, 90, false);
			return;
		}
		// The enemy's own cell is opened (1) so the path search can start from it. It is closed
		// again (0) at the cell where the enemy ends up, and 1 is the same value DeleteEnemy uses
		// to free a cell.
		cmd.SetGrid(e.ty, e.tx, 1);
		Point p = new Point(e.tx, e.ty);
		int hx, hy;
		cmd.mngHero.GetTPos(out hx, out hy);
		Point h = new Point(hx, hy);
		List<Point> lst = cmd.pathFinder.FindWay(p, h);
		Point next = new Point();
		if(lst != null) {
			// The path includes the start cell at index 0, so index 1 is the next step.
			next = lst[1];
			Utils.SetTwd(e.tr, e.tx, e.ty, next.x, next.y);
			// A two-point path means the next cell is the hero's. The enemy lunges half way and
			// returns, deals one damage and stays where it is.
			if(lst.Count== 2) {
				Utils.MoveHalfBack(e.tr, e.tx, e.ty, next.x, next.y);
				CSound.sound.Play("hit", 0.7f, false);
                cmd.mngHero.GetDamage(1);
            	cmd.SetGrid(e.ty, e.tx, 0);
				Utils.RemoveNumAfterSeconds(0.25f);
			}
			else {
				// The tile array and the enemy's coordinates are moved together so that later
				// lookups by cell find the enemy at its new place.
				cmd.sceneInfo.tiles[e.ty][e.tx] = null;
				cmd.sceneInfo.tiles[next.y][next.x] = e;
				e.tx = next.x;
				e.ty = next.y;
            	cmd.SetGrid(e.ty, e.tx, 0);
				Utils.Move(e.tr, next.x, next.y);
				Utils.RemoveNumAfterSeconds(0.25f);
			}
		}
		else {
			// With no path the enemy stays put and the counter is lowered at once, because no
			// tween or delayed removal is started.
			cmd.SetGrid(e.ty, e.tx, 0);
			FSM.bNum --;
		}
	}
	
	/**
	 * 敌人的普通行动 有时间参数的
	 **/
	private void EnemyAction(MdlEnemy e, float time) {
		// Same as EnemyAction, but it takes a move duration for enemies that act more than once
		// per turn. The counter is lowered and the delay is 0.1 s, so two steps fit in one turn.
		// Here a spent net is destroyed instead of returned to the pool.
		if(e.isNetted) {
			e.xNet.num --;
			e.xNet.en.transform.FindChild("mg/wang").GetComponent<Renderer>().material.color = new Color(1, 1, 1, 0.5f);
			if(e.xNet.num <= 0) {
				e.isNetted = false;
				GameObject.Destroy(e.xNet.en);
			}
			e.tr.DOShakePosition(0.25f, 1, 10, 90, false);
			FSM.bNum --;
			return;
		}
		cmd.SetGrid(e.ty, e.tx, 1);
		Point p = new Point(e.tx, e.ty);
		int hx, hy;
		cmd.mngHero.GetTPos(out hx, out hy);
		Point h = new Point(hx, hy);
		List<Point> lst = cmd.pathFinder.FindWay(p, h);
		Point next = new Point();
		if(lst != null) {
			next = lst[1];
			Utils.SetTwd(e.tr, e.tx, e.ty, next.x, next.y);
			if(lst.Count== 2) {
				Utils.MoveHalfBack(e.tr, e.tx, e.ty, next.x, next.y, time*0.5f);
				CSound.sound.Play("hit", 0.7f, false);
                cmd.mngHero.GetDamage(1);
            	cmd.SetGrid(e.ty, e.tx, 0);
				Utils.RemoveNumAfterSeconds(0.1f);
			}
			else {
				cmd.sceneInfo.tiles[e.ty][e.tx] = null;
				cmd.sceneInfo.tiles[next.y][next.x] = e;
				e.tx = next.x;
				e.ty = next.y;
            	cmd.SetGrid(e.ty, e.tx, 0);
				Utils.Move(e.tr, next.x, next.y, time);
				Utils.RemoveNumAfterSeconds(0.1f);
			}
		}
		else {
			cmd.SetGrid(e.ty, e.tx, 0);
			FSM.bNum --;
		}
	}

	/**
	 * 删除怪物 
	 **/
	private void DeleteEnemy(MdlEnemy e) {
		// Score is granted first and the cell reopened. The tile slot is cleared before the
		// GameObject is destroyed, but e.tx and e.ty stay valid, which callers such as the bat and
		// time monster still read afterwards.
		cmd.mngHero.AddScore(e.score);
		cmd.SetGrid(e.ty, e.tx, 1);
		if(e.isNetted && e.xNet.en) {
			GameObject.Destroy(e.xNet.en);
		}
		cmd.sceneInfo.tiles[e.ty][e.tx] = null;
		lstEn.Remove(e);
		Utils.CreateFx_die(e.tr.position);
		GameObject.Destroy(e.go);
	}

	/**
	 * 初始化时间怪物 
	 **/
	private void CreateShixianggui(MdlEnemy e) {
		// Time monster: one hit point, 10 points, no funAct until ActiveShixianggui runs. It
		// starts black.
		e.isCrossable = false;
		//创建GameObject
		string pRes = string.Format("Role/enemy{0}", e.id);
		e.go = BaseUtils.LoadGameObject(pRes, cmd.cntRole);
		e.tr = e.go.transform;
		e.hp = 1;
		e.fun = ShixiangguiFun;
		e.funGetDamage = ShixiangguiGetDamage;
		e.score = 10;
		Utils.SetPosByTPos(e.tr, e.tx, e.ty);
		Utils.SetTwd(e.tr, e.twd);
		cmd.SetGrid(e.ty, e.tx, 0);
		lstEn.Add(e);
		cmd.sceneInfo.tiles[e.ty][e.tx] = e;
		SetShixiangguiMat(e, Color.black);
	}	

	/// <summary>
	/// The first turn after activation only turns it gray (resBt 0 to 1) and lowers the counter.
	/// Later turns chase the hero.
	/// </summary>
	private void ShixiangguiFunAct(MdlEnemy e) {
		FSM.bNum ++;
		if(e.resBt == 0) {
			e.resBt = 1;
			SetShixiangguiMat(e, new Color(0.5f,0.5f,0.5f,1));
			FSM.bNum --;
		}
		else {
			EnemyAction(e);
		}
	}
	
	//处理时间怪物的碰撞
	private void ShixiangguiFun(MdlTile m) {
		// Hook stored in e.fun and called with the tile. A shielded enemy (isSheet) only plays the
		// shield sound and takes no damage.
		MdlEnemy e = m as MdlEnemy;
		if(!e.isSheet) {
			e.funGetDamage(e);
		}
		else {
			CSound.sound.Play("hudun", 0.7f, false);
		}
	}
		
	/// <summary>
	/// On death the monster explodes. A dormant one (funAct null) hits the whole 3x3 square around
	/// it. An active one hits only the four diagonal cells; for example, at tx 2, ty 3 these are
	/// (1,2), (3,2), (1,4) and (3,4). Cells outside the tile array are skipped.
	/// </summary>
	private void ShixiangguiGetDamage(MdlEnemy e) {
		e.hp --;
		if(e.hp <= 0) {
			DeleteEnemy(e);
			int row = cmd.sceneInfo.tiles.Length;
			int col = cmd.sceneInfo.tiles[0].Length;
			int hx, hy;
			cmd.mngHero.GetTPos(out hx, out hy);
			if(e.funAct == null) {
				for(int i = e.ty-1; i <= e.ty+1; i ++) {
					for(int j = e.tx-1; j <= e.tx+1; j ++) {
						if(i>=0 && i<row && j>=0 && j<col) {
							GameObject fx = BaseUtils.LoadGameObject("Widget/fxFire", cmd.transform);
							Utils.SetPosByTPos(fx.transform, j, i);
							// Blast damage calls funGetDamage directly and so ignores shields. It
							// can chain when the hit enemy is another exploding time monster. The
							// monster's own cell was already cleared by DeleteEnemy, so it is not
							// hit again.
							if(cmd.sceneInfo.tiles[i][j] && cmd.sceneInfo.tiles[i][j] is MdlEnemy) {
								MdlEnemy en = cmd.sceneInfo.tiles[i][j] as MdlEnemy;
								en.funGetDamage(en);
							}
							if(hx == j && hy == i) {
								cmd.mngHero.GetDamage(1);
							}
						}
					}
				}
			}
			else {
				for(int i = e.ty-1; i <= e.ty+1; i ++) {
					if(i == e.ty) {
						continue;
					}
					for(int j = e.tx-1; j <= e.tx+1; j ++) {
						if(j == e.tx) {
							continue;
						}
						if(i>=0 && i<row && j>=0 && j<col) {
							GameObject fx = BaseUtils.LoadGameObject("Widget/fxFire", cmd.transform);
							Utils.SetPosByTPos(fx.transform, j, i);
							if(cmd.sceneInfo.tiles[i][j] && cmd.sceneInfo.tiles[i][j] is MdlEnemy) {
								MdlEnemy en = cmd.sceneInfo.tiles[i][j] as MdlEnemy;
								en.funGetDamage(en);
							}
							if(hx == j && hy == i) {
								cmd.mngHero.GetDamage(1);
							}
						}
					}
				}
			}
		}
	}
	
	/**
	 * 特殊技能触发时间怪物
	 **/
	public void ActiveShixianggui() {
		// Later calls do nothing. Only enemies with id 1 that are still in lstEn at that moment
		// get an action.
		if(isActiveShixianggui) {
			return;
		}
		isActiveShixianggui = true;
		int count = lstEn.Count;
		MdlEnemy e;
		for(int i=0; i<count; i++) {
			e = lstEn[i];
			if(e.id == 1) {
				e.funAct = ShixiangguiFunAct;
			}
		}
	}

	/// <summary>
	/// Fades three named child parts of the model to the given colour over 0.25 s.
	/// </summary>
	private void SetShixiangguiMat(MdlEnemy e, Color c) {
		e.tr.FindChild("mg/______/_______1").renderer.material.DOColor(c, 0.25f);
		e.tr.FindChild("mg/______/arm").renderer.material.DOColor(c, 0.25f);
		e.tr.FindChild("mg/______/body").renderer.material.DOColor(c, 0.25f);
	}
	
	/**
	 * 外星人
	 **/
	private void CreateWaixingren(MdlEnemy e) {
		// Alien: two hit points, 30 points. It sleeps (resBt 0) until it sees the hero or is hurt.
		e.isCrossable = false;
		//创建GameObject
		string pRes = string.Format("Role/enemy{0}", e.id);
		e.go = BaseUtils.LoadGameObject(pRes, cmd.cntRole);
		e.tr = e.go.transform;
		e.fun = WaixingrenFun;
		e.hp = 2;
		e.score = 30;
		e.funAct = WaixingrenFunAct;
		e.funGetDamage = WaixingrenGetDamage;
		Utils.SetPosByTPos(e.tr, e.tx, e.ty);
		Utils.SetTwd(e.tr, e.twd);
		cmd.SetGrid(e.ty, e.tx, 0);
		lstEn.Add(e);
		cmd.sceneInfo.tiles[e.ty][e.tx] = e;
		SetWaixingrenMat(e, new Color(0.1f, 0.1f, 0.1f, 1));
	}

	private void WaixingrenFun(MdlTile m) {
		MdlEnemy e = m as MdlEnemy;
		if(!e.isSheet) {
			e.funGetDamage(e);
		}
		else {
			CSound.sound.Play("hudun", 0.7f, false);
		}
	}

	/// <summary>
	/// While asleep it only checks line of sight. When it sees the hero it wakes and turns gray,
	/// but it does not move until the next turn.
	/// </summary>
	private void WaixingrenFunAct(MdlEnemy e) {
		FSM.bNum ++;
		if(e.resBt == 0) {
			int hx, hy;
			cmd.mngHero.GetTPos(out hx, out hy);
			if(Utils.CanSeeTest(cmd.sceneInfo.tiles, e.tx, e.ty, hx, hy)) {
				e.resBt = 1;
				SetWaixingrenMat(e, new Color(0.5f,0.5f,0.5f,1));
			}
			FSM.bNum --;
		}
		else {
			EnemyAction(e);
		}
	}
	
	/// <summary>
	/// Surviving a hit wakes it as well and tints it dark red.
	/// </summary>
	private void WaixingrenGetDamage(MdlEnemy e) {
		e.hp --;
		if(e.hp <= 0) {
			DeleteEnemy(e);
		}
		else {
			if(e.resBt == 0) {
				e.resBt = 1;
			}
			SetWaixingrenMat(e, new Color(0.125f, 0, 0, 1));
		}
	}

	private void SetWaixingrenMat(MdlEnemy e, Color c) {
		e.tr.FindChild("mg/_________").renderer.material.DOColor(c, 0.25f);
	}
	
	/**
	 * 蜘蛛 
	 **/
	private void CreateZhizhu(MdlEnemy e) {
		// Spider: one hit point, 20 points. It holds a hidden net ball under its transform for a
		// single throw.
		e.isCrossable = false;
		//创建GameObject
		string pRes = string.Format("Role/enemy{0}", e.id);
		e.go = BaseUtils.LoadGameObject(pRes, cmd.cntRole);
		e.tr = e.go.transform;
		e.hp = 1;
		e.score = 20;
		e.fun = ZhizhuFun;
		e.funGetDamage = ZhizhuGetDamage;
		e.funAct = ZhizhuFunAct;
		Utils.SetPosByTPos(e.tr, e.tx, e.ty);
		Utils.SetTwd(e.tr, e.twd);
		cmd.SetGrid(e.ty, e.tx, 0);
		lstEn.Add(e);
		cmd.sceneInfo.tiles[e.ty][e.tx] = e;
		e.resGo = BaseUtils.LoadGameObject("Widget/goNetBall");
		e.resGo.transform.parent = e.tr;
		e.resGo.SetActive(false);
	}
	
	private void ZhizhuFun(MdlTile m) {
		MdlEnemy e = m as MdlEnemy;
		if(!e.isSheet) {
			e.funGetDamage(e);
		}
		else {
			CSound.sound.Play("hudun", 0.7f, false);
		}
	}
		
	/// <summary>
	/// Always drops prop 12 on death, with its pickup effect starting from the spider.
	/// </summary>
	private void ZhizhuGetDamage(MdlEnemy e) {
		e.hp --;
		if(e.hp <= 0) {
			DeleteEnemy(e);
			GameObject propX = cmd.mngProp.AddProp(12, 1);
			cmd.mngUI.GetPropFx(e, propX, 12);
		}
	}
		
	/// <summary>
	/// The throw happens only once (resBt 0), and only when the hero is visible, within Manhattan
	/// distance 4 and the spider is not netted. For example, the hero 3 across and 1 up is distance
	/// 4, so it throws. In every other case the spider walks instead.
	/// </summary>
	private void ZhizhuFunAct(MdlEnemy e) {
		FSM.bNum ++;
		if(e.resBt == 0) {
			int hx, hy;
			cmd.mngHero.GetTPos(out hx, out hy);
			int dis = Mathf.Abs(e.tx - hx) + Mathf.Abs(e.ty - hy);
			if(Utils.CanSeeTest(cmd.sceneInfo.tiles, e.tx, e.ty, hx, hy) && dis <= 4 && !e.isNetted) {
				Transform tr = e.resGo.transform;
				e.resBt = 1;
				// The ball is moved under the command object so it can fly free of the spider. The
				// counter is lowered only when the flight ends, which holds the turn open for the
				// 0.25 s tween. The ball is then destroyed after one second.
				tr.parent = cmd.transform;
				e.resGo.SetActive(true);
				tr.position = e.tr.position;
				Tweener tw = tr.DOMove(cmd.mngHero.Pos, 0.25f, false);
				tw.OnComplete(delegate() {
					CSound.sound.Play("net", 0.7f, false);
					FSM.bNum --;
					e.resGo.SetActive(false);
					GameObject.Destroy(e.resGo, 1);
					cmd.mngHero.AddBuffNet();
				});
				cmd.mngHero.NetHero();
			}
			else {
				EnemyAction(e);
			}
		}
		else {
			EnemyAction(e);
		}
	}

	/* * * * * * * * * * * *
	 *    每回合行动两次的怪
	 * * * * * * * * * * * */
	private void CreateDoubler(MdlEnemy e) {
		// Doubler: one hit point, 30 points. It takes two steps each turn.
		e.isCrossable = false;
		string pRes = string.Format("Role/enemy{0}", e.id);
		e.go = BaseUtils.LoadGameObject(pRes, cmd.cntRole);
		e.tr = e.go.transform;
		e.hp = 1;
		e.score = 30;
		e.fun = DoublerFun;
		e.funGetDamage = DoublerGetDamage;
		e.funAct = DoublerFunAct;
		Utils.SetPosByTPos(e.tr, e.tx, e.ty);
		Utils.SetTwd(e.tr, e.twd);
		cmd.SetGrid(e.ty, e.tx, 0);
		lstEn.Add(e);
		cmd.sceneInfo.tiles[e.ty][e.tx] = e;
	}
	
	private void DoublerFun(MdlTile m) {
		MdlEnemy e = m as MdlEnemy;
		if(!e.isSheet) {
			e.funGetDamage(e);
		}
		else {
			CSound.sound.Play("hudun", 0.7f, false);
		}
	}
		
	private void DoublerGetDamage(MdlEnemy e) {
		e.hp --;
		if(e.hp <= 0) {
			// Random.value above 0.9 gives about a 10% chance to drop prop 11 before removal.
			if( Random.value > 0.9f) {
				GameObject propX = cmd.mngProp.AddProp(11, 1);
				cmd.mngUI.GetPropFx(e, propX, 11);
			}
			DeleteEnemy(e);
		}
	}
		
	private void DoublerFunAct(MdlEnemy e) {
		cmd.StartCoroutine(__DoublerFunAct(e));
	}

	IEnumerator __DoublerFunAct(MdlEnemy e) {
		// The counter is raised by two because both EnemyAction calls lower it once. Between the
		// steps the coroutine waits 0.15 s and runs the prop manager's web check, so the second
		// step sees any change from the first.
		FSM.bNum += 2;
		EnemyAction(e, 0.1f);
		yield return new WaitForSeconds(0.15f);
		cmd.mngProp.ZhizhuwangTest();
		EnemyAction(e, 0.1f);
	}
	
	/* * * * * * * * * * * *
	 *     bat
	 * * * * * * * * * * * */
	private void CreateBat(MdlEnemy e) {
		// Bat: starts as an obstacle (isObs) perched on the existing tile, which it keeps in
		// resTile while it takes that tile's place in the array.
		e.isCrossable = false;
		string pRes = string.Format("Role/enemy{0}", e.id);
		e.go = BaseUtils.LoadGameObject(pRes, cmd.cntRole);
		e.tr = e.go.transform;
		e.hp = 1;
		e.score = 10;
		e.fun = BatFun;
		e.funGetDamage = BatGetDamage;
		e.funAct = BatFunAct;
		e.isObs = true;
		Utils.SetPosByTPos(e.tr, e.tx, e.ty);
		Utils.SetTwd(e.tr, e.twd);
		cmd.SetGrid(e.ty, e.tx, 0);
		lstEn.Add(e);
		e.resTile = cmd.sceneInfo.tiles[e.ty][e.tx];
		cmd.sceneInfo.tiles[e.ty][e.tx] = e;
	}
	
	private void BatFun(MdlTile m) {
		MdlEnemy e = m as MdlEnemy;
		if(!e.isSheet) {
			e.funGetDamage(e);
		}
		else {
			CSound.sound.Play("hudun", 0.7f, false);
		}
	}
		
	private void BatGetDamage(MdlEnemy e) {
		e.hp --;
		if(e.hp <= 0) {
			MdlTile m = null;
			int x = 0;
			int y = 0;
			// A bat still perched (resBt 0) puts its saved tile back after DeleteEnemy has nulled
			// the cell. A bat that has left already restored it when it moved.
			if(e.resBt == 0) {
				m = e.resTile;
				x = e.tx;
				y = e.ty;
			}
			DeleteEnemy(e);
			if(m != null) {
				cmd.sceneInfo.tiles[y][x] = m;
			}
		}
	}
		
	private void BatFunAct(MdlEnemy e) {
		FSM.bNum ++;
		if(e.resBt == 0) {
			Point p = new Point(e.tx, e.ty);
			int hx, hy;
			cmd.mngHero.GetTPos(out hx, out hy);
			Point h = new Point(hx, hy);
			List<Point> lst = cmd.pathFinder.FindWay(p, h);
			// The bat wakes only when a path exists with at most four points, which means the hero
			// is at most three steps away. Otherwise it ends its turn.
			if(lst != null && lst.Count <= 4) {
				int x = e.tx;
				int y = e.ty;
				EnemyAction(e);
				// Only a real move counts as leaving the perch. On the first move the saved tile
				// is restored at the old cell, that cell is marked occupied again, and the bat
				// stops being an obstacle. An attack or a netted turn leaves it perched.
				if(e.tx != x || e.ty != y) {
					cmd.sceneInfo.tiles[y][x] = e.resTile;
					cmd.SetGrid(y, x, 0);
					e.resTile = null;
					e.resBt = 1;
					e.isObs = false;
				}
			}
			else {
				FSM.bNum --;
			}
		}
		else {
			EnemyAction(e);
		}
	}
	
	/* * * * * * * * * * * *
	 *   弓箭手
	 * * * * * * * * * * * */
	private void CreateGongjianshou(MdlEnemy e) {
		// Archer: one hit point, 20 points. It keeps one reusable arrow object under its
		// transform.
		e.isCrossable = false;
		string pRes = string.Format("Role/enemy{0}", e.id);
		e.go = BaseUtils.LoadGameObject(pRes, cmd.cntRole);
		e.tr = e.go.transform;
		e.hp = 1;
		e.score = 20;
		e.fun = GongjianshouFun;
		e.funGetDamage = GongjianshouGetDamage;
		e.funAct = GongjianshouFunAct;
		Utils.SetPosByTPos(e.tr, e.tx, e.ty);
		Utils.SetTwd(e.tr, e.twd);
		cmd.SetGrid(e.ty, e.tx, 0);
		lstEn.Add(e);
		cmd.sceneInfo.tiles[e.ty][e.tx] = e;
		e.resGo = BaseUtils.LoadGameObject("Widget/goArrow");
		e.resGo.transform.parent = e.tr;
		e.resGo.SetActive(false);
	}
	
	private void GongjianshouFun(MdlTile m) {
		MdlEnemy e = m as MdlEnemy;
		if(!e.isSheet) {
			e.funGetDamage(e);
		}
		else {
			CSound.sound.Play("hudun", 0.7f, false);
		}
	}
		
	private void GongjianshouGetDamage(MdlEnemy e) {
		e.hp --;
		if(e.hp <= 0) {
			if( Random.value > 0.9f) {
				GameObject propX = cmd.mngProp.AddProp(11, 1);
				cmd.mngUI.GetPropFx(e, propX, 11);
			}
			DeleteEnemy(e);
		}
	}
		
	/// <summary>
	/// Every turn with a clear line of sight and no net it shoots instead of moving. Both the
	/// archer and the arrow face the hero. The arrow moves at a speed of 7 units per second, so the
	/// turn stays open longer for a distant hero. On arrival the arrow deals one damage and hides.
	/// </summary>
	private void GongjianshouFunAct(MdlEnemy e) {
		FSM.bNum ++;
		int hx, hy;
		cmd.mngHero.GetTPos(out hx, out hy);
		if(Utils.CanSeeTest(cmd.sceneInfo.tiles, e.tx, e.ty, hx, hy) && !e.isNetted) {
			Transform tr = e.resGo.transform;
			e.resGo.SetActive(true);
			tr.position = e.tr.position;
			Utils.SetTwd(e.tr, e.tx, e.ty, hx, hy);
			Utils.SetTwd(tr, e.tx, e.ty, hx, hy);
			Tweener tw = tr.DOMove(cmd.mngHero.Pos, 7);
			tw.SetSpeedBased();
			tw.OnComplete(delegate() {
				FSM.bNum --;
				CSound.sound.Play("hit", 0.7f, false);
				e.resGo.SetActive(false);
				cmd.mngHero.GetDamage(1);
			});
		}
		else {
			EnemyAction(e);
		}
	}
	
	/* * * * * * * * * * * *
	 *    刺甲怪
	 * * * * * * * * * * * */
	private void CreateCijiaguai(MdlEnemy e) {
		// Armoured monster: two hit points, 40 points.
		e.isCrossable = false;
		string pRes = string.Format("Role/enemy{0}", e.id);
		e.go = BaseUtils.LoadGameObject(pRes, cmd.cntRole);
		e.tr = e.go.transform;
		e.hp = 2;
		e.score = 40;
		e.fun = CijiaguaiFun;
		e.funGetDamage = CijiaguaiGetDamage;
		e.funAct = CijiaguaiFunAct;
		Utils.SetPosByTPos(e.tr, e.tx, e.ty);
		Utils.SetTwd(e.tr, e.twd);
		cmd.SetGrid(e.ty, e.tx, 0);
		lstEn.Add(e);
		cmd.sceneInfo.tiles[e.ty][e.tx] = e;
	}
	
	/// <summary>
	/// Touching it always hurts the hero by one and flashes the screen red, even when a shield
	/// stops the monster's own damage.
	/// </summary>
	private void CijiaguaiFun(MdlTile m) {
		MdlEnemy e = m as MdlEnemy;
		cmd.mngUI.FlashRedCanvas();
		cmd.mngHero.GetDamage(1);
		if(!e.isSheet) {
			e.funGetDamage(e);
		}
		else {
			CSound.sound.Play("hudun", 0.7f, false);
		}
	}
		
	private void CijiaguaiGetDamage(MdlEnemy e) {
		e.hp --;
		if(e.hp <= 0) {
			// About a 20% chance to drop prop 11. A survivor is tinted dark red.
			if( Random.value > 0.8f) {
				GameObject propX = cmd.mngProp.AddProp(11, 1);
				cmd.mngUI.GetPropFx(e, propX, 11);
			}
			DeleteEnemy(e);
		}
		else {
			SetCijiaguaiMat(e, new Color(0.125f, 0, 0, 1));
		}
	}
		
	/// <summary>
	/// It has no special action: the counter is raised here and lowered through EnemyAction.
	/// </summary>
	private void CijiaguaiFunAct(MdlEnemy e) {
		FSM.bNum ++;
		EnemyAction(e);
	}

	private void SetCijiaguaiMat(MdlEnemy e, Color c) {
		e.tr.FindChild("mg/______").renderer.material.DOColor(c, 0.25f);
	}

	/* * * * * * * * * * * *
	 *        熊       
	 * * * * * * * * * * * */
	private void CreateXiong(MdlEnemy e) {
		// Bear: three hit points, 45 points.
		e.isCrossable = false;
		string pRes = string.Format("Role/enemy{0}", e.id);
		e.go = BaseUtils.LoadGameObject(pRes, cmd.cntRole);
		e.tr = e.go.transform;
		e.hp = 3;
		e.score = 45;
		e.fun = XiongFun;
		e.funGetDamage = XiongGetDamage;
		e.funAct = XiongFunAct;
		Utils.SetPosByTPos(e.tr, e.tx, e.ty);
		Utils.SetTwd(e.tr, e.twd);
		cmd.SetGrid(e.ty, e.tx, 0);
		lstEn.Add(e);
		cmd.sceneInfo.tiles[e.ty][e.tx] = e;
	}
	
	private void XiongFun(MdlTile m) {
		MdlEnemy e = m as MdlEnemy;
		if(!e.isSheet) {
			e.funGetDamage(e);
		}
		else {
			CSound.sound.Play("hudun", 0.7f, false);
		}
	}
		
	/// <summary>
	/// Colour shows the remaining hit points: green at 2 and red at 1. There is about a 20% chance
	/// of prop 11 on death.
	/// </summary>
	private void XiongGetDamage(MdlEnemy e) {
		e.hp --;
		if(e.hp <= 0) {
			if( Random.value > 0.8f) {
				GameObject propX = cmd.mngProp.AddProp(11, 1);
				cmd.mngUI.GetPropFx(e, propX, 11);
			}
			DeleteEnemy(e);
		}
		else if(e.hp == 2) {
			SetXiongMat(e, new Color(0, 0.125f, 0, 1));
		}
		else if(e.hp == 1) {
			SetXiongMat(e, new Color(0.125f, 0, 0, 1));
		}
	}
		
	private void XiongFunAct(MdlEnemy e) {
		FSM.bNum ++;
		EnemyAction(e);
	}

	private void SetXiongMat(MdlEnemy e, Color c) {
		e.tr.FindChild("mg/______/arm").renderer.material.DOColor(c, 0.25f);
		e.tr.FindChild("mg/______/leg").renderer.material.DOColor(c, 0.25f);
		e.tr.FindChild("mg/______/body").renderer.material.DOColor(c, 0.25f);
	}

	/* * * * * * * * * * * *
	 *      女巫          
	 * * * * * * * * * * * */
	private void CreateNvwu(MdlEnemy e) {
		// Witch: one hit point, 35 points. She shields her neighbours.
		e.isCrossable = false;
		string pRes = string.Format("Role/enemy{0}", e.id);
		e.go = BaseUtils.LoadGameObject(pRes, cmd.cntRole);
		e.tr = e.go.transform;
		e.hp = 1;
		e.score = 35;
		e.fun = NvwuFun;
		e.funGetDamage = NvwuGetDamage;
		e.funAct = NvwuFunAct;
		Utils.SetPosByTPos(e.tr, e.tx, e.ty);
		Utils.SetTwd(e.tr, e.twd);
		cmd.SetGrid(e.ty, e.tx, 0);
		lstEn.Add(e);
		cmd.sceneInfo.tiles[e.ty][e.tx] = e;
	}
	
	private void NvwuFun(MdlTile m) {
		MdlEnemy e = m as MdlEnemy;
		if(!e.isSheet) {
			e.funGetDamage(e);
		}
		else {
			CSound.sound.Play("hudun", 0.7f, false);
		}
	}
		
	/// <summary>
	/// Before she is removed, shields are taken from enemies in her eight surrounding cells. The
	/// test dx or dy equal to 1 with dx+dy at most 2 allows only (1,0), (0,1) and (1,1) offsets.
	/// </summary>
	private void NvwuGetDamage(MdlEnemy e) {
		e.hp --;
		if(e.hp <= 0) {
			int ec = lstEn.Count;
			MdlEnemy eu;
			for(int i=0; i<ec; i++) {
				eu = lstEn[i];
				if(e == eu) {
					continue;
				}
				int dx = Mathf.Abs(e.tx - eu.tx);
				int dy = Mathf.Abs(e.ty - eu.ty);
				if(dx == 1 || dy == 1) {
					if(dx + dy <= 2 && eu.isSheet) {
						GameObject go = eu.tr.FindChild("fxSheet").gameObject;
						GameObject.Destroy(go);
						eu.isSheet = false;
					}
				}
			}
			DeleteEnemy(e);
		}
	}
		
	private void NvwuFunAct(MdlEnemy e) {
		FSM.bNum ++;
		EnemyAction(e);
		// The shield pass runs after the move, so it uses her new cell. It is skipped if she has
		// no hit points left.
		if(e.hp > 0) {
			AddSheetTest(e);
		}
	}

	/// <summary>
	/// Each other enemy in her eight neighbouring cells gets a shield effect if it lacks one. Any
	/// other enemy that has a shield loses it, whatever gave it the shield.
	/// </summary>
	private void AddSheetTest(MdlEnemy e) {
		int ec = lstEn.Count;
		MdlEnemy eu;
		for(int i=0; i<ec; i++) {
			eu = lstEn[i];
			if(e == eu) {
				continue;
			}
			int dx = Mathf.Abs(e.tx - eu.tx);
			int dy = Mathf.Abs(e.ty - eu.ty);
			if(dx == 1 || dy == 1) {
				if(dx + dy <= 2) {
					if(!eu.isSheet) {
						eu.isSheet = true;
						GameObject go = BaseUtils.LoadGameObject("Widget/fxSheet", eu.tr);
						go.transform.localPosition = Vector3.zero;
					}
					continue;
				}
			}
			if(eu.isSheet) {
				GameObject go = eu.tr.FindChild("fxSheet").gameObject;
				GameObject.Destroy(go);
				eu.isSheet = false;
			}
		}
	}

	/// <summary>
	/// Returns true when any enemy stands on the net's cell. The first free enemy there is bound to
	/// the net. If that enemy is already netted, the new net goes back to its pool. False means no
	/// enemy was caught and the net stays with the caller.
	/// </summary>
	public bool BeNettedTest(MdlNet m) {
		int count = lstEn.Count;
		for(int i=0; i<count; i++) {
			if(lstEn[i].tx == m.tx && lstEn[i].ty == m.ty) {
				if(!lstEn[i].isNetted) {
					lstEn[i].isNetted = true;
					lstEn[i].xNet = m;
				} else {
					cmd.mngProp.pmNet.DespawnItem(m.en);
				}
				return true;
			}
		}
		return false;
	}
	#endregion
}
