// The host: does the Unity player's part. Builds the scenes (engine scenes are not written), runs frames,
// hands in touches, clicks and keys, and prints what is on screen.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Player
{
    /// <summary>
    /// Each simulated frame advances time by this many seconds, so Wait(1) runs about 30 frames.
    /// </summary>
    public const float FrameTime = 1f / 30;

    // A fresh start: the save in dataDir (when given), then scene "logo".
    public static void Start(string dataDir)
    {
        Engine.Reset();
        if (dataDir != null)
            Application.persistentDataPath = dataDir;
        // Stored so a level load requested during a frame is rebuilt here: Engine.Frame clears the
        // scene at its end and passes the level name back to BuildScene.
        Application.sceneBuilder = BuildScene;
        BuildScene("logo");
    }

    /// <summary>
    /// Only "logo" and "main" build anything; any other name leaves the cleared scene empty.
    /// </summary>
    public static void BuildScene(string name)
    {
        if (name == "logo")
        {
            GameObject canvas = new GameObject("logo");
            CmdLogo logo = canvas.AddComponent<CmdLogo>();
            logo.imgLogo2 = AddImage(canvas, "logo2", Color.white);
            logo.imgLogo1 = AddImage(canvas, "logo1", Color.white);
            logo.imgShade = AddImage(canvas, "shade", Color.black);
        }
        else if (name == "main")
        {
            new GameObject("God").AddComponent<CGod>();
            // AddComponent has already run CGod's Awake and OnEnable before curCmd is assigned
            // here.
            CGod.Core.curCmd = BaseUtils.LoadGameObject("Cmds/CmdStart");
        }
    }

    static Image AddImage(GameObject parent, string name, Color color)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        Image im = go.AddComponent<Image>();
        im.color = color;
        return im;
    }

    public static void Wait(float seconds)
    {
        // The small tolerance keeps float build-up from adding a frame: Wait(0.1f) stops after
        // three frames instead of running a fourth. Quitting ends the wait early.
        for (float t = 0; t < seconds - 1e-4f && !Application.isQuitting; t += FrameTime)
            Engine.Frame(FrameTime);
    }

    public static void Touch(float x, float y) { Drag(x, y, x, y); }

    public static void Drag(float x1, float y1, float x2, float y2)
    {
        // Began and Ended each get a frame of their own, so scripts reading input see both phases.
        Input.SetTouch(new Vector2(x1, y1), TouchPhase.Began);
        Engine.Frame(FrameTime);
        Input.SetTouch(new Vector2(x2, y2), TouchPhase.Ended);
        Engine.Frame(FrameTime);
    }

    public static void Key(string name)
    {
        Input.SetKey(name);
        Engine.Frame(FrameTime);
    }

    // The Button at that path (root name first): its onClick, as a tap on it does.
    public static bool Click(string path)
    {
        GameObject go = GameObject.Find(path);
        Button b = go == null ? null : go.GetComponent<Button>();
        // A disabled or non-interactable button counts as absent: nothing is invoked, no frame
        // runs, and false comes back.
        if (b == null || !b.enabled || !b.interactable)
        {
            Console.WriteLine("no button to click: " + path);
            return false;
        }
        b.onClick.Invoke();
        Engine.Frame(FrameTime);
        return true;
    }

    public static bool Press(string path, bool down)
    {
        GameObject go = GameObject.Find(path);
        if (go == null)
        {
            Console.WriteLine("nothing to press: " + path);
            return false;
        }
        // A frame still runs, and true is returned, when the object has neither handler.
        IPointerDownHandler d = go.GetComponent<IPointerDownHandler>();
        IPointerUpHandler u = go.GetComponent<IPointerUpHandler>();
        if (down && d != null)
            d.OnPointerDown(new PointerEventData());
        if (!down && u != null)
            u.OnPointerUp(new PointerEventData());
        Engine.Frame(FrameTime);
        return true;
    }

    public static void Show(string path)
    {
        // With a null path every root is printed; a path that finds no active object prints a note
        // instead.
        GameObject go = path == null ? null : GameObject.Find(path);
        if (path != null && go == null)
        {
            Console.WriteLine("nothing shown at " + path);
            return;
        }
        foreach (GameObject root in go != null ? new[] { go } : Engine.Roots.ToArray())
            Show(root.transform, 0);
    }

    static void Show(Transform t, int depth)
    {
        // An inactive object is skipped together with all its children.
        if (!t.gameObject.activeInHierarchy)
            return;
        Text text = t.GetComponent<Text>();
        // Indented two spaces per depth: name, world position and, for a Text, its text in quotes.
        Console.WriteLine("{0}{1} {2}{3}", new string(' ', depth * 2), t.gameObject.name, t.position,
            text == null ? "" : " \"" + text.text + "\"");
        for (int i = 0; i < t.childCount; i++)
            Show(t.GetChild(i), depth + 1);
    }
}
