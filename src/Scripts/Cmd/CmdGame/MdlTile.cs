using UnityEngine;
using System;

public class MdlTile 
{
    /// <summary>
    /// 对应的gameobject 防止optimized null check
    /// </summary>
    public GameObject go;

    /// <summary>
    /// id
    /// </summary>
    public int id;

    /// <summary>
    /// 能否越过该物体
    /// </summary>
    public bool isCrossable;

    /// <summary>
    /// 是否是障碍物
    /// </summary>
    public bool isObs;

    /// <summary>
    /// tx
    /// </summary>
    public int tx;

    /// <summary>
    /// ty
    /// </summary>
    public int ty;

    public Action<MdlTile> fun;

    public static implicit operator bool(MdlTile exists)
    {
        return exists != null;
    }
}
