/*
 * An enemy tile extended with facing, hit points, score, action and damage callbacks, and state
 * for net and sheet effects.
 */
using UnityEngine;
using System;

public class MdlEnemy : MdlTile
{
    /// <summary>
    /// 方向
    /// </summary>
    public int twd;

    public int hp;

    public int score;

    public Transform tr;

    public Action<MdlEnemy> funAct;

    public Action<MdlEnemy> funGetDamage;

    public sbyte resBt;

    public GameObject resGo;

    public MdlTile resTile;

    public GameObject goBuffNet;

    public GameObject goBuffSheet;

    public bool isSheet;

    public bool isNetted;

    public MdlNet xNet;
}
