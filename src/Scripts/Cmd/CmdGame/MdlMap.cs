using UnityEngine;

public class MdlMap
{

    /// <summary>
    /// 英雄相关
    /// </summary>
    public MdlHero hero;

    /// <summary>
    /// 目标
    /// </summary>
    public MdlTarget target;

    /// <summary>
    /// 地面数据
    /// </summary>
    public int[][] ground;

    /// <summary>
    /// 地图数据
    /// </summary>
    public int[][] map;

    /// <summary>
    /// 地图上物体的信息
    /// </summary>
    public MdlTile[][] tiles;

    public MdlEnemy[] enemy;
}
