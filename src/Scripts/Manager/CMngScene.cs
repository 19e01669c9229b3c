/*
 * Builds a level's scene from map data and manages the collectible sheets placed on it. Init reads
 * the map for CGod.Core.curCp. For every cell it creates a ground tile and, depending on the map
 * code, a block or prop object, records the cell in cmd.grid and stores obstacles in
 * cmd.sceneInfo.tiles; it then adds the house at the target cell. Prepare scatters sheets on free
 * cells, tracking them in both lstSheet and matrixSheet, and SheetTest removes the sheet under the
 * hero. Cell (row i, column j) sits at world (j, 0, -i), so tx is the column and ty the row
 * throughout.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using DG;
using DG.Tweening;

public struct SPoint
{
    public int tx;
    public int ty;

    public SPoint(int tx, int ty)
    {
        this.tx = tx;
        this.ty = ty;
    }
}

public class CMngScene
{
    private CmdGame cmd;
    private List<STile> lstSheet;
    /// <summary>
    /// True for cells holding a sheet, indexed [row, column]; PlaceSheet skips such cells so no
    /// cell gets two sheets, and SheetTest clears the flag on pickup.
    /// </summary>
    private bool[,] matrixSheet;

    public CMngScene()
    {
    }

    public void Init()
    {
        cmd = CmdGame.Core;
        // mngProp must be initialised before CreateMap because prop codes call its CreateProps and
        // DealWithPropFun. CreateHouse must come last because it writes into the tiles array that
        // CreateMap allocates.
        cmd.mngProp.Init();
        CreateMap();
        CreateHouse();
    }

    public void Prepare()
    {
        if (CGod.Core.sheet > 0)
            PlaceSheet(CGod.Core.sheet);
    }

    private void CreateMap()
    {
        cmd.sceneInfo = MngData.ReadMap(CGod.Core.curCp);
        int row = cmd.sceneInfo.map.Length;
        // The column count comes from the first row, and ground and map are read with the same
        // indices, so every row of both is expected to have this length.
        int col = cmd.sceneInfo.map[0].Length;
        cmd.grid = new byte[row, col];
        cmd.pathFinder = new AStar.PathFinder();
        cmd.pathFinder.SetGrid(cmd.grid);
        cmd.pathFinder.isDia = false;
        cmd.sceneInfo.tiles = new MdlTile[row][];
        matrixSheet = new bool[row, col];
        for (int i = 0; i < row; ++i)
        {
            cmd.sceneInfo.tiles[i] = new MdlTile[col];
            for (int j = 0; j < col; ++j)
            {
                matrixSheet[i, j] = false;
                GroundRecognize(cmd.sceneInfo.ground[i][j], i, j);
                MapRecognize(cmd.sceneInfo.map[i][j], i, j);
            }
        }
    }

    private void GroundRecognize(int type, int i, int j)
    {
        string path = string.Format("Tiles/tile{0}", type);
        CreateTile(path, i, j);
    }

    private void MapRecognize(int type, int i, int j)
    {
        // Map codes: 0 sets grid value 1 and adds nothing; 1 and 2 place a non-crossable block; 11
        // to 29 place a prop whose id is the code minus 10, so code 13 gives prop 3. Any other
        // code leaves the cell's grid value and tile untouched.
        switch (type)
        {
            case 0:
                cmd.SetGrid(i, j, 1);
                break;
            case 1:
            case 2:
                cmd.SetGrid(i, j, 0);
                string path = string.Format("MapObj/block{0}", type);
                GameObject go = CreateTile(path, i, j);
                MdlTile m = new MdlTile();
                m.isCrossable = false;
                m.isObs = true;
                m.tx = j;
                m.ty = i;
                m.go = go;
                cmd.sceneInfo.tiles[i][j] = m;
                break;
            default:
                if (type > 10 && type < 30)
                {
                    cmd.SetGrid(i, j, 0);
                    go = cmd.mngProp.CreateProps(type - 10, i, j);
                    m = new MdlTile();
                    m.isCrossable = false;
                    m.id = type - 10;
                    m.tx = j;
                    m.isObs = true;
                    m.ty = i;
                    m.go = go;
                    cmd.mngProp.DealWithPropFun(m);
                    cmd.sceneInfo.tiles[i][j] = m;
                }
                break;
        }
    }

    public GameObject CreateTile(string path, int i, int j)
    {
        GameObject go = BaseUtils.LoadGameObject(path, cmd.cntFloor);
        // Rows run along negative z, so cell i=2, j=5 lands at (5, 0, -2).
        go.transform.position = new Vector3(j, 0, -i);
        return go;
    }

    private void CreateHouse()
    {
        GameObject go = BaseUtils.LoadGameObject("MapObj/house", cmd.cntBlock);
        Utils.SetPosByTPos(go.transform, cmd.sceneInfo.target.tx, cmd.sceneInfo.target.ty);
        Utils.SetTwd(go.transform, cmd.sceneInfo.target.twd);
        MdlTile m = new MdlTile();
        m.fun = EnterHouse;
        m.isObs = true;
        m.go = go;
        m.isCrossable = false;
        m.tx = cmd.sceneInfo.target.tx;
        m.ty = cmd.sceneInfo.target.ty;
        // SetGrid takes (row, column), hence ty before tx; this overwrites whatever the map layer
        // set for the target cell.
        cmd.SetGrid(m.ty, m.tx, 0);
        cmd.sceneInfo.tiles[m.ty][m.tx] = m;
    }

    private void EnterHouse(MdlTile m)
    {
        CSound.sound.Play("door", 0.7f);
        FSM.isOver = true;
        FSM.ChangeViceState(ESM.pause);
        // The callback fires after 0.963 seconds: when curCp equals MngData.xMapCount the run ends
        // through End and GameOver, otherwise GameSuc follows.
        Utils.DoDelay(0.963f, () =>
        {
            if (CGod.Core.curCp == MngData.xMapCount)
            {
                cmd.End(false);
                cmd.GameOver();
            }
            else
            {
                cmd.GameSuc();
            }
        });
    }

    public void RoundCamera()
    {
        float t = 3;
        FSM.ChangeViceState(ESM.coff);
        GameObject go = new GameObject("cntCamera");
        Transform tr = go.transform;
        tr.SetParent(cmd.transform);
        tr.position = new Vector3(3.5f, 0, -3.5f);
        cmd.camMain.transform.SetParent(tr);
        // From() makes the camera start at local offset (0, 0.4, 0) and move back to its current
        // local position over the same 3 seconds as the rotation.
        cmd.camMain.transform.DOLocalMove(new Vector3(0, 0.4f, 0), t, false).From().SetEase(Ease.InOutCubic);
        tr.rotation = Quaternion.Euler(0, 180, 0);
        // The container starts at 180 degrees and turns to 360; FastBeyond360 makes DOTween rotate
        // through the full value instead of taking the shortest path.
        Tweener tw = tr.DORotate(new Vector3(0, 360, 0), t, RotateMode.FastBeyond360);
        tw.SetEase(Ease.InOutCubic);
        tw.OnComplete(() =>
        {
            cmd.camMain.transform.SetParent(cmd.transform);
            FSM.ChangeViceState(ESM.none);
            UnityEngine.Object.Destroy(go);
            if (CGod.Core.oPlayGuide)
            {
                CGod.Core.oPlayGuide = false;
                cmd.mngUI.ShowGuideDlg();
            }
        });
    }

    public void End(bool isEnd)
    {
        // Only a true argument resets the sheet count to 0 and curCp to 1; false changes nothing.
        if (isEnd)
        {
            CGod.Core.sheet = 0;
            CGod.Core.curCp = 1;
        }
    }

    public void PlaceSheet(int num)
    {
        MdlTile[][] tiles = cmd.sceneInfo.tiles;
        int row = tiles.Length;
        int col = tiles[0].Length;
        if (lstSheet == null)
            lstSheet = new List<STile>();
        MdlTile m;
        List<SPoint> lstPoint = new List<SPoint>();
        for (int i = 0; i < row; ++i)
        {
            for (int j = 0; j < col; ++j)
            {
                m = tiles[i][j];
                // A cell is a candidate when it has no tile or a non-obstacle tile, and holds no
                // sheet yet.
                if ((m == null || !m.isObs) && !matrixSheet[i, j])
                    lstPoint.Add(new SPoint(j, i));
            }
        }
        int index, tx, ty;
        cmd.mngHero.GetTPos(out tx, out ty);
        if (lstPoint.Count == 0)
            return;
        // Each pass removes the drawn point from the list. A draw on the hero's cell decrements i,
        // so the draw is retried from the remaining points and the hero's cell never receives a
        // sheet.
        for (int i = 0; i < num; ++i)
        {
            index = UnityEngine.Random.Range(0, lstPoint.Count);
            SPoint p = lstPoint[index];
            if (p.tx == tx && p.ty == ty)
            {
                --i;
            }
            else
            {
                matrixSheet[p.ty, p.tx] = true;
                STile st = new STile();
                st.tx = p.tx;
                st.ty = p.ty;
                st.go = BaseUtils.LoadGameObject("Widget/goSheet", cmd.cntBlock);
                Utils.SetPosByTPos(st.go.transform, p.tx, p.ty);
                lstSheet.Add(st);
            }
            lstPoint.RemoveAt(index);
        }
    }

    public void SheetTest()
    {
        CMngHero mngHero = cmd.mngHero;
        if (mngHero.IsSheet)
            return;
        int tx, ty;
        mngHero.GetTPos(out tx, out ty);
        if (lstSheet == null) return;
        int count = lstSheet.Count;
        // At most one sheet is collected per call; the loop stops right after RemoveAt, so the
        // shifted indices are never read.
        for (int i = 0; i < count; ++i)
        {
            if (lstSheet[i].tx == tx && lstSheet[i].ty == ty)
            {
                matrixSheet[ty, tx] = false;
                mngHero.AddSheet();
                CSound.sound.Play("sheet", 0.7f);
                UnityEngine.Object.Destroy(lstSheet[i].go);
                lstSheet.RemoveAt(i);
                break;
            }
        }
    }
}
