using UnityEngine;

public class MdlHero
{

    /// <summary>
    /// 方向
    /// </summary>
    public int twd;

    /// <summary>
    /// tx
    /// </summary>
    public int tx;

    /// <summary>
    /// ty
    /// </summary>
    public int ty;
}
