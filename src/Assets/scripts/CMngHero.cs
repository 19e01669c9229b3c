/*
 * Owns the player hero for one level: its tile position, hit points, score bonus, net, shield,
 * orbiting protective balls and shadow clones. Each frame funGame reads the direction the input
 * manager left. It moves the hero and then every clone one tile. An accepted step starts the
 * __Move turn coroutine, which waits, ages clones, lets enemies act and then unlocks input. Damage
 * from other managers comes in through GetDamage, where a shield absorbs a hit before hit points
 * drop. State carried between levels is read from CGod.Core in Init and Prepare and written back
 * in End.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

/// <summary>
/// 英雄控制的总管类
/// </summary>
public class CMngHero {
    
    private CmdGame cmd;

    /// <summary>
    /// Level grid indexed [row][column], that is [ty][tx]; its row count bounds ty and the length
    /// of row 0 bounds tx.
    /// </summary>
    private MdlTile[][] mTiles;

    #region 英雄数据类

    /// <summary>
    /// Shared hero model whose tx and ty are the logical tile position, which Move changes before
    /// the transform is animated.
    /// </summary>
    private MdlHero info;

    private GameObject en;
    private Transform trEn;

    /// <summary>
    /// Hit points, clamped at 0 by GetDamage, which then fails the game.
    /// </summary>
    private int mHp;

    /// <summary>
    /// Moves the net still holds the hero. NetHero sets it to 2 and each in-bounds move attempt
    /// counts it down, so two tries are spent before the hero can walk again.
    /// </summary>
    private byte bNetted;

    /// <summary>
    /// Bonus added on top of every AddScore call; nothing here lowers it.
    /// </summary>
    private int scoreToAdd;

    #region 护身球
    
    /// <summary>
    /// Count of protective balls, kept equal to lstHushenqiu.Count by AddHushenqiu and
    /// RemoveHushenqiu.
    /// </summary>
    private int bHushenqiu;
    private List<GameObject> lstHushenqiu;

    #endregion

    private byte bSheet;
    private bool isSheet;

    /// <summary>
    /// Active shadow clones, created on demand by CreateFenshen, so null until the first one.
    /// </summary>
    private List<MdlFenshen> lstFS;

    #endregion

    /// <summary>
    /// 英雄是否运行在移动中
    /// </summary>
    private bool xRunMove;

    /// <summary>
    /// 拒绝受到伤害的开关
    /// </summary>
    private bool oeGodMode;

    /// <summary>
    /// 特别要控制的buff
    /// </summary>
    private GameObject mBuffNet;
    private GameObject mBuffSheet;

    public CMngHero() { }

    /// <summary>
    /// Must run before Prepare and funGame: it caches the grid and creates the hero object that
    /// every later call uses.
    /// </summary>
    public void Init() {
        cmd = CmdGame.Core;
        mTiles = cmd.sceneInfo.tiles;
        CreatePlayer();
        mHp = CGod.Core.heroHp;
        // A pending life bonus is added once and then cleared, so it is not granted again on the
        // next Init.
        if (MngData.mcsPlayer.mcnLifeAdd > 0) {
            mHp += MngData.mcsPlayer.mcnLifeAdd;
            MngData.mcsPlayer.mcnLifeAdd = 0;
        }
        cmd.mngUI.UpdateHp(mHp);
        bNetted = 0;
        scoreToAdd = 0;
        bHushenqiu = 0;
    }

    /// <summary>
    /// Restores protective balls carried over in CGod.Core; needs the hero transform from Init to
    /// attach them to.
    /// </summary>
    public void Prepare() {
        if (CGod.Core.hushenqiu > 0) {
            this.AddHushenqiu(CGod.Core.hushenqiu);
        }
    }

    /// <summary>
    /// The hero moves first. When its step starts a turn, __Move sets xRunMove before its first
    /// yield, so the clones' calls to __Move end at once and the step yields one turn.
    /// </summary>
    public void funGame() {
        if (cmd.mngInput.twd > 0) {
            Move(cmd.mngInput.twd);
            GeneralMoveFS(cmd.mngInput.twd);
        }
    }

    /// <summary>
    /// 创建一个英雄类,在进入游戏时
    /// </summary>
    private void CreatePlayer() {
        info = cmd.sceneInfo.hero;
        en = BaseUtils.LoadGameObject("Role/player", cmd.cntRole);
        trEn = en.transform;
        Utils.SetPosByTPos(trEn, info.tx, info.ty);
        Utils.SetTwd(trEn, info.twd);
    }

    /// <summary>
    /// 让英雄移动
    /// </summary>
    /// <param name="twd"></param>
    private void Move(int twd) {
        // 现存储当前位置
        int ooTx = info.tx;
        int ooTy = info.ty;
        // 并预先让它移动
        switch (twd) {
            // Direction codes match CMngInput.twd: 1 decreases ty, 2 increases it, 3 decreases tx,
            // 4 increases it; any other value returns with nothing changed.
            case 1:
                info.ty--;
                break;
            case 2:
                info.ty++;
                break;
            case 3:
                info.tx--;
                break;
            case 4:
                info.tx++;
                break;
            default:
                return;
        }
        // 设置正确的位置图形
        Utils.SetTwd(trEn, twd);
        // 改变视界为coff状态
        FSM.ChangeViceState(ESM.coff);
        // 检查是否出边界,
        if (info.tx < 0 || info.ty < 0 || 
            info.tx >= mTiles[0].Length || info.ty >= mTiles.Length) {
            // Leaving the grid costs no turn: the hero bounces half a tile back and its position
            // is restored. Only the coff lock is lifted after 0.25 s, so enemies do not act.
            Utils.MoveHalfBack(trEn, ooTx, ooTy, info.tx, info.ty);
            // 交回真值
            info.tx = ooTx;
            info.ty = ooTy;
            // 0.25秒后, 视界恢复
            cmd.StartCoroutine(__MoveBackResetVive());
            return;
        }
        // 如果没出边界,取出位置tile
        MdlTile tile = mTiles[info.ty][info.tx];
        // 检测是否被捆绑
        if (bNetted > 0) {
            // While netted, an in-bounds step is spent on the net and a turn passes with the hero
            // in place. From 2 the counter drops to 1 and the net fades to half alpha; the next
            // try brings it to 0 and despawns it.
            bNetted--;
            Utils.MoveHalfBack(trEn, ooTx, ooTy, info.tx, info.ty);
            // 交回真值
            info.tx = ooTx;
            info.ty = ooTy;
            cmd.StartCoroutine(__Move());
            // 根据当前网层
            if (bNetted == 1) {
                mBuffNet.transform.FindChild("mg/wang").renderer.material.color = new Color(1f, 1f, 1f, 0.5f);
            } else {
                cmd.mngProp.pmNet.DespawnItem(mBuffNet);
            }
            return;
        }
        // 检测是否有tile
        if (tile) {
            // 有tile检测是否可跨越
            if (!tile.isCrossable) {    // 不可跨越
                // 将trEn 的位置退一下
                Utils.MoveHalfBack(trEn, ooTx, ooTy, info.tx, info.ty);
                // 交回真值
                info.tx = ooTx;
                info.ty = ooTy;
                // 调用tile的效果函数
                if (tile.fun != null) {
                    // A blocking tile with an effect still costs a turn. An enemy tile also plays
                    // a hit sound and sets the hero's sm value to 2 for one frame before returning
                    // it to 0.
                    tile.fun.Invoke(tile);
                    cmd.StartCoroutine(__Move());
                    if (tile is MdlEnemy) {
                        CSound.sound.Play("hit", 0.7f, false);
                        BaseUtils.SetSM(trEn, 2, "sm");
                        cmd.StartCoroutine(BaseUtils.__DoAfterFrame(1, () => {
                            BaseUtils.SetSM(trEn, 0, "sm");
                        }));
                    }
                } else {
                    // A blocking tile without an effect is a free bump: no turn passes, and input
                    // unlocks after 0.25 s.
                    cmd.StartCoroutine(__MoveBackResetVive());
                }
            } else {                    // 如果tile可跨越
                // 调用移动到下位置的方法
                Utils.Move(trEn, info.tx, info.ty);
                // The hero has already been moved onto the crossable tile when its effect runs.
                if (tile.fun != null) {
                    tile.fun.Invoke(tile);
                }
                // 0.25秒后, 视界恢复, 数轮迭代
                cmd.StartCoroutine(__Move());
            }
        } else {    // 如果没有tile
            // 调用移动到下位置的方法
            Utils.Move(trEn, info.tx, info.ty);
            // 0.25秒后, 视界恢复, 数轮迭代
            cmd.StartCoroutine(__Move());
        }
    }
    /// <summary>
    /// 0.25秒后, 视界恢复, 数轮迭代
    /// </summary>
    /// <returns></returns>
    public IEnumerator __Move() {
        // 判断是Running的值
        if (xRunMove) { yield break; }
        // Set before the first yield, so any other __Move started in the same frame sees it and
        // ends without running a second turn.
        xRunMove = true;
        // 并等待0.25秒
        yield return new WaitForSeconds(0.25f);
        // Order matters. Clones age and the sheet test runs first. The coroutine then waits for
        // FSM.bHero to reach 0 before enemies act, and for FSM.bNum to reach 0 before the web and
        // clone checks.
        DeductFSSpirit();
        cmd.mngScene.SheetTest();
        // 然后检测FSM.bHero的值是否>0, is 列入迭代
        while (FSM.bHero > 0) { yield return 1; }
        // 如果游戏已结束, 跳出
        if (FSM.isOver) {
            // Game over ends the turn here and clears the flag, skipping enemy actions and the
            // rest of the turn.
            FSM.isOver = false;
            yield break;
        }
        // Any list held in lstElecE is dropped before enemies act.
        if (cmd.mngProp.lstElecE != null) {
            cmd.mngProp.lstElecE = null;
        }
        // 执行敌人的行动
        cmd.mngEnemy.GeneralEnemyAction();
        // 然后检测FSM.bNum的值是否>0, is 列入迭代
        while (FSM.bNum > 0) { yield return 1; }
        cmd.mngProp.ZhizhuwangTest();
        // 通用的分身测试
        this.FenshenTest();
        // 最后将值恢复
        FSM.ChangeViceState(ESM.none);
        xRunMove = false;
        yield break;
    }

    /// <summary>
    /// 当移动后为撞墙时, 恢复straty state
    /// </summary>
    /// <returns></returns>
    IEnumerator __MoveBackResetVive() {
        // Used for steps that cost no turn: only the coff lock set in Move is lifted.
        yield return new WaitForSeconds(0.25f);
        FSM.ChangeViceState(ESM.none);
        yield break;
    }

    /// <summary>
    /// 通用的移动分身
    /// </summary>
    /// <param name="twd"></param>
    private void GeneralMoveFS(int twd) {
        if (lstFS != null) {
            for (int i = 0, cnt = lstFS.Count; i < cnt; i++) {
                MoveFS(twd, lstFS[i]);
            }
        }
    }
    /// <summary>
    /// 让分身移动
    /// </summary>
    /// <param name="twd"></param>
    /// <param name="m"></param>
    private void MoveFS(int twd, MdlFenshen m) {
        // 现存储当前位置
        int ooTx = m.tx;
        // Follows the same step rules as Move, with these differences: it leaves the vice state
        // and the net alone, bumping the grid edge never starts a turn, and an enemy tile triggers
        // the hit feedback even when it has no effect function.
        int ooTy = m.ty;
        // 并预先让它移动
        switch (twd) {
            case 1:
                m.ty--;
                break;
            case 2:
                m.ty++;
                break;
            case 3:
                m.tx--;
                break;
            case 4:
                m.tx++;
                break;
            default:
                return;
        }
        // 设置正确的位置图形
        Utils.SetTwd(m.trEn, twd);
        // 检查是否出边界,
        if (m.tx < 0 || m.ty < 0 ||
            m.tx >= mTiles[0].Length || m.ty >= mTiles.Length) {
            Utils.MoveHalfBack(m.trEn, ooTx, ooTy, m.tx, m.ty);
            // 交回真值
            m.tx = ooTx;
            m.ty = ooTy;
            return;
        }
        // 如果没出边界,取出位置tile
        MdlTile tile = mTiles[m.ty][m.tx];
        // 检测是否有tile
        if (tile) {
            // 有tile检测是否可跨越
            if (!tile.isCrossable) {    // 不可跨越
                // 将trEn 的位置退一下
                Utils.MoveHalfBack(m.trEn, ooTx, ooTy, m.tx, m.ty);
                // 交回真值
                m.tx = ooTx;
                m.ty = ooTy;
                // 调用tile的效果函数
                if (tile.fun != null) {
                    tile.fun.Invoke(tile);
                    cmd.StartCoroutine(__Move());
                }
                if (tile is MdlEnemy) {
                    CSound.sound.Play("hit", 0.7f, false);
                    BaseUtils.SetSM(m.trEn, 2, "sm");
                    cmd.StartCoroutine(BaseUtils.__DoAfterFrame(1, () => {
                        BaseUtils.SetSM(m.trEn, 0, "sm");
                    }));
                }
            } else {                    // 如果tile可跨越
                // 调用移动到下位置的方法
                Utils.Move(m.trEn, m.tx, m.ty);
                if (tile.fun != null) {
                    tile.fun.Invoke(tile);
                }
                // 开并且进入数轮的迭代中
                cmd.StartCoroutine(__Move());
            }
        } else {    // 如果没有tile
            // 调用移动到下位置的方法
            Utils.Move(m.trEn, m.tx, m.ty);
            // 开并且进入数轮的迭代中
            cmd.StartCoroutine(__Move());
        }
    }

    /// <summary>
    /// Runs after enemies act. A clone is removed when an enemy now occupies its tile or when the
    /// hero stands on it. Decrementing i and cnt after RemoveAt keeps the next clone from being
    /// skipped.
    /// </summary>
    private void FenshenTest() {
        if (lstFS != null) {
            MdlTile[][] tiles = cmd.sceneInfo.tiles;
            for (int i = 0, cnt = lstFS.Count; i < cnt; i++) {
                if (tiles[lstFS[i].ty][lstFS[i].tx] && tiles[lstFS[i].ty][lstFS[i].tx] is MdlEnemy) {
                    GameObject.Destroy(lstFS[i].en);
                    lstFS.RemoveAt(i);
                    i--;
                    cnt--;
                } else if (lstFS[i].ty == info.ty && lstFS[i].tx == info.tx) {
                    GameObject.Destroy(lstFS[i].en);
                    lstFS.RemoveAt(i);
                    i--;
                    cnt--;
                }
            }
        }
    }

    /// <summary>
    /// 扣除分身灵力
    /// </summary>
    private void DeductFSSpirit() {
        // Each turn costs every clone one spirit. CreateFenshen starts them at 3, so a clone goes
        // 3, 2, 1 and is removed at 0 in its third turn; the index fix-up after RemoveAt works as
        // in FenshenTest.
        if (lstFS != null) {
            for (int cnt = lstFS.Count, k = 0; k < cnt; k++) {
                MdlFenshen fs = lstFS[k];
                fs.spirit--;
                if (fs.spirit <= 0) {
                    GameObject.Destroy(fs.en);
                    lstFS.RemoveAt(k);
                    k--;
                    cnt--;
                }
            }
        }
    }

    #region Properties

    /// <summary>
    /// 对外公开的当前的tpos
    /// </summary>
    /// <param name="tx"></param>
    /// <param name="ty"></param>
    public void GetTPos(out int tx, out int ty) {
        tx = info.tx;
        ty = info.ty;
    }

    /// <summary>
    /// show this hero's positon
    /// </summary>
    public Vector3 Pos {
        get { return trEn.position; }
    }

    /// <summary>
    /// Add or reduce postive value or minus value
    /// </summary>
    /// <param name="num"></param>
    public void AddUp(int num = 1) {
        // Raises hit points, or lowers them with a negative num, without the 0 clamp and game-over
        // check that GetDamage applies.
        mHp += num;
        cmd.mngUI.UpdateHp(mHp);
        cmd.mngUI.ScaleHp();
    }

    public void GetDamage(int num) {
        // Nothing happens once the hero has no hit points or while god mode is on.
        if (mHp <= 0 || oeGodMode) {
            return;
        }
        // A shield absorbs the whole hit whatever num is and is used up; hit points and protective
        // balls stay as they are.
        if (isSheet) {
            RemoveSheet();
            CSound.sound.Play("hudun", 0.7f, false);
            cmd.mngScene.SheetTest();
        } else {
            cmd.mngUI.ScaleHp();
            mHp -= num;
            // Clamped so that a 3-point hit on 2 hit points shows 0 and calls GameFail instead of
            // going negative.
            if (mHp < 0) { mHp = 0; }
            cmd.mngUI.UpdateHp(mHp);
            if (mHp == 0) {
                cmd.GameFail();
            } else {
                cmd.mngUI.FlashRedCanvas();
            }
            // 检查护身球
            if (bHushenqiu > 0) {
                if (RemoveHushenqiu()) {
                    cmd.StartCoroutine(__HushenqiuEff());
                }
            }
        }
    }

    public void SetHp(int num) {
        mHp = num;
        cmd.mngUI.UpdateHp(mHp);
        cmd.mngUI.ScaleHp();
    }

    /// <summary>
    /// Embraced by net
    /// </summary>
    public void NetHero() {
        // Only a fresh net sets the counter; netting again while still bound does not restore it
        // to 2.
        if (bNetted == 0) { bNetted = 2; }
    }

    /// <summary>
    /// notice to create a net buff around hero
    /// </summary>
    public void AddBuffNet() {
        // The visual is spawned only while the counter is still 2, after NetHero and before any
        // move spends it. Move later fades and despawns this same object.
        if (bNetted == 2) {
            mBuffNet = cmd.mngProp.pmNet.SpawnItem();
            Transform trBuff = mBuffNet.transform;
            trBuff.FindChild("mg/wang").renderer.material.color = Color.white;
            trBuff.position = trEn.position;
        }
    }

    /// <summary>
    /// Bonuses stack and apply to every later AddScore; with scoreToAdd at 2, AddScore(5) adds 7.
    /// </summary>
    public void AddScoreAdditive(int num) {
        scoreToAdd += num;
    }
    public void AddScore(int num) {
        CGod.Core.score += num + scoreToAdd;
        cmd.mngUI.UpdateScore(CGod.Core.score);
    }

    /// <summary>
    /// Creates just enough ball objects to match the new count, then restarts every animation at
    /// evenly spread phases i/n so the balls orbit apart; with 3 balls the offsets are 0, 1/3 and
    /// 2/3.
    /// </summary>
    public void AddHushenqiu(int num = 1) {
        bHushenqiu += num;
        if (lstHushenqiu == null) {
            lstHushenqiu = new List<GameObject>();
        }
        int dis = bHushenqiu - lstHushenqiu.Count;
        GameObject goHushenqiu;
        for (int i = 0; i < dis; i++) {
            goHushenqiu = BaseUtils.LoadGameObject("Widget/goHushenqiu", trEn, 3);
            lstHushenqiu.Add(goHushenqiu);
        }
        dis = lstHushenqiu.Count;
        Transform tr;
        Animator anim;
        float dBase = 1f / dis;
        for (int i = 0; i < dis; i++) {
            goHushenqiu = lstHushenqiu[i];
            tr = goHushenqiu.transform;
            // Rotation is reset so the balls share one start orientation and differ only by
            // animation phase.
            tr.rotation = Quaternion.identity;
            anim = goHushenqiu.GetComponent<Animator>();
            anim.Play("Base Layer.anHushenqiu", 0, i * dBase);
        }
    }
    /// <summary>
    /// 这个移除是护身球被击中时的移除
    /// </summary>
    /// <returns></returns>
    public bool RemoveHushenqiu() {
        // Removes the oldest ball and spreads the rest again, so going from 3 to 2 balls moves
        // their phases to 0 and 0.5. Returns false when there is no ball to remove.
        if (bHushenqiu > 0) {
            bHushenqiu--;
            GameObject.Destroy(lstHushenqiu[0]);
            lstHushenqiu.RemoveAt(0);
            int dis = lstHushenqiu.Count;
            if (dis > 0) {
                Transform tr;
                Animator anim;
                GameObject goHushenqiu;
                float dBase = 1f / dis;
                for (int i = 0; i < dis; i++) {
                    goHushenqiu = lstHushenqiu[i];
                    tr = goHushenqiu.transform;
                    tr.rotation = Quaternion.identity;
                    anim = goHushenqiu.GetComponent<Animator>();
                    anim.Play("Base Layer.anHushenqiu", 0, i * dBase);
                }
            }
            return true;
        }
        return false;
    }

    public IEnumerator __HushenqiuEff() {
        // Waits one frame before striking.
        yield return 1;
        MdlTile[][] tiles = cmd.sceneInfo.tiles;
        int row = tiles.Length;
        int col = tiles[0].Length;
        // Scans the 3x3 block around the hero but keeps only cells sharing its row or column, that
        // is the hero's own tile and its four neighbours. Cells outside the grid are skipped.
        for (int i = info.ty - 1; i <= info.ty + 1; i++) {
            for (int j = info.tx - 1; j <= info.tx + 1; j++) {
                if (i == info.ty || j == info.tx) {
                    if (i >= 0 && i < row && j >= 0 && j < col) {
                        if(tiles[i][j] is MdlEnemy){
                            MdlEnemy e = tiles[i][j] as MdlEnemy;
                            // Each enemy found applies the damage to itself through its own
                            // funGetDamage.
                            e.funGetDamage(e);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 是否有护盾
    /// </summary>
    public bool IsSheet {
        get { return isSheet; }
    }
    /// <summary>
    /// 添加护盾
    /// </summary>
    public void AddSheet() {
        // Does nothing while a shield is already up, and the effect object is loaded only if none
        // exists.
        if (!isSheet) {
            isSheet = true;
            if (mBuffSheet == null) {
                mBuffSheet = BaseUtils.LoadGameObject("Widget/fxSheet", trEn, 3);
            }
        }
    }
    /// <summary>
    /// 除去护盾
    /// </summary>
    public void RemoveSheet() {
        // The effect object is destroyed, so the next AddSheet loads a new one.
        if (isSheet) {
            isSheet = false;
            GameObject.Destroy(mBuffSheet);
            mBuffSheet = null;
        }
    }

    public Transform TrEn {
        get { return trEn; }
    }

    /// <summary>
    /// 等级加一
    /// </summary>
    public void LevelUp() {
        CGod.Core.level++;
    }

    /// <summary>
    /// 修改的部分不修改实际的3D位置
    /// </summary>
    /// <param name="tx"></param>
    /// <param name="ty"></param>
    public void SetTPos(int tx, int ty) {
        info.tx = tx;
        info.ty = ty;
    }

    /// <summary>
    /// 面向指定位置
    /// </summary>
    /// <param name="tx"></param>
    /// <param name="ty"></param>
    public void FaceTwd(int tx, int ty) {
        Utils.SetTwd(trEn, info.tx, info.ty, tx, ty);
    }

    /// <summary>
    /// Returns false, creating nothing, when a clone already stands on that tile. Otherwise the new
    /// clone gets 3 spirit, a random facing from 1 to 4 (the integer Random.Range excludes its
    /// upper bound) and a black-tinted material, and is added to lstFS.
    /// </summary>
    public bool CreateFenshen(int tx, int ty) {
        if (lstFS == null) {
            lstFS = new List<MdlFenshen>();
        }
        //判断该位置是否已有分身
        for (int i = 0, cnt = lstFS.Count; i < cnt; i++) {
            if (lstFS[i].tx == tx && lstFS[i].ty == ty) {
                return false;
            }
        }
        MdlFenshen m = new MdlFenshen();
        m.spirit = 3;
        m.tx = tx;
        m.ty = ty;
        m.en = BaseUtils.LoadGameObject("Role/Player", cmd.cntRole);
        m.trEn = m.en.transform;
        Utils.SetPosByTPos(m.trEn, tx, ty);
        Utils.SetTwd(m.trEn, Random.Range(1, 5));
        Material mat = m.trEn.FindChild("mg/______/_________").GetComponent<Renderer>().material;
        mat.color = Color.black;
        lstFS.Add(m);
        return true;
    }

    /// <summary>
    /// 设置网的buff
    /// </summary>
    public GameObject BuffNet {
        set { mBuffNet = value; }
    }

    #endregion

    /// <summary>
    /// 游戏结束时调用,存储英雄的状态
    /// </summary>
    public void End(bool isEnd) {
        // God mode is always cleared. With isEnd true, the stored hit points reset to 3 and
        // carried balls to 0; otherwise the current hit points carry over through CGod.Core.
        oeGodMode = false;
        if (isEnd) {
            CGod.Core.heroHp = 3;
            CGod.Core.hushenqiu = 0;
        } else {
            CGod.Core.heroHp = mHp;
        }
    }

    /// <summary>
    /// 改变上帝模式的flag
    /// 拒绝受到某些得伤害
    /// </summary>
    /// <param name="flag"></param>
    public void ChangeGodMode(bool flag) {
        oeGodMode = flag;
    }
}
