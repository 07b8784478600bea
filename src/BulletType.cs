/// <summary>
/// 子弹类型
/// </summary>
public enum BulletType
{
    直线,
    散弹
}
