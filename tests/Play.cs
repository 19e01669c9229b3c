// Drives the game as the host does: a fresh save folder, the scenes, frames, touches and clicks.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
    // A new player (or the one saved in data): the logos, then the start menu.
    public static string Menu(string data = null)
    {
        // Payments are refused again at every start, so a test that needs them sets paid after
        // this call.
        AndroidJavaObject.paid = false;
        data = data ?? Path.Combine(Path.GetTempPath(), "redSurvive-" + Guid.NewGuid().ToString("N"));
        Player.Start(data);
        // 11.5 s covers both logos until the start menu is up.
        Player.Wait(11.5f);
        return data;
    }

    // Level cp opened as the level select opens it, after the camera intro.
    public static CmdGame Level(int cp)
    {
        Menu();
        // curCp is set before CmdGame loads so that the new scene opens this level. The 3.5 s wait
        // covers the camera intro.
        CGod.Core.curCp = cp;
        UnityEngine.Object.Destroy(CGod.Core.curCmd);
        CGod.Core.curCmd = BaseUtils.LoadGameObject("Cmds/CmdGame");
        Player.Wait(3.5f);
        return CmdGame.Core;
    }

    // The screen point of a tile's centre, through the game's camera.
    public static Vector2 Screen(float tx, float ty)
    {
        // Tile (tx, ty) lies tx along world x and ty along -z from tile (0,0). The viewport point
        // is then scaled to pixels.
        Vector3 v = Camera.main.WorldToViewportPoint(Utils.GetPosByTPos(0, 0) + new Vector3(tx, 0, -ty));
        return new Vector2(v.x * UnityEngine.Screen.width, v.y * UnityEngine.Screen.height);
    }

    public static void TouchTile(float tx, float ty)
    {
        Vector2 p = Screen(tx, ty);
        Player.Touch(p.x, p.y);
    }

    // One hero step (1 up, 2 down, 3 left, 4 right): a touch two tiles away that way, then the turn.
    public static void Step(int twd)
    {
        int tx, ty;
        CmdGame.Core.mngHero.GetTPos(out tx, out ty);
        // Tile y grows downward, so up is -2.
        TouchTile(tx + (twd == 3 ? -2 : twd == 4 ? 2 : 0), ty + (twd == 1 ? -2 : twd == 2 ? 2 : 0));
        Player.Wait(1f);
    }

    public static int[] Hero()
    {
        int tx, ty;
        CmdGame.Core.mngHero.GetTPos(out tx, out ty);
        return new[] { tx, ty };
    }

    public static string Text(string path)
    {
        return GameObject.Find(path).GetComponent<UnityEngine.UI.Text>().text;
    }
}
