using UnityEngine;

/// <summary>
/// 通用工具
/// </summary>
public static class MyTools
{
    /// <summary>
    /// 从偏移后的位置发射一条2D射线
    /// </summary>
    /// <param name="position">起点</param>
    /// <param name="offset">偏移</param>
    /// <param name="direction">方向</param>
    /// <param name="distance">距离</param>
    /// <param name="layerMask">图层</param>
    /// <returns>碰撞信息</returns>
    public static RaycastHit2D CreateOffsetRaycast2D(Vector2 position, Vector2 offset, Vector2 direction, float distance, int layerMask)
    {
        return Physics2D.Raycast(position + offset, direction, distance, layerMask);
    }

    /// <summary>
    /// 带调试颜色的射线（颜色只用于编辑器里画线）
    /// </summary>
    public static RaycastHit2D CreateOffsetRaycast2D(Vector2 position, Vector2 offset, Vector2 direction, float distance, int layerMask, Color hitColor, Color missColor)
    {
        return CreateOffsetRaycast2D(position, offset, direction, distance, layerMask);
    }

    /// <summary>
    /// 绝对值
    /// </summary>
    public static float GetAbs(float value)
    {
        return Mathf.Abs(value);
    }

    /// <summary>
    /// 子弹时间
    /// </summary>
    /// <param name="time">持续时间</param>
    /// <param name="frame">帧速率</param>
    public static void Lagframe(float time, float frame)
    {
        GameCenter.instance.Lagframe(time, frame);
    }
}
