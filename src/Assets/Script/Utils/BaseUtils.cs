/*
 * Static helpers that load assets from Resources and drive Animator integer parameters. Every
 * prefab overload goes through the single-argument LoadGameObject, which instantiates the prefab
 * and trims the clone suffix, then reparents the object and optionally resets its transform. The
 * coroutine at the end runs a callback after a set number of frames.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

public class BaseUtils
{
    /*加载<预制物体>
     * 
     * 例如：LoadGameObject("Prefabs/Tank");
     * 在Resources下面创建名为Prefabs的文件夹，里面存放需要加载的预制物体
     * */
    public static GameObject LoadGameObject(string path)
    {
        UnityEngine.Object pf = Resources.Load(path);
        if (pf == null)
        {
            Debug.LogError("load resources failed::::" + path);
            return null;
        }
        GameObject tmp = UnityEngine.Object.Instantiate(pf) as GameObject;

        // Instantiate appends "(Clone)", which is 7 characters, so "Tank(Clone)" (length 11) gives
        // end 4 and the name becomes "Tank".
        int end = tmp.name.Length - 7;
        tmp.name = tmp.name.Substring(0, end);
        return tmp;
    }

    //加载的时候连带设置父节点
    public static GameObject LoadGameObject(string path, Transform parent)
    {
        GameObject go = LoadGameObject(path);
        if (go == null)
        {
            return null;
        }
        // SetParent with its default arguments keeps the world transform, so local values change
        // to compensate.
        go.transform.SetParent(parent);
        return go;
    }

    /*加载<预制物体>
    * 
    * 例如：LoadGameObject("Prefabs/Tank", parent, 3);
    * 在Resources下面创建名为Prefabs的文件夹，里面存放需要加载的预制物体
    * 
    * identity按位判断是否要重置
    * 00000001 位置
    * 00000010 缩放
    * 00000011 缩放 位置
    * */
    public static GameObject LoadGameObject(string path, Transform parent, byte identity)
    {
        GameObject go = LoadGameObject(path);
        if (go == null)
        {
            return null;
        }
        go.transform.SetParent(parent);
        // Each bit is tested separately, so identity 3 resets both: 3&1 is 1 (position) and 3&2 is
        // 2 (scale), while 0 resets nothing.
        if ((identity & 1) > 0)
        {
            go.transform.localPosition = Vector3.zero;
        }
        if ((identity & 2) > 0)
        {
            go.transform.localScale = Vector3.one;
        }
        return go;
    }

    //加载窗体
    public static GameObject LoadUI(string path, Transform parent)
    {
        GameObject go = LoadGameObject(path);
        if (go == null)
        {
            return null;
        }
        // After parenting, local position and scale are reset so the window sits at the parent's
        // origin at unit scale.
        RectTransform rt = go.transform as RectTransform;
        rt.SetParent(parent);
        rt.localPosition = Vector3.zero;
        rt.sizeDelta = new Vector2(4, 4);
        rt.localScale = Vector3.one;
        return go;
    }
    /*加载动画控制器 可以用来打开和关闭窗体*/
    public static void SetAnimator(GameObject go, string path)
    {
        Animator am = go.GetComponent<Animator>();
        if (am == null)
        {
            am = go.AddComponent<Animator>();
        }
        RuntimeAnimatorController controller = Resources.Load<RuntimeAnimatorController>(path);
        if (controller == null)
        {
            Debug.LogError("无法在指定的路径下找到动画控制器：" + path);
        }
        // The assignment also runs when loading fails, so a bad path leaves the Animator with no
        // controller.
        am.runtimeAnimatorController = controller;
    }

    /*设置动画的整型参数
     * 
     * sm为状态值，str为参数名，默认为"sm"
     * */
    public static void SetSM(GameObject go, int sm, string str = "sm")
    {
        Animator ar = go.GetComponent<Animator>();
        ar.SetInteger(str, sm);
    }

    //通过子节点mg上的动画设置状态
    public static void SetSM(Transform tr, int sm, string str = "sm")
    {
        // Only a direct child named "mg" is searched; deeper descendants are not found.
        Animator ar = tr.FindChild("mg").GetComponent<Animator>();
        ar.SetInteger(str, sm);
    }

    public static void SetSM(Animator am, int sm, string str = "sm")
    {
        am.SetInteger(str, sm);
    }

    //等待指定帧数之后执行
    public static IEnumerator __DoAfterFrame(int frame, Action fun)
    {
        // The post-decrement yields exactly frame times, so 2 waits two frames, and zero or a
        // negative value calls fun on the first step.
        while (frame-- > 0)
        {
            yield return 1;
        }
        fun();
    }
}
