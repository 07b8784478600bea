using UnityEngine;

/// <summary>
/// 需要动画的UI和它的目标位置
/// </summary>
[System.Serializable]
public class AuiAimpoint
{
    public RectTransform aim;
    public Vector2 Aimpoint;
    /// <summary>动画时长</summary>
    public float Time;
}
