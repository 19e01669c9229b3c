/*
 * Static helpers for the grid board: they convert between tile coordinates and world positions on
 * the y=0 ground plane, set facing and tweened moves, run delayed actions as coroutines on
 * CmdGame.Core, test line of sight along a row or column, show loaded or pooled effects, give
 * skill descriptions and open dialogs. Tile (tx, ty) is centred at world x = tx+0.5, z = -ty-0.5,
 * so rows run toward negative z, and GetTPos undoes this by flooring. Delays and delay-based
 * cleanup need CmdGame.Core: DoDelay drops its action when that is null.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using DG.Tweening;

public static class Utils
{
    /// <summary>
    /// Holds the most recent dialog from ShowConfirm; each call replaces it.
    /// </summary>
    public static GameObject goConfirm;

    //格子坐标 -> 世界坐标(格子中心)
    public static Vector3 GetPosByTPos(int tx, int ty)
    {
        // Tile (2, 3) maps to (2.5, 0, -3.5): x follows the column and rows run toward negative z.
        return new Vector3(tx + 0.5f, 0, -ty - 0.5f);
    }

    public static void SetPosByTPos(Transform tr, int tx, int ty)
    {
        tr.position = GetPosByTPos(tx, ty);
    }

    //世界坐标 -> 格子坐标
    public static void GetTPos(Vector3 pos, out int tx, out int ty)
    {
        // Flooring the negated z undoes GetPosByTPos: (2.5, 0, -3.5) gives tx 2, ty 3, and a point
        // with z above 0 gives a negative ty.
        tx = Mathf.FloorToInt(pos.x);
        ty = Mathf.FloorToInt(-pos.z);
    }

    //超出棋盘返回false
    public static bool GetTPos(Vector3 pos, int row, int col, out int tx, out int ty)
    {
        GetTPos(pos, out tx, out ty);
        // row bounds ty and col bounds tx; the out values are set even when false is returned.
        return tx >= 0 && tx < col && ty >= 0 && ty < row;
    }

    //朝向 1上 2下 3左 4右
    public static void SetTwd(Transform tr, int twd)
    {
        // Any value other than 1 to 4 leaves the rotation as it was.
        switch (twd)
        {
            case 1:
                tr.rotation = Quaternion.Euler(0, 0, 0);
                break;
            case 2:
                tr.rotation = Quaternion.Euler(0, 180, 0);
                break;
            case 3:
                tr.rotation = Quaternion.Euler(0, 270, 0);
                break;
            case 4:
                tr.rotation = Quaternion.Euler(0, 90, 0);
                break;
        }
    }

    //从(fx,fy)朝向(tx,ty)
    public static void SetTwd(Transform tr, int fx, int fy, int tx, int ty)
    {
        int dx = tx - fx;
        int dy = ty - fy;
        // Same tile: the current facing is kept.
        if (dx == 0 && dy == 0)
        {
            return;
        }
        // The longer axis decides and a tie goes to the horizontal: from (0,0) to (2,-2) gives 4.
        if (Mathf.Abs(dx) >= Mathf.Abs(dy))
        {
            SetTwd(tr, dx > 0 ? 4 : 3);
        }
        else
        {
            SetTwd(tr, dy > 0 ? 2 : 1);
        }
    }

    public static void Move(Transform tr, int tx, int ty, float time = 0.25f)
    {
        Vector3 pos = GetPosByTPos(tx, ty);
        // The current height is kept, so only x and z move.
        pos.y = tr.position.y;
        tr.DOMove(pos, time).SetEase(Ease.Linear);
    }

    //向目标格子撞一半再退回
    public static void MoveHalfBack(Transform tr, int fx, int fy, int tx, int ty, float time = 0.25f)
    {
        // The target is the midpoint of the two tile centres; two Yoyo loops take half the time
        // each way, so the object ends where it started.
        Vector3 pos = (GetPosByTPos(fx, fy) + GetPosByTPos(tx, ty)) * 0.5f;
        pos.y = tr.position.y;
        tr.DOMove(pos, time * 0.5f).SetLoops(2, LoopType.Yoyo);
    }

    //s秒后 怪物行动数减一
    public static void RemoveNumAfterSeconds(float s)
    {
        // When CmdGame.Core is null at call time the decrement is lost, not run later.
        DoDelay(s, () =>
        {
            FSM.bNum--;
        });
    }

    public static void DoDelay(float s, Action fn)
    {
        if (CmdGame.Core == null)
        {
            return;
        }
        // The wait runs as a coroutine on CmdGame.Core, so the action does not run if that object
        // is deactivated or destroyed first.
        CmdGame.Core.StartCoroutine(__DoDelay(s, fn));
    }

    public static void DoDelay(float s, Action<int, int> fn, int a, int b)
    {
        // a and b are captured when scheduled, not read when run.
        DoDelay(s, () =>
        {
            fn(a, b);
        });
    }

    private static IEnumerator __DoDelay(float s, Action fn)
    {
        yield return new WaitForSeconds(s);
        fn();
    }

    //同行或同列 且中间没有障碍
    public static bool CanSeeTest(MdlTile[][] tiles, int x1, int y1, int x2, int y2)
    {
        // Only a shared column or row can see: tiles are read as [y][x], only those strictly
        // between the ends are checked and null tiles count as clear, so neighbours or the same
        // tile always see and a diagonal pair never does.
        if (x1 == x2)
        {
            for (int i = Mathf.Min(y1, y2) + 1; i < Mathf.Max(y1, y2); i++)
            {
                if (tiles[i][x1] != null && tiles[i][x1].isObs)
                {
                    return false;
                }
            }
            return true;
        }
        if (y1 == y2)
        {
            for (int j = Mathf.Min(x1, x2) + 1; j < Mathf.Max(x1, x2); j++)
            {
                if (tiles[y1][j] != null && tiles[y1][j].isObs)
                {
                    return false;
                }
            }
            return true;
        }
        return false;
    }

    //屏幕点 -> 地面(y=0)上的点
    public static Vector3 ScreenToGamePoint(Camera cam, Vector3 screenPos)
    {
        Plane plane = new Plane(Vector3.up, 0);
        Ray ray = cam.ScreenPointToRay(screenPos);
        float length;
        // A ray parallel to the ground or pointing away from it gives Vector3.zero, the same
        // result as a real hit at the origin.
        if (plane.Raycast(ray, out length))
        {
            return ray.GetPoint(length);
        }
        return Vector3.zero;
    }

    public static void ShakeScreen()
    {
        CmdGame cmd = CmdGame.Core;
        // Completing the previous shake first returns the camera to its rest position, so a new
        // shake does not start from an offset.
        cmd.mtCamShake.Complete();
        cmd.mtCamShake = cmd.camMain.transform.DOShakePosition(0.25f, 0.15f, 10, 90, false);
    }

    #region fx
    public static void CreateFx_die(Vector3 pos)
    {
        CreateFx("FX/fxDie", pos);
    }

    public static void CreateFx_heal(Vector3 pos)
    {
        CreateFx("FX/fxHeal", pos);
    }

    public static void CreateFx_hit(Vector3 pos)
    {
        CreateFx("FX/fxHit", pos);
    }

    public static void CreateFx_lup(Vector3 pos)
    {
        CreateFx("FX/fxLup", pos);
    }

    private static void CreateFx(string path, Vector3 pos)
    {
        GameObject go = BaseUtils.LoadGameObject(path, CmdGame.Core.transform);
        go.transform.position = pos;
    }

    //闪电 返回持续时间
    public static float CreateFx_elec(SmartPool pool, Vector3 from, Vector3 to)
    {
        const float TIME = 0.3f;
        // With no item from the pool no effect shows, but the same duration is returned so callers
        // keep their timing.
        GameObject go = pool.SpawnItem();
        if (go == null)
        {
            return TIME;
        }
        Vector3 dir = to - from;
        go.transform.position = (from + to) * 0.5f;
        // Yaw from Atan2(x, z) points the effect's forward along from-to: a direction (1, 0, 0)
        // gives 90 degrees.
        go.transform.rotation = Quaternion.Euler(0, Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg, 0);
        // The delay needs CmdGame.Core; without it the item is never despawned.
        DoDelay(TIME, () =>
        {
            pool.DespawnItem(go);
        });
        return TIME;
    }
    #endregion

    public static string GetPropIntroById(int id)
    {
        switch (id)
        {
            case 3:
                return "冲刺：沿直线冲向目标格子，撞击途经的敌人。距离随等级增加。";
            case 5:
                return "分身：在范围内放出一个分身，模仿你的移动，持续3回合。";
            case 7:
                return "火焰：沿直线射出火球，击中路线上的第一个敌人。距离随等级增加。";
            case 8:
                return "闪电：电击范围内的一个敌人，并沿斜角在相邻的敌人间连锁。";
            case 10:
                return "闪现：瞬间移动到范围内的格子。距离随等级增加。";
            case 11:
                return "大火焰：灼烧目标格子及其上下左右共5格内的敌人。";
            case 12:
                return "蜘蛛网：沿直线放下蛛网，网住敌人2回合。";
        }
        // Any id not listed gives an empty string.
        return "";
    }

    #region dialog
    public static void ShowConfirm(string msg, Action onOk)
    {
        goConfirm = LoadDlg("Forms/fmConfirm", msg);
        Button btn = goConfirm.transform.FindChild("form/ok").GetComponent<Button>();
        // onOk is checked at click time, so a null onOk gives a button that runs nothing here.
        btn.onClick.AddListener(() =>
        {
            if (onOk != null)
            {
                onOk();
            }
        });
    }

    public static void ShowMessage(string msg)
    {
        LoadDlg("Forms/fmMessage", msg);
    }

    private static GameObject LoadDlg(string path, string msg)
    {
        // Dialogs go under the start screen's UI while CmdStart.cmd exists, otherwise under the
        // game's main UI.
        Transform parent = CmdStart.cmd != null ? CmdStart.cmd.trUI : CmdGame.Core.UIMain;
        GameObject go = BaseUtils.LoadUI(path, parent);
        // The prefab needs a Text at form/msg; without one this line throws.
        go.transform.FindChild("form/msg").GetComponent<Text>().text = msg;
        return go;
    }
    #endregion
}
