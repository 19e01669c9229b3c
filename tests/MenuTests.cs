// The logo, the start menu, the level select and the shop, as a player reaches them; the payments behind them.
using System;
using System.IO;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test starts with a new save folder through Player.Start or Play.Menu, acts through clicks,
/// drags and waits, and checks GameObject paths and the save file on disk.
/// </summary>
public class MenuTests
{
    /// <summary>
    /// Failed is the exact text of the message that an unpaid purchase brings up.
    /// </summary>
    const string UI = "CmdStart/UI/", Failed = "对不起！,您此次支付失败,请重新支付";

    static bool Shown(string path) { return GameObject.Find(path) != null; }

    /// <summary>
    /// Reads the save as it is on disk: the file redSurvive under the data folder, passed through
    /// Encryption.DecryptDES with the key kept under PlayerPrefs "key", then parsed; a blank result
    /// gives null.
    /// </summary>
    static JSONNode Saved()
    {
        string file = Path.Combine(Application.persistentDataPath, "redSurvive");
        return JSON.Parse(Encryption.DecryptDES(File.ReadAllText(file), PlayerPrefs.GetString("key")));
    }

    // The message shown (its text), then closed by its OK.
    static string Message()
    {
        // The text is read before OK is clicked, and the half-second wait lets the dialog close,
        // so a message that stays open fails the calling test here.
        string msg = Play.Text(UI + "fmMessage/form/msg");
        Player.Click(UI + "fmMessage/form/ok");
        Player.Wait(0.5f);
        Assert.False(Shown(UI + "fmMessage"));
        return msg;
    }

    /// <summary>
    /// Console.Out is restored in finally even when the action throws; swapping this global writer
    /// is workable because the assembly turns off parallel test runs.
    /// </summary>
    static string Printed(Action a)
    {
        TextWriter old = Console.Out;
        StringWriter sw = new StringWriter();
        Console.SetOut(sw);
        try { a(); } finally { Console.SetOut(old); }
        return sw.ToString();
    }

    /// <summary>
    /// The waits add up to 2.5 + 2.4 + 0.6 + 2.5 + 3.5 = 11.5 seconds, the same time Play.Menu
    /// waits before it treats the start menu as open.
    /// </summary>
    [Fact]
    public void LogosFadeInAndOutThenMainOpensTheStartMenu()
    {
        // A new temporary folder on each run, so no earlier save exists and the player is new.
        Player.Start(Path.Combine(Path.GetTempPath(), "redSurvive-" + Guid.NewGuid().ToString("N")));
        Image shade = GameObject.Find("logo/shade").GetComponent<Image>();
        Assert.Equal(1f, shade.color.a);
        Player.Wait(2.5f);
        Assert.True(shade.color.a < 0.05f && Shown("logo/logo1"));
        Player.Wait(2.4f);
        Assert.True(shade.color.a > 0.9f && Shown("logo/logo1"));
        Player.Wait(0.6f);
        Assert.True(!Shown("logo/logo1") && Shown("logo/logo2"));
        Player.Wait(2.5f);
        Assert.True(shade.color.a < 0.05f && !Shown("CmdStart"));
        Player.Wait(3.5f);
        Assert.False(Shown("logo"));
        Assert.True(Shown(UI + "fmStart/start"));
    }

    [Fact]
    public void StartMenuAboutMoreAndStartOpensLevel1()
    {
        Play.Menu();
        Player.Click(UI + "fmStart/about");
        Assert.True(Shown(UI + "fmAbout") && !Shown(UI + "fmStart"));
        Player.Click(UI + "fmAbout/back");
        Assert.True(Shown(UI + "fmStart") && !Shown(UI + "fmAbout"));
        Player.Click(UI + "fmStart/shop");
        Assert.True(Shown(UI + "fmShop") && !Shown(UI + "fmStart"));
        Player.Click(UI + "fmShop/back");
        // The More button's effect shows only on the console, so its output is captured and
        // searched for the open-url line.
        Assert.Contains("open url: http://www.play.cn/", Printed(() => Player.Click(UI + "fmStart/more")));
        // A new player's Start goes through CmdLoading into level 1, unlike the VIP in the
        // new-player-pack test, whose Start opens the level select.
        Player.Click(UI + "fmStart/start");
        Assert.True(Shown("CmdLoading") && !Shown("CmdStart"));
        Player.Wait(4f);
        Assert.False(Shown("CmdLoading"));
        Assert.Equal(new[] { 1, 3 }, Play.Hero());
        Assert.True(Shown("CmdGame/cntBlock/prop10"));
    }

    [Fact]
    public void LevelSelectUnlocksToTheSavedStageWithStarsSwipesAndOpensALevel()
    {
        Play.Menu();
        // Progress is set straight in MngData: stage 12 reached, VIP, and stars glv[i] = i % 3 +
        // 1, so level 1 has one star, level 2 two, level 3 three, level 4 one again.
        MngData.mcsPlayer.mcnStageID = 12;
        MngData.mcsPlayer.oeVIP = true;
        for (int i = 0; i < 12; i++)
            MngData.mcJsPlayer["glv"][i].AsInt = i % 3 + 1;
        Player.Click(UI + "fmStart/start");
        string lv = UI + "fmGLevel/sv/grid/page";
        for (int id = 1; id <= 30; id++)
        {
            // Ten levels to a page: id 13 gives (13 - 1) / 10 + 1 = 2, so page2/lv13. Levels up to
            // 13, one past the saved stage, are clickable and numbered; later ones show a lock
            // instead.
            string p = lv + ((id - 1) / 10 + 1) + "/lv" + id;
            Assert.Equal(id <= 13, GameObject.Find(p).GetComponent<Button>().interactable);
            Assert.Equal(id > 13, Shown(p + "/lock"));
            Assert.Equal(id <= 13 ? id.ToString() : null, Shown(p + "/num") ? Play.Text(p + "/num") : null);
            // Star s shows when s is at most that level's saved count, (id - 1) % 3 + 1, and no
            // star shows past level 12, the last with a count.
            for (int s = 1; s <= 3; s++)
                Assert.Equal(id <= 12 && s <= (id - 1) % 3 + 1, Shown(p + "/cnt/s" + s));
        }
        // Swipes: left to pages 2 and 3 (not beyond), right back to 2; the page points follow.
        string pt = UI + "fmGLevel/points/p";
        // The page expected after each drag: three left drags stop at the last page, 3, and one
        // right drag returns to 2.
        int[] pages = { 2, 3, 3, 2 };
        for (int i = 0; i < pages.Length; i++)
        {
            if (i < 3) Player.Drag(600, 240, 200, 240); else Player.Drag(200, 240, 600, 240);
            Player.Wait(0.6f);
            // The grid moves 760 per page, so page 3 puts it at -1520, compared to one decimal
            // place; only the current page's point is highlighted.
            Assert.Equal(-760f * (pages[i] - 1), GameObject.Find(UI + "fmGLevel/sv/grid").transform.localPosition.x, 1);
            for (int k = 1; k <= 3; k++)
            {
                Assert.Equal(k == pages[i], Shown(pt + k + "/hlight"));
                Assert.Equal(k != pages[i], Shown(pt + k + "/normal"));
            }
        }
        Player.Click(UI + "fmGLevel/back");
        Assert.True(Shown(UI + "fmStart") && !Shown(UI + "fmGLevel"));
        Player.Click(UI + "fmStart/start");
        // Not VIP: only level 1 opens; VIP: any unlocked one.
        MngData.mcsPlayer.oeVIP = false;
        // Without VIP the click on lv13 leaves the level select open and no CmdGame; with VIP the
        // same click leaves CmdStart, and four seconds later level 13 runs with the hero at its
        // map's start x.
        Player.Click(lv + "2/lv13");
        Assert.True(Shown(UI + "fmGLevel") && !Shown("CmdGame"));
        MngData.mcsPlayer.oeVIP = true;
        Player.Click(lv + "2/lv13");
        Assert.False(Shown("CmdStart"));
        Player.Wait(4f);
        Assert.Equal(13, CGod.Core.curCp);
        Assert.Equal(MngData.ReadMap(13).hero.tx, Play.Hero()[0]);
    }

    // From the host (unpaid): each purchase, after its confirm, shows the payment-failed message; the save stays.
    [Fact]
    public void UnpaidPurchasesShowTheFailedMessageAndChangeNothing()
    {
        // Menu returns the data folder, so the saved text can be compared with the same file at
        // the end.
        string data = Play.Menu();
        string save = File.ReadAllText(Path.Combine(data, "redSurvive"));
        Player.Click(UI + "fmStart/new");
        Assert.Contains("新手礼包", Play.Text(UI + "fmConfirm/form/msg"));
        Player.Click(UI + "fmConfirm/form/ok");
        // A payment answer arrives a frame after the order, so the short wait is needed before the
        // failed message can be read.
        Player.Wait(0.1f);
        Assert.False(Shown(UI + "fmConfirm"));
        Assert.Equal(Failed, Message());
        Player.Click(UI + "fmStart/shop");
        // box2 is left out: bought before box1 it answers with another message, as the paid test
        // shows.
        foreach (string item in new[] { "5hp", "18hp", "3prop", "7prop", "box1", "vip", "new" })
        {
            Player.Click(UI + "fmShop/grid/" + item);
            Player.Wait(0.1f);
            Assert.Equal(Failed, Message());
            Assert.True(Shown(UI + "fmShop/grid/" + item));
        }
        Assert.Equal(save, File.ReadAllText(Path.Combine(data, "redSurvive")));
    }

    // Paid: each shop item applied and saved; box2 needs box1; bought-out rows hidden and the row sized; Back.
    [Fact]
    public void ShopPurchasesAreAppliedSavedAndBoughtOutRowsHidden()
    {
        Play.Menu();
        // Every order from here on is answered as paid; Play.Menu sets paid back to false at the
        // start of each test.
        AndroidJavaObject.paid = true;
        Player.Click(UI + "fmStart/shop");
        string grid = UI + "fmShop/grid/";
        // The grid's width follows the count n of shown items as n * 145 + (n - 1) * 40: all eight
        // give 1440, the four left at the end give 700.
        Assert.Equal(8 * 145 + 7 * 40, ((RectTransform)GameObject.Find(grid.TrimEnd('/')).transform).sizeDelta.x);
        // box2 before box1 is refused, and the saved slot count stays at 3.
        Player.Click(grid + "box2");
        Assert.Equal("请先扩充第四个背包", Message());
        Assert.Equal(3, Saved()["validPropNum"].AsInt);
        string[] items = { "5hp", "18hp", "box1", "box2", "vip", "new" };
        // Expected save after each purchase in turn: lifeAdd 5, then 23 (5 + 18), then 33 after
        // the pack's 10; validPropNum 3, then 4 after box1 and 5 after box2. Only the two HP items
        // stay listed once bought.
        int[] life = { 5, 23, 23, 23, 23, 33 }, slots = { 3, 3, 4, 5, 5, 5 };
        for (int i = 0; i < items.Length; i++)
        {
            Player.Click(grid + items[i]);
            Player.Wait(0.1f);
            Assert.Equal("购买成功", Message());
            JSONNode js = Saved();
            Assert.Equal(life[i], js["lifeAdd"].AsInt);
            Assert.Equal(slots[i], js["validPropNum"].AsInt);
            Assert.Equal(i >= 4, js["vip"].AsBool);
            Assert.Equal(i < 5, js["newPlayer"].AsBool);
            Assert.Equal(i < 2, Shown(grid + items[i]));
        }
        // After these purchases the five prop slots in the save hold 8 props in all.
        Assert.Equal(8, Enumerable.Range(0, 5).Sum(k => Saved()["props"][k]["num"].AsInt));
        Player.Click(UI + "fmShop/back");
        // The bought new-player pack also takes its button off the start menu.
        Assert.True(Shown(UI + "fmStart") && !Shown(UI + "fmStart/new"));
        Player.Click(UI + "fmStart/shop");
        // On reopening, only the repeatable items remain, in grid order.
        Assert.Equal(new[] { "5hp", "18hp", "3prop", "7prop" }, new[] { "5hp", "18hp", "3prop", "7prop", "box1", "box2", "vip", "new" }.Where(s => Shown(grid + s)));
        Assert.Equal(4 * 145 + 3 * 40, ((RectTransform)GameObject.Find(grid.TrimEnd('/')).transform).sizeDelta.x);
    }

    // Paid: the start menu's new-player pack (confirm, then payment) makes a VIP, whose Start opens the level select.
    [Fact]
    public void PaidNewPlayerPackFromTheStartMenuMakesAVipWhoseStartOpensTheLevelSelect()
    {
        Play.Menu();
        AndroidJavaObject.paid = true;
        Player.Click(UI + "fmStart/new");
        Player.Click(UI + "fmConfirm/form/ok");
        Player.Wait(0.1f);
        Assert.Equal("购买成功", Message());
        Assert.False(Shown(UI + "fmStart/new"));
        JSONNode js = Saved();
        Assert.True(js["vip"].AsBool && !js["newPlayer"].AsBool);
        Assert.Equal(10, js["lifeAdd"].AsInt);
        Player.Click(UI + "fmStart/start");
        // As a VIP, Start opens fmGLevel while CmdStart stays, instead of the loading screen a new
        // player gets.
        Assert.True(Shown(UI + "fmGLevel") && Shown("CmdStart"));
    }

    // Random props add to the slot already holding that prop, else fill a free slot, only within the valid slots.
    [Theory]
    [InlineData("3prop", 3)]
    [InlineData("7prop", 7)]
    public void RandomPropsFillFreeSlotsWithinTheValidOnes(string item, int n)
    {
        Play.Menu();
        AndroidJavaObject.paid = true;
        // Slot 0 is set in memory before buying; the purchase saves it, so the file shows id 5
        // holding its 2 plus whatever the new props add.
        MngData.mcsPlayer.arrProp[0] = new MdlProp { id = 5, num = 2 };
        Player.Click(UI + "fmStart/shop");
        Player.Click(UI + "fmShop/grid/" + item);
        Player.Wait(0.1f);
        JSONNode props = Saved()["props"];
        // Ids of the non-empty slots among the first three, the valid slots for this player.
        int[] ids = Enumerable.Range(0, 3).Where(k => props[k]["num"].AsInt > 0).Select(k => props[k]["id"].AsInt).ToArray();
        Assert.Equal(5, props[0]["id"].AsInt);
        // With 7prop the first three slots hold 2 + 7 = 9 props; no id is in two slots, each is
        // one of the seven allowed, and slots 3 and 4 stay empty.
        Assert.Equal(2 + n, Enumerable.Range(0, 3).Sum(k => props[k]["num"].AsInt));
        Assert.Equal(ids.Length, ids.Distinct().Count());
        Assert.All(ids, id => Assert.Contains(id, new[] { 3, 5, 7, 8, 10, 11, 12 }));
        Assert.Equal(0, props[3]["num"].AsInt + props[4]["num"].AsInt);
    }
}
