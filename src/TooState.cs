using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 可破坏物体的一个状态
/// </summary>
[System.Serializable]
public class TooState
{
    /// <summary>生命值比例达到这个值时使用这个状态</summary>
    public float Healthpercent;
    public Sprite sprite;
    public UnityEvent Action = new UnityEvent();
}
