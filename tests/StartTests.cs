using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstStartWritesTheEncryptedSaveAndEscapeQuits()
    {
        string data = Play.Menu();
        string saved = File.ReadAllText(Path.Combine(data, "redSurvive"));
        // The file is not plain JSON: no key name shows in its text.
        Assert.DoesNotContain("stageID", saved);
        // Decrypted, the save equals the template player data as SimpleJSON reprints it.
        Assert.Equal(SimpleJSON.JSON.Parse(Resources.Load<TextAsset>("Template/player").text).ToString(),
            Encryption.DecryptDES(saved, PlayerPrefs.GetString("key")));
        Transform pool = GameObject.Find("music").transform;
        // Exactly one music source plays, and it is the looping start music.
        AudioSource music = Enumerable.Range(0, pool.childCount).Select(i => pool.GetChild(i).GetComponent<AudioSource>()).Single(a => a.gameObject.activeSelf && a.isPlaying);
        Assert.True(music.clip.name == "start" && music.loop);
        Player.Key("escape");
        Assert.True(Application.isQuitting);
    }

    // Level 1 won (the tutorial: take the blink prop, blink past the wall, walk into the house), then a second start
    // reads the save back under the same key: stage 1, and (made VIP) the level select shows level 2 open, level 1's stars.
    [Fact]
    public void SecondStartReadsBackTheSavedStageAndStars()
    {
        Play.Level(1);
        // Read now, because the second start must find the same folder and key.
        string data = Application.persistentDataPath, key = PlayerPrefs.GetString("key");
        // Walk to the blink prop at (2,3), blink from slot 1 past the wall onto (4,3), then take
        // two steps right into the house.
        Play.TouchTile(3, 3);
        Player.Wait(1f);
        Player.Click("CmdGame/UI/fmGame/comProp/1/goProp");
        Play.TouchTile(4, 3);
        Player.Wait(0.5f);
        for (int i = 0; i < 2; i++)
        {
            Play.TouchTile(7, 3);
            Player.Wait(0.5f);
        }
        Player.Wait(2f);
        Assert.True(GameObject.Find("CmdGame/UI/fmSuc") != null);

        MngData.mcsPlayer = default(MdlData); // a new run: nothing kept but the files
        Play.Menu(data);
        // The key is kept, not made anew, so the old save still decrypts.
        Assert.Equal(key, PlayerPrefs.GetString("key"));
        Assert.Equal(1, MngData.mcsPlayer.mcnStageID);
        // VIP is bought so that Start opens the level select.
        AndroidJavaObject.paid = true;
        Player.Click("CmdStart/UI/fmStart/shop");
        Player.Click("CmdStart/UI/fmShop/grid/vip");
        Player.Wait(0.1f);
        Player.Click("CmdStart/UI/fmShop/back");
        Player.Click("CmdStart/UI/fmStart/start");
        string lv = "CmdStart/UI/fmGLevel/sv/grid/page1/lv";
        // With stage 1 saved, levels 1 and 2 are open, and level 1 shows all three stars.
        Assert.Equal(new[] { true, true, false }, new[] { 1, 2, 3 }.Select(i => GameObject.Find(lv + i).GetComponent<Button>().interactable));
        Assert.Equal(3, new[] { 1, 2, 3 }.Count(s => GameObject.Find(lv + "1/cnt/s" + s) != null));
    }
}
