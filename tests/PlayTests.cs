// Props, win/lose/next, pause and sound, then the rules they rest on.
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine;
using Xunit;

/// <summary>
/// Level tests start from Play.Level, add props straight through mngProp.AddProp, then act by
/// bar-slot clicks and tile touches; tile sets are compared as sorted "x,y" strings.
/// </summary>
public class PlayTests
{
    const string Bar = "CmdGame/UI/fmGame/comProp/", Fail = "CmdGame/UI/fmFail/mg/", Ok = "CmdGame/UI/fmConfirm/form/ok";

    // The bar slot holding prop id, as its goProp's path.
    static string Slot(int id)
    {
        // Slots 1 to 5 are scanned in order and the first goProp whose CUIEvent.resInt equals id
        // is returned; null when no slot holds it, as after a prop's last use.
        for (int i = 1; i <= 5; i++)
        {
            GameObject go = GameObject.Find(Bar + i + "/goProp");
            if (go != null && go.GetComponent<CUIEvent>().resInt == id)
                return Bar + i + "/goProp";
        }
        return null;
    }

    // The tiles of the active children under path, sorted: "x,y x,y".
    static string Tiles(string path)
    {
        var l = new List<string>();
        Transform t = GameObject.Find(path).transform;
        // Inactive children are skipped, so a hidden target or net is not listed.
        for (int i = 0; i < t.childCount; i++)
            if (t.GetChild(i).gameObject.activeSelf)
            {
                int x, y;
                Utils.GetTPos(t.GetChild(i).position, out x, out y);
                l.Add(x + "," + y);
            }
        // Sorted as strings; on the 7x7 board every coordinate is one digit, so "0,3" comes before
        // "1,0".
        l.Sort();
        return string.Join(" ", l);
    }

    static string Targets() { return Tiles("CmdGame/pmPropTile"); }
    static void Pick(int id) { Player.Click(Slot(id)); }
    static void Use(int id, int tx, int ty) { Pick(id); Play.TouchTile(tx, ty); Player.Wait(1); }
    static string Hero() { return string.Join(",", Play.Hero()); }
    static string Hp() { return Play.Text("CmdGame/UI/fmGame/comHp/num"); }
    static bool Shown(string path) { return GameObject.Find(path) != null; }
    /// <summary>
    /// tiles is indexed [ty][tx]; the as cast gives null for an empty tile or one with no enemy,
    /// which the tests use to see a kill.
    /// </summary>
    static MdlEnemy En(int tx, int ty) { return CmdGame.Core.sceneInfo.tiles[ty][tx] as MdlEnemy; }

    static JSONNode Save()
    {
        string s = File.ReadAllText(Path.Combine(Application.persistentDataPath, "redSurvive"));
        return JSON.Parse(Encryption.DecryptDES(s, PlayerPrefs.GetString("key")));
    }

    // The clips of the sources taken from a CSound pool ("sound" or "music"), "(p)" when paused.
    static string Playing(string pool)
    {
        var l = new List<string>();
        Transform t = GameObject.Find(pool).transform;
        for (int i = 0; i < t.childCount; i++)
        {
            AudioSource a = t.GetChild(i).GetComponent<AudioSource>();
            // Only active sources holding a clip are listed; one that is not playing is marked
            // "(p)".
            if (a.gameObject.activeSelf && a.clip != null)
                l.Add(a.clip.name + (a.isPlaying ? "" : "(p)"));
        }
        l.Sort();
        return string.Join(" ", l);
    }

    /// <summary>
    /// Blinks to each (x, y) pair in turn with prop 10, half a second apart, so Blink(0, 3, 0, 0)
    /// uses two blinks.
    /// </summary>
    static void Blink(params int[] xy)
    {
        for (int i = 0; i < xy.Length; i += 2)
        {
            Pick(10);
            Play.TouchTile(xy[i], xy[i + 1]);
            Player.Wait(0.5f);
        }
    }

    [Fact]
    public void PropsShowTheirTargetsActCountDownCancelAndExplain()
    {
        // Level 30: hero (0,0), block (3,0); witch (6,2), alien (5,3), bear (4,5), spiked one (6,5).
        CmdGame cmd = Play.Level(30);
        // Two blinks go into one slot; the short wait lets the bar show the new slots before Slot
        // looks for them.
        cmd.mngProp.AddProp(3);
        cmd.mngProp.AddProp(10, 2);
        cmd.mngProp.AddProp(7);
        Player.Wait(0.1f);
        Pick(3);
        // Prop 3 reaches up to three tiles each way from (0, 0): down to (0, 3), right only to (2,
        // 0) because of the block at (3, 0).
        Assert.Equal("0,1 0,2 0,3 1,0 2,0", Targets());
        Play.TouchTile(2, 0);
        Player.Wait(1);
        // Touching a target moves the hero there, uses up the single prop 3 and clears the
        // targets.
        Assert.Equal("2,0", Hero());
        Assert.Null(Slot(3));
        Assert.Equal("", Targets());

        Use(10, 4, 1);
        Assert.Equal("4,1", Hero());
        Assert.Equal("1", Play.Text(Slot(10) + "/num"));
        // Picking a prop shows its targets; picking it again hides them without using it.
        Pick(10);
        Assert.NotEqual("", Targets());
        Pick(10);
        Assert.Equal("", Targets());
        Use(10, 4, 3);
        Assert.Equal("4,3", Hero());
        Assert.Null(Slot(10));

        // Holding a slot down half a second shows the prop's help; releasing hides it.
        Player.Press(Slot(7), true);
        Player.Wait(0.5f);
        Assert.Contains("火焰", Play.Text("CmdGame/UI/comHelp/bg/msg"));
        Player.Press(Slot(7), false);
        Assert.False(Shown("CmdGame/UI/comHelp"));

        // Fire aimed down column 4 hits the bear at (4, 5) first and stops there; one hit leaves
        // it at 2 HP.
        Use(7, 4, 6);   // the fire stops at the bear
        Assert.Equal(2, En(4, 5).hp);
        Assert.True(Shown("CmdGame/fxHit"));
        cmd.mngProp.AddProp(8);
        cmd.mngProp.AddProp(12);
        cmd.mngProp.AddProp(11);
        Player.Wait(0.1f);
        // Prop 8 hits the alien at (5, 3) and the witch at (6, 2) diagonal to it, which dies; the
        // fire's hit effect is gone by now.
        Use(8, 5, 3);   // the alien, then the witch diagonal to it
        Assert.Equal(1, En(5, 3).hp);
        Assert.Null(En(6, 2));
        Assert.Equal("35", Play.Text("CmdGame/UI/fmGame/comScore/score"));
        Assert.False(Shown("CmdGame/fxHit"));
        Use(12, 5, 3);
        Assert.True(En(5, 3).isNetted);
        Assert.Contains("5,3", Tiles("CmdGame/pmNet"));
        // Prop 11 at (5, 5) also reaches the bear at (4, 5) and the spiked one at (6, 5), both
        // left at 1 HP.
        Use(11, 5, 5);  // the tile and its four neighbours
        Assert.Equal(1, En(4, 5).hp);
        Assert.Equal(1, En(6, 5).hp);
        cmd.mngProp.AddProp(5);
        Player.Wait(0.1f);
        // A clone appears under cntRole at (4, 1) while the hero stays at (4, 3).
        Use(5, 4, 1);
        Assert.Contains("4,1", Tiles("CmdGame/cntRole"));
        Assert.Equal("4,3", Hero());
        Assert.Null(Slot(5));

        // Level 15: a web worn off the witch is the next one laid; her death leaves that one.
        Play.Level(15).mngProp.AddProp(12, 2);
        Player.Wait(0.1f);
        // The witch at (2, 3) is netted, is free again two steps later, and the net laid next at
        // (0, 3) is the only one left once she dies.
        Play.Step(4);
        Use(12, 2, 3);
        Play.Step(3);
        Play.Step(4);
        Assert.False(En(2, 3).isNetted);
        Use(12, 0, 3);
        Play.Step(4);
        Assert.Null(En(2, 3));
        Assert.Equal("0,3", Tiles("CmdGame/pmNet"));
    }

    // A clone refused on a clone's tile leaves the prop picked: picking it again cancels, and the hero walks on.
    [Fact]
    public void CloneOnAClonesTileIsRefusedAndStaysPicked()
    {
        CmdGame cmd = Play.Level(1);
        cmd.mngProp.AddProp(5, 2);
        Player.Wait(0.1f);
        // The first clone on (1, 1) uses one of two; the second on the same tile is refused, so
        // the count stays 1 and the targets stay shown.
        Use(5, 1, 1);
        Use(5, 1, 1);
        Assert.Equal("1", Play.Text(Slot(5) + "/num"));
        Assert.NotEqual("", Targets());
        Pick(5);
        Assert.Equal("", Targets());
        Play.Step(2);
        Assert.Equal("1,4", Hero());
    }

    [Fact]
    public void HouseSavesAndGoesOnLastLevelGoesHomeHpZeroOffersPaidReviveAndGodMode()
    {
        // Level 29: hero (0,6), house (6,0).
        CmdGame cmd = Play.Level(29);
        cmd.mngProp.AddProp(10, 5);
        Player.Wait(0.1f);
        // Four of the five blinks, to (0, 3), (0, 0), (3, 0) and (5, 0), then one step right onto
        // the house at (6, 0).
        Blink(0, 3, 0, 0, 3, 0, 5, 0);
        Play.Step(4);
        Player.Wait(1.5f);
        Assert.True(Shown("CmdGame/UI/fmSuc/mg/star1"));
        Assert.False(Shown("CmdGame/UI/fmSuc/mg/star2"));
        // The save after the win: stage 29, glv[28] = 1 for level 29 (index = level - 1), and the
        // one unused blink in the first prop slot.
        JSONNode save = Save();
        Assert.Equal(29, save["stageID"].AsInt);
        Assert.Equal(1, save["glv"][28].AsInt);
        Assert.Equal(10, save["props"][0]["id"].AsInt);
        Assert.Equal(1, save["props"][0]["num"].AsInt);

        // Level 30 starts at (0, 0) with that blink still in the bar; 1 + 2 = 3 blinks reach (6,
        // 1), and a step up ends the last level in the start menu with stage 30 saved.
        Player.Click("CmdGame/UI/fmSuc/mg/next");
        Player.Wait(4);
        Assert.Equal("0,0", Hero());
        Assert.Equal("1", Play.Text(Slot(10) + "/num"));
        CmdGame.Core.mngProp.AddProp(10, 2);
        Blink(2, 1, 4, 1, 6, 1);
        Play.Step(1);
        Player.Wait(1.5f);
        Assert.True(Shown("CmdStart/UI/fmStart"));
        Assert.Equal(30, Save()["stageID"].AsInt);
        Assert.Equal(1, Save()["glv"][29].AsInt);

        // Level 12: the archer at (6,1) shoots down column 6 at each turn.
        Play.Level(12);
        // These steps leave the hero dead to the archer: the fail dialog is up at HP 0, with time
        // stopped and the game music paused.
        foreach (int d in new[] { 1, 2, 1 })
            Play.Step(d);
        Player.Wait(1);
        Assert.True(Shown(Fail + "revive"));
        Assert.Equal("0", Hp());
        Assert.Equal(Color.black, GameObject.Find("CmdGame/UI/redCanvas").GetComponent<UnityEngine.UI.Image>().color);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("game(p)", Playing("music"));
        // Reviving unpaid shows a failure message after the confirm, and HP stays 0.
        Player.Click(Fail + "revive");
        Player.Click(Ok);
        Player.Wait(0.5f);
        Assert.Contains("失败", Play.Text("CmdGame/UI/fmMessage/form/msg"));
        Player.Click("CmdGame/UI/fmMessage/form/ok");
        Player.Wait(0.5f);
        Assert.False(Shown("CmdGame/UI/fmMessage"));
        Assert.Equal("0", Hp());

        // Paid, god then revive are each confirmed; HP is back to 3, time and music run, and a
        // step down to (6, 6) in the archer's column costs no HP.
        AndroidJavaObject.paid = true;
        Player.Click(Fail + "god");
        Player.Click(Ok);
        Player.Click(Fail + "revive");
        Player.Click(Ok);
        Player.Wait(1.5f);
        Assert.False(Shown(Fail + "revive"));
        Assert.Equal("3", Hp());
        Assert.Equal(1, Time.timeScale);
        Assert.Equal("game", Playing("music"));
        Play.Step(2);
        Assert.Equal("6,6", Hero());
        Assert.Equal("3", Hp());
    }

    [Fact]
    public void PauseStopsTimeShowsTheGuideResumesAndGoesHome()
    {
        Play.Level(2);
        Player.Click("CmdGame/UI/fmGame/pause");
        Player.Wait(0.5f);
        Assert.Equal(0, Time.timeScale);
        // With timeScale at 0 a touch-step does nothing, so the hero stays at (0, 3).
        Play.Step(4);
        Assert.Equal("0,3", Hero());
        Player.Click("CmdGame/UI/fmPause/mg/help");
        Player.Wait(0.5f);
        Assert.True(Shown("CmdGame/UI/fmGuide/mg/bg1"));
        Player.Touch(400, 240);
        Assert.True(Shown("CmdGame/UI/fmGuide/mg/bg2"));
        Assert.False(Shown("CmdGame/UI/fmGuide/mg/bg1"));
        // The guide opened from pause turns a page on each touch: bg1 gives way to bg2, and four
        // more touches close it.
        for (int i = 0; i < 4; i++)
            Player.Touch(400, 240);
        Player.Wait(0.5f);
        Assert.False(Shown("CmdGame/UI/fmGuide"));
        Player.Click("CmdGame/UI/fmPause/mg/resume");
        Player.Wait(0.5f);
        Assert.Equal(1, Time.timeScale);
        Play.Step(4);
        Assert.Equal("1,3", Hero());
        Player.Click("CmdGame/UI/fmGame/pause");
        // Home from pause returns to the start menu and sets timeScale back to 1.
        Player.Click("CmdGame/UI/fmPause/mg/home");
        Player.Wait(0.5f);
        Assert.True(Shown("CmdStart/UI/fmStart"));
        Assert.False(Shown("CmdGame"));
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void SoundsAndMusicPlayThroughPooledSourcesUnlessSilent()
    {
        Play.Level(2);
        Assert.Equal("game", Playing("music"));
        // On_step is sent straight to the hero's model to play the step sound without walking; 0.2
        // seconds later it has ended and is no longer listed.
        GameObject.Find("CmdGame/cntRole/player/mg").SendMessage("On_step");
        Assert.Equal("step", Playing("sound"));
        Player.Wait(0.2f);
        Assert.Equal("", Playing("sound"));
        // While sound is silent the pause click plays nothing; unsilenced, Home plays btn, and
        // half a second later the start menu's music has replaced the game's.
        CSound.sound.IsSilent = true;
        Player.Click("CmdGame/UI/fmGame/pause");
        Assert.Equal("", Playing("sound"));
        CSound.sound.IsSilent = false;
        Player.Click("CmdGame/UI/fmPause/mg/home");
        Assert.Equal("btn", Playing("sound"));
        Player.Wait(0.5f);
        Assert.Equal("start", Playing("music"));
        // Silencing music stops the track already playing, not just later ones.
        CSound.music.IsSilent = true;
        Assert.Equal("", Playing("music"));
    }

    [Fact]
    public void CrossRangesStopAtWallsBlinkCountsStepsPickingAgainCancels()
    {
        // Level 1: hero (1,3), a wall down column 3, the blink prop at (2,3).
        CmdGame cmd = Play.Level(1);
        cmd.mngProp.AddProp(3);
        cmd.mngProp.AddProp(10);
        Player.Wait(0.1f);
        Pick(3);
        // From (1, 3) prop 3 covers all of column 1, but on the row only (0, 3): the pickup at (2,
        // 3) stops it to the right.
        Assert.Equal("0,3 1,0 1,1 1,2 1,4 1,5 1,6", Targets());
        Pick(10);
        // Every blink target lies within |dx| + |dy| = 3 of the hero, such as (4, 3) and (0, 1);
        // no wall tile of column 3 is among them.
        Assert.Equal("0,1 0,2 0,3 0,4 0,5 1,0 1,1 1,2 1,4 1,5 1,6 2,1 2,2 2,4 2,5 4,3", Targets());
        // A touch on (6, 6), not a target, moves nothing and uses no blink, and the prop stays
        // picked until picked again.
        Play.TouchTile(6, 6);
        Player.Wait(0.5f);
        Assert.Equal("1,3", Hero());
        Assert.Equal("1", Play.Text(Slot(10) + "/num"));
        Pick(10);
        Assert.Equal("", Targets());
        Play.Step(1);
        Assert.Equal("1,2", Hero());
    }

    [Fact]
    public void StarsGoByTheShareOfTheLevelsScore()
    {
        CmdGame cmd = Play.Level(1);
        // Level 1 gives 3 stars at score 0. On level 2, whose one enemy is worth 10, scores 0 and
        // 4 give 1 star, 5 and 8 give 2, 9 and 10 give 3.
        Assert.Equal(3, cmd.GetStarNum());
        cmd = Play.Level(2);   // one time monster: 10 points
        foreach (int[] c in new[] { new[] { 0, 1 }, new[] { 4, 1 }, new[] { 5, 2 }, new[] { 8, 2 }, new[] { 9, 3 }, new[] { 10, 3 } })
        {
            CGod.Core.score = c[0];
            Assert.Equal(c[1], cmd.GetStarNum());
        }
    }

    [Fact]
    public void TimerInvokesAfterItsDelayStopsAndLoops()
    {
        var t = new CTimer();
        var calls = new List<string>();
        t.StartInvoke(1, 0.5f, () => calls.Add("a"));
        t.StartInvoke(2, 0.5f, () => calls.Add("b"));
        t.StopInvoke(2);
        // Invoke 2 is stopped before any update, so "b" never runs; after updates adding up to 0.7
        // seconds the calls are "l a l", and once loop 3 stops a further second adds nothing.
        t.StartLoop(3, 0.2f, 0.3f, () => calls.Add("l"));
        t.Update(0.25f);
        t.Update(0.25f);
        t.Update(0.1f);
        t.Update(0.1f);
        Assert.Equal("l a l", string.Join(" ", calls));
        Assert.False(t.IsInvoking(1));
        t.StopLoop(3);
        t.Update(1);
        Assert.Equal(3, calls.Count);
        // A loop or an invoke that stops itself leaves the one after it.
        t.StartLoop(4, 0, 0.1f, () => { calls.Add("s"); t.StopLoop(4); });
        // Loop 4 and invoke 6 stop themselves while running, yet loop 5 and invoke 7 after them
        // still run: the first update adds "s o i", the second only "o".
        t.StartLoop(5, 0, 0.1f, () => calls.Add("o"));
        t.StartInvoke(6, 0.1f, () => t.StopInvoke(6));
        t.StartInvoke(7, 0.1f, () => calls.Add("i"));
        t.Update(0.1f);
        t.Update(0.1f);
        Assert.Equal("l a l s o i o", string.Join(" ", calls));
    }

    [Fact]
    public void SoundPausesKeepsItsSourceResumesAndStops()
    {
        Play.Menu();
        CSound s = CSound.sound;
        s.Play("a");
        // A paused sound keeps its source and clip, so half a second later it still reads "a(p)";
        // after GoOn it plays on and has ended 0.2 seconds later.
        s.Pause("a");
        Player.Wait(0.5f);
        Assert.Equal("a(p)", Playing("sound"));
        s.GoOn("a");
        Assert.Equal("a", Playing("sound"));
        Player.Wait(0.2f);
        Assert.Equal("", Playing("sound"));
        s.Play("x", 0.7f, true);
        s.Play("y", 0.7f, true);
        s.Play("z", 0.7f, true);
        // Stop takes out only y; pause-all and go-on-all act on x and z before stop-all clears the
        // pool.
        s.Stop("y");
        Assert.Equal("x z", Playing("sound"));
        s.PauseAllSound();
        Assert.Equal("x(p) z(p)", Playing("sound"));
        s.GoOnAllSound();
        s.StopAllSounds();
        Assert.Equal("", Playing("sound"));
        // A CSound that never had Init takes Play without throwing and reports the clip as not
        // paused.
        CSound early = new CSound();    // before its Init
        early.Play("x", 0.7f, true);
        Assert.False(early.isPaused("x"));
    }

    [Theory]
    [InlineData(PoolExceededMode.Ignore)]
    [InlineData(PoolExceededMode.StopSpawning)]
    [InlineData(PoolExceededMode.ReUse)]
    public void PoolAtItsMax(PoolExceededMode mode)
    {
        SmartPool p = new GameObject("pool").AddComponent<SmartPool>();
        p.OnMaxPoolSize = mode;
        // Two spawns give distinct items; the third depends on OnMaxPoolSize: Ignore makes a new
        // one, StopSpawning gives null, ReUse hands back a.
        p.MyAwake("t", new GameObject("item"), 1, 2);
        GameObject a = p.SpawnItem(), b = p.SpawnItem(), c = p.SpawnItem();
        Assert.NotSame(a, b);
        if (mode == PoolExceededMode.Ignore)
            Assert.True(c != null && c != a && c != b);
        else if (mode == PoolExceededMode.StopSpawning)
            Assert.Null(c);
        else
            Assert.Same(a, c);
        // Despawning deactivates b, and the next spawn returns that same b.
        p.DespawnItem(b);
        Assert.False(b.activeSelf);
        Assert.Same(b, p.SpawnItem());
    }
}
