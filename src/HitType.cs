/// <summary>
/// 打击类型
/// </summary>
public enum HitType
{
    Shoot,
    Melee,
    Barehand
}
