/*
 * Value types and enums shared by gameplay code: level setup with its prop list, grid positions
 * for targets, nets and tiles, game states, delayed and repeating callback entries, and modes for
 * an exceeded pool.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;
using Prime31.ZestKit;

#pragma warning disable 0162

#region structs

/// <summary>
/// A copy of this struct shares arrProp with the original, since arrays are references.
/// </summary>
public struct MdlData
{
    public int mcnStageID;
    public bool oeNewPlayer;
    public bool oeVIP;
    public int mcnValidPropNum; //有效道具的数量
    public int mcnLifeAdd;
    public MdlProp[] arrProp;
}

public struct MdlProp
{
    public int id;
    public int num;
}

public struct MdlTarget
{
    public int twd;     //目标范围
    public int tx;
    public int ty;
}

public struct MdlNet
{
    public int tx;
    public int ty;
    /// <summary>
    /// Copying the struct keeps pointing at the same scene object.
    /// </summary>
    public GameObject en;
    public int num;
}

public struct STile
{
    public int tx;
    public int ty;
    public GameObject go;
}

public enum ESM
{
    none,
    start,
    game,
    pause,
    coff,
    noMove,
}

public struct SActionNode
{
    public int id;
    public float delay;
    public Action fn;
}

public struct SLoopNode
{
    public int id;
    public float delay;
    public float tm;
    public float interval;
    public Action fn;
}

[Serializable]
public enum PoolExceededMode
{
    Ignore,
    StopSpawning,
    ReUse,
}

#endregion
