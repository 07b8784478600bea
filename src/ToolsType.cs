/// <summary>
/// 道具类型，从1开始，对应道具的子物体顺序
/// </summary>
public enum ToolsType
{
    伤害提升 = 1,
    穿透几率,
    近战伤害
}
