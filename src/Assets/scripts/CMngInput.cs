/*
 * Turns player input into one direction code, twd (1 up, 2 down, 3 left, 4 right, 0 none), which
 * CMngHero.funGame reads in the same frame. funGame resets twd first. It reads nothing while
 * paused, while a hero turn holds the coff state or while FSM.bNum is positive, and lets prop
 * targeting swallow clicks. Otherwise the direction comes from the first touch relative to the
 * hero. Init must run first to cache the screen zones where touches are ignored.
 */
using UnityEngine;

public class CMngInput {

    #region 左右控制的相关变量
    /// <summary>
    /// 是否有开启左右控制
    /// </summary>
    public static bool oeCtrl;
    
    #endregion

    /// <summary>
    /// 命令对象
    /// </summary>
    CmdGame cmd;
    /// <summary>
    /// 游戏中输入的方向
    /// 1 上, 2 下, 3 左, 4 右
    /// </summary>
    public int twd;

    #region 手指控制相关变量
    /// <summary>
    /// 搓住加速的开关
    /// </summary>
    private bool isActive;

    private int xFingerId;
    #endregion

    #region 横竖屏控制相关变量

    /// <summary>
    /// 游戏界面的屏幕高度的0.7
    /// </summary>
    private float yLeft;
    /// <summary>
    /// 游戏界面的屏幕宽度的0.1
    /// </summary>
    private float xLeft;

    /// <summary>
    /// 游戏界面的屏幕高度的0.4
    /// </summary>
    private float yRight;
    /// <summary>
    /// 游戏界面的屏幕宽度的0.85
    /// </summary>
    private float xRight;

    #endregion

    public CMngInput() { }

    public void Init() {
        cmd = CmdGame.Core;
        oeCtrl = true;
        // 顺便初始化
        ResetActive();
        // Computed once from the screen size at Init; a later change of resolution does not update
        // them.
        yLeft = Screen.height * 0.7f;          // 屏幕高度的0.7
        xLeft = Screen.width  * 0.1f;           // 屏幕宽度的0.1
        yRight = Screen.height * 0.4f;          // 屏幕高度的0.4
        xRight = Screen.width * 0.85f;          // 屏幕宽度的0.85
    }

    /// <summary>
    /// 游戏玩法状态
    /// </summary>
    public void funGame() {
        // Cleared first, so a frame that returns early never repeats the previous direction.
        twd = 0;
        // 当为暂停游戏或等待灰色状态时
        if (FSM.SMVice == ESM.pause || FSM.SMVice == ESM.coff
            || FSM.bNum > 0) { return; }
        // 按道具的检查: 道具是否激活
        if (SelectTargetTest()) { return; }
        // 如果当前是noMove, 暂停一切动作
        if (FSM.SMVice == ESM.noMove) {
            if (isActive) { isActive = false; }
            return;
        }
        ControlOnAndroidOrIOS(cmd.mngHero.Pos);
    }

    /// <summary>
    /// 指导动画的玩法状态
    /// </summary>
    public void funGuide() {
        twd = 0;
        // Any left click or tap counts as direction 1.
        if (Input.GetMouseButtonDown(0)) { twd = 1; }
    }

    /// <summary>
    /// 检测按道具后是否有激活
    /// </summary>
    /// <returns></returns>
    private bool SelectTargetTest() {
        // While a prop waits for a target, every frame returns true, so no movement is read. A
        // click that hits the ground plane y = 0 at a valid tile accepted by ClickTargetTest calls
        // fun2 with that tile.
        if (cmd.mngProp.IsActive) {
            if (Input.GetMouseButtonDown(0)) {
                Plane levelPlane = new Plane(Vector3.up, 0.0f);
                Ray ray = cmd.camMain.ScreenPointToRay(Input.mousePosition);
                float length;
                if (levelPlane.Raycast(ray, out length)) {
                    Vector3 hitPoint = ray.GetPoint(length);
                    int tx, ty;
                    int row = cmd.sceneInfo.tiles.Length;
                    int col = cmd.sceneInfo.tiles[0].Length;
                    if (Utils.GetTPos(hitPoint, row, col, out tx, out ty) && cmd.mngProp.ClickTargetTest(tx, ty)) {
                        cmd.mngProp.fun2(tx, ty);
                    }
                }
            }
            return true;
        }
        return false;
    }

    private void ControlOnWindows() {
        // W, S, A and D map to the same codes as touch steering.
        if (Input.GetKeyDown(KeyCode.W)) {
            twd = 1;
        } else if (Input.GetKeyDown(KeyCode.S)) {
            twd = 2;
        } else if (Input.GetKeyDown(KeyCode.A)) {
            twd = 3;
        } else if (Input.GetKeyDown(KeyCode.D)) {
            twd = 4;
        }
    }

    private void ControlOnAndroidOrIOS(Vector3 pPos) {
        if (!oeCtrl) { return; }
        if (Input.touchCount > 0) {
            Touch touch0 = Input.GetTouch(0);
            Vector3 a = touch0.position;

            #region 左右控制,横竖屏控制检测
            //控制左右
            //屏幕底部左右界限
            if ((a.x < xLeft && a.y < yLeft) || (a.x > xRight && a.y < yRight)) {
                return;
            }
            #endregion

            if ((touch0.phase != TouchPhase.Ended) && (touch0.phase != TouchPhase.Canceled)) {
                Vector3 screenPos = Utils.ScreenToGamePoint(cmd.camMain, touch0.position);
                float cPosX = screenPos.x - pPos.x;
                float cPosZ = screenPos.z - pPos.z;
                float cPosXAbs = Mathf.Abs(cPosX);
                float cPosZAbs = Mathf.Abs(cPosZ);
                // The touch must lie more than one world unit from the hero on some axis, and the
                // larger axis decides: dx 2.5 with dz -0.4 gives 4. Equal magnitudes give no
                // direction.
                if (cPosXAbs > 1 || cPosZAbs > 1) {
                    if (cPosXAbs > cPosZAbs) {
                        if (cPosX > 0) {
                            twd = 4;
                        } else {
                            twd = 3;
                        }
                    } else if (cPosXAbs < cPosZAbs) {
                        if (cPosZ > 0) {
                            twd = 1;
                        } else {
                            twd = 2;
                        }
                    }
                }
            }
        }
    }

    public void ResetActive() {
        twd = 0;
        isActive = false;
    }
}
