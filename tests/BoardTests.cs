// Playing a level, enemy turns and board pickups, then the rules they rest on.
using System.Collections.Generic;
using System.Linq;
using AStar;
using UnityEngine;
using Xunit;

public class BoardTests
{
    static string Hp() { return Play.Text("CmdGame/UI/fmGame/comHp/num"); }
    static string Score() { return Play.Text("CmdGame/UI/fmGame/comScore/score"); }
    /// <summary>
    /// Each digit is one step. From (1, 3), "14" ends at (2, 2), so 1 is up a row and 4 is right; 3
    /// is left.
    /// </summary>
    static void Steps(string twds) { foreach (char c in twds) Play.Step(c - '0'); }
    static MdlEnemy En(int i) { return CmdGame.Core.sceneInfo.enemy[i]; }
    /// <summary>
    /// Column then row, the order Play.Hero uses.
    /// </summary>
    static int[] At(MdlEnemy e) { return new[] { e.tx, e.ty }; }
    /// <summary>
    /// Counts active direct children with exactly this name.
    /// </summary>
    static int Count(Transform tr, string name)
    {
        int n = 0;
        for (int i = 0; i < tr.childCount; i++)
            if (tr.GetChild(i).gameObject.name == name && tr.GetChild(i).gameObject.activeSelf) n++;
        return n;
    }
    // An enemy turn without a hero step, as the hero's __Move runs it.
    static void EnemyTurn() { CmdGame.Core.mngEnemy.GeneralEnemyAction(); Player.Wait(1); }
    /// <summary>
    /// Moves both the hero's tile and its model, so the board and the screen agree.
    /// </summary>
    static void PutHero(int tx, int ty)
    {
        CmdGame.Core.mngHero.SetTPos(tx, ty);
        Utils.SetPosByTPos(CmdGame.Core.mngHero.TrEn, tx, ty);
    }

    // Start opens level 1 after the camera intro; the guide turns page by tap; the hero walks by touch.
    [Fact]
    public void StartShowsTheBoardTheGuideAndTheHeroWalksByTouch()
    {
        Play.Menu();
        Player.Click("CmdStart/UI/fmStart/start");
        Player.Wait(1.5f);
        Vector3 mid = Camera.main.transform.position;
        Assert.Null(GameObject.Find("CmdGame/UI/fmGuide"));
        // The camera turn takes 3 s; at 1.5 s the camera is still away from its end point.
        Player.Wait(2.5f);
        Assert.True(Vector3.Distance(mid, new Vector3(3.5f, 9, -3.5f)) > 1);
        Assert.True(Vector3.Distance(Camera.main.transform.position, new Vector3(3.5f, 9, -3.5f)) < 0.01f);
        CmdGame cmd = CmdGame.Core;
        // A 7 by 7 ground plus the 7 blocks that CreateTile also puts under cntFloor.
        Assert.Equal(49 + 7, cmd.cntFloor.childCount);
        Assert.Equal(Utils.GetPosByTPos(6, 3), GameObject.Find("CmdGame/cntBlock/house").transform.position);
        // Props stand 0.2 above their tile's centre.
        Assert.Equal(Utils.GetPosByTPos(2, 3) + new Vector3(0, 0.2f, 0), GameObject.Find("CmdGame/cntBlock/prop10").transform.position);
        Assert.Equal(new[] { "3", "0" }, new[] { Hp(), Score() });

        Assert.NotNull(GameObject.Find("CmdGame/UI/fmGuide/mg/bg1"));
        // Each tap at the screen centre turns one page; four more taps close the guide from page
        // 2.
        Player.Touch(400, 240);
        Assert.Null(GameObject.Find("CmdGame/UI/fmGuide/mg/bg1"));
        Assert.NotNull(GameObject.Find("CmdGame/UI/fmGuide/mg/bg2"));
        for (int i = 0; i < 4; i++) Player.Touch(400, 240);
        // Waits out the 0.3 s closing tween before the dialog is destroyed.
        Player.Wait(0.5f);
        Assert.Null(GameObject.Find("CmdGame/UI/fmGuide"));
        Assert.Equal(new[] { 1, 3 }, Play.Hero());

        Steps("14");
        Assert.Equal(new[] { 2, 2 }, Play.Hero());
        Steps("4");     // the wall at (3, 2)
        Assert.Equal(new[] { 2, 2 }, Play.Hero());
        Steps("333");   // the board's edge
        Assert.Equal(new[] { 0, 2 }, Play.Hero());
        Assert.Equal(Utils.GetPosByTPos(0, 2), cmd.mngHero.Pos);
    }

    // The level that the success dialog's next opens plays on: a kill (its FX and the turn after) works.
    [Fact]
    public void TheNextLevelPlaysOn()
    {
        Play.Level(1);
        PutHero(5, 3);
        Steps("4");
        Player.Click("CmdGame/UI/fmSuc/mg/next");
        // Long enough for the next level's 3 s camera turn.
        Player.Wait(3.5f);
        Steps("44422");
        Assert.Equal("10", Score());
        Steps("3");
        Assert.Equal(new[] { 2, 4 }, Play.Hero());
    }

    // After each hero step the doubler moves twice, attacks when next to the hero, dies when bumped.
    // A bump into a plain wall costs no turn.
    [Fact]
    public void EnemiesTakeTheirTurnAfterEachHeroStep()
    {
        Play.Level(8);
        MdlEnemy d = En(0);
        Steps("4");
        Assert.Equal(new[] { 6, 0 }, At(d));
        Steps("22");
        Assert.Equal(new[] { 3, 1 }, At(d));
        Steps("2");
        Assert.Equal(new[] { 1, 2 }, Play.Hero());
        Assert.Equal(new[] { 3, 1 }, At(d));
        Steps("4");
        Assert.Equal(new[] { 3, 2 }, At(d));
        Assert.Equal("2", Hp());
        Steps("4");
        Assert.Equal(new[] { 2, 2 }, Play.Hero());
        Assert.Equal("30", Score());
        Assert.Null(CmdGame.Core.sceneInfo.tiles[2][3]);
        Steps("4");
        Assert.Equal(new[] { 3, 2 }, Play.Hero());

        // Level 10: the bat fills the corridor to the hero; the doubler, with no way, keeps its tile blocked.
        CmdGame cmd = Play.Level(10);
        PutHero(6, 1);
        EnemyTurn();
        Assert.Equal(new[] { 5, 6 }, At(En(1)));
        // The grid is indexed row first, so [6, 5] is tile (5, 6), where En(1) stands.
        Assert.Equal(0, cmd.grid[6, 5]);
    }

    // Bumping a pickup applies it and leaves a wall there.
    [Theory]
    [InlineData(1, "4", 2, 3, 10)]
    [InlineData(2, "4414", 3, 2, 1)]
    [InlineData(3, "14", 1, 2, 2)]
    [InlineData(6, "44224", 3, 2, 4)]
    [InlineData(9, "11441", 2, 3, 6)]
    [InlineData(21, "44224", 3, 2, 9)]
    public void BumpingAPickupAppliesItAndLeavesAWall(int cp, string steps, int px, int py, int id)
    {
        CmdGame cmd = Play.Level(cp);
        Steps(steps);
        int[] hero = Play.Hero();
        string hp = Hp();
        switch (id)
        {
            case 10: Assert.Equal("1", Play.Text("CmdGame/UI/fmGame/comProp/1/goProp/num")); break;
            case 1: Assert.Equal("4", hp); break;
            case 2:
                En(0).funGetDamage(En(0));
                En(0).funGetDamage(En(0));
                Assert.Equal("33", Score());
                break;
            case 4:
                Assert.Equal(1, Count(cmd.mngHero.TrEn, "goHushenqiu"));
                Assert.Equal(1, CGod.Core.hushenqiu);
                break;
            case 6:
                Assert.Equal(2, Count(cmd.cntBlock, "goSheet"));
                Assert.Equal(2, CGod.Core.sheet);
                break;
            case 9: Assert.Equal(1, CGod.Core.level); break;
        }
        MdlTile wall = cmd.sceneInfo.tiles[py][px];
        // The taken pickup becomes a block1 wall with no action, so repeating the last step moves
        // nothing and costs no HP.
        Assert.Equal("block1", wall.go.name);
        Assert.Null(wall.fun);
        Assert.Null(GameObject.Find("CmdGame/cntBlock/prop" + id));
        Steps(steps.Substring(steps.Length - 1));
        Assert.Equal(hero, Play.Hero());
        Assert.Equal(hp, Hp());
    }

    [Fact]
    public void AStarFindsTheWayAroundBlocksOrNone()
    {
        // Indexed [y, x], with 1 open and 0 blocked. (1, 0) and (1, 1) are walls, so the way runs
        // down x = 0, across y = 2 and up x = 2.
        byte[,] g = { { 1, 0, 1 }, { 1, 0, 1 }, { 1, 1, 1 } };
        PathFinder pf = new PathFinder();
        pf.SetGrid(g);
        List<Point> way = pf.FindWay(new Point(0, 0), new Point(2, 0));
        Assert.Equal(new[] { "0,0", "0,1", "0,2", "1,2", "2,2", "2,1", "2,0" }, way.Select(p => p.x + "," + p.y));
        Assert.Equal("0,1", way[1].x + "," + way[1].y);
        // This closes (1, 2), the only gap, so there is no way.
        g[2, 1] = 0;
        Assert.Null(pf.FindWay(new Point(0, 0), new Point(2, 0)));
    }

    [Theory]
    [InlineData(0, 3, 2, 3, true)]     // same row, clear
    [InlineData(0, 3, 6, 3, false)]    // the block at (3, 3) between
    [InlineData(3, 0, 3, 6, false)]
    [InlineData(1, 0, 1, 6, true)]     // an enemy (no obstacle) between
    [InlineData(3, 3, 3, 5, true)]     // the ends do not count
    [InlineData(0, 0, 2, 2, false)]    // not in line
    public void CanSeeAlongAClearLineOnly(int x1, int y1, int x2, int y2, bool seen)
    {
        // Indexed [y][x]: a block at (3, 3) and a non-obstacle enemy at (1, 2).
        MdlTile[][] tiles = new MdlTile[7][];
        for (int i = 0; i < 7; i++) tiles[i] = new MdlTile[7];
        tiles[3][3] = new MdlTile { isObs = true };
        tiles[2][1] = new MdlEnemy();
        Assert.Equal(seen, Utils.CanSeeTest(tiles, x1, y1, x2, y2));
    }

    [Fact]
    public void TilesAndWorldAndTouchesMatch()
    {
        // Tile (tx, ty) centres at x = tx + 0.5, z = -(ty + 0.5). GetTPos floors back, and the
        // bounded form rejects points off the 7 by 7 board.
        Assert.Equal(new Vector3(2.5f, 0, -5.5f), Utils.GetPosByTPos(2, 5));
        int tx, ty;
        Utils.GetTPos(new Vector3(2.9f, 0, -5.1f), out tx, out ty);
        Assert.Equal(new[] { 2, 5 }, new[] { tx, ty });
        Assert.True(Utils.GetTPos(new Vector3(6.9f, 0, -6.9f), 7, 7, out tx, out ty));
        Assert.False(Utils.GetTPos(new Vector3(7.1f, 0, -1), 7, 7, out tx, out ty));
        Assert.False(Utils.GetTPos(new Vector3(1, 0, 0.1f), 7, 7, out tx, out ty));
        Assert.False(Utils.GetTPos(new Vector3(-0.1f, 0, -1), 7, 7, out tx, out ty));

        CmdGame cmd = Play.Level(1);
        foreach (int[] t in new[] { new[] { 0, 0 }, new[] { 6, 6 }, new[] { 5, 1 } })
        {
            // One tile spans 46.19 screen pixels here, tile (3, 3) is centred at (400, 240), and
            // screen y rises as ty falls.
            Vector3 p = Utils.ScreenToGamePoint(cmd.camMain, new Vector3(400 + 46.19f * (t[0] - 3), 240 + 46.19f * (3 - t[1]), 0));
            Assert.True(Utils.GetTPos(p, 7, 7, out tx, out ty));
            Assert.Equal(t, new[] { tx, ty });
        }
    }

    // Asleep, its blast covers the 3x3 around it (the hero that bumped it too); awake (a prop taken), the 4 diagonals.
    [Theory]
    [InlineData("44422", "2", 9)]
    [InlineData("4414224", "3", 4)]
    public void TimeMonsterExplodesWhenItDies(string steps, string hp, int fires)
    {
        CmdGame cmd = Play.Level(2);
        Steps(steps);
        Assert.False(En(0).go);
        Assert.Equal("10", Score());
        Assert.Equal(hp, Hp());
        Assert.Equal(fires, Count(cmd.transform, "fxFire"));
        Player.Wait(1);
        Assert.Equal(0, Count(cmd.transform, "fxFire"));
    }

    [Fact]
    public void AlienWakesOnSightThenChases()
    {
        Play.Level(3);
        Steps("44244");
        Assert.Equal(new[] { 5, 2 }, At(En(0)));
        Steps("4");     // (5, 4): seen over (5, 3)
        Assert.Equal(new[] { 5, 2 }, At(En(0)));
        Steps("3");
        Assert.NotEqual(new[] { 5, 2 }, At(En(0)));
    }

    [Fact]
    public void SpiderNetHoldsTheHeroTwoTurns()
    {
        CmdGame cmd = Play.Level(5);
        Steps("111");
        // Instantiated copies carry the (Clone) suffix.
        Assert.Equal(1, Count(cmd.mngProp.pmNet.transform, "goNet(Clone)"));
        Steps("1");
        Steps("1");
        // Two steps later the hero still stands where the net caught it.
        Assert.Equal(new[] { 0, 3 }, Play.Hero());
        Assert.Equal("2", Hp());
        Assert.Equal(0, Count(cmd.mngProp.pmNet.transform, "goNet(Clone)"));
        Steps("1");
        Assert.Equal(new[] { 0, 2 }, Play.Hero());
    }

    // The bat stays until its way to the hero is 3 steps or less, then leaves the pickup it stood on.
    [Fact]
    public void BatWaitsUntilTheHeroIsNearThenLeavesItsPickup()
    {
        // Next to the hero it strikes from where it stands: the tile stays the bat's.
        CmdGame cmd = Play.Level(6);
        PutHero(3, 5);
        EnemyTurn();
        Assert.Equal("2", Hp());
        Assert.Same(En(0), cmd.sceneInfo.tiles[4][3]);

        cmd = Play.Level(6);
        Steps("222");
        Assert.Equal(new[] { 3, 4 }, At(En(0)));
        Steps("4");
        Assert.Equal(new[] { 2, 4 }, At(En(0)));
        PutHero(3, 5);
        Steps("1");
        Assert.Equal("block1", cmd.sceneInfo.tiles[4][3].go.name);
        Assert.Equal("4", Hp());
    }

    [Fact]
    public void WitchShieldsItsNeighboursUntilItDies()
    {
        Play.Level(15);
        PutHero(2, 1);
        MdlEnemy tm = En(0), witch = En(1);
        EnemyTurn();
        Assert.True(tm.isSheet);
        Assert.Equal(1, Count(tm.tr, "fxSheet"));
        Steps("4");
        Assert.Equal(1, tm.hp);
        Assert.Equal("0", Score());
        Steps("2");
        Assert.False(witch.go);
        Assert.False(tm.isSheet);
        // Gives the shield effect time to go after the witch dies.
        Player.Wait(0.1f);
        Assert.Equal(0, Count(tm.tr, "fxSheet"));
    }

    // The spiked one hurts the hero that hits it; the bear takes three hits; the archer shoots along a clear line.
    [Theory]
    [InlineData(11, "224", "1", "0")]
    [InlineData(13, "444111", "2", "45")]
    [InlineData(9, "11441", "2", "0")]
    public void HitsGivenAndTaken(int cp, string steps, string hp, string score)
    {
        Play.Level(cp);
        Steps(steps);
        Assert.Equal(new[] { hp, score }, new[] { Hp(), Score() });
    }

    // A hit takes the shield (no HP lost); with an amulet the HP goes and the amulet strikes the neighbours.
    [Fact]
    public void ShieldTilesAndAmuletsAnswerHits()
    {
        CmdGame cmd = Play.Level(6);
        Steps("44224");
        EnemyTurn();
        Assert.Equal(new[] { "2", "10" }, new[] { Hp(), Score() });
        Assert.Equal(0, Count(cmd.mngHero.TrEn, "goHushenqiu"));

        cmd = Play.Level(9);
        Steps("11441");
        Transform sheet = cmd.cntBlock.Find("goSheet");
        int sx, sy;
        Utils.GetTPos(sheet.position, out sx, out sy);
        PutHero(sx, sy);
        // PutHero triggers no pickup, so the check runs by hand.
        cmd.mngScene.SheetTest();
        Player.Wait(0.1f);
        Assert.True(cmd.mngHero.IsSheet);
        Assert.Equal(1, Count(cmd.cntBlock, "goSheet"));
        string hp = Hp();
        cmd.mngHero.GetDamage(1);
        Assert.Equal(hp, Hp());
        Assert.False(cmd.mngHero.IsSheet);
    }
}
