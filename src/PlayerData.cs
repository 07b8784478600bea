/// <summary>
/// 玩家数据
/// </summary>
public struct PlayerData
{
    /// <summary>弹匣容量</summary>
    public int BulletCount;
    /// <summary>射击CD</summary>
    public float ShootCD;
    /// <summary>枪械伤害</summary>
    public float GunDamage;
    /// <summary>子弹穿透几率</summary>
    public float BulletThrough;
    /// <summary>近战伤害</summary>
    public float MeleeDamage;
    /// <summary>已解锁的最大关卡</summary>
    public int MaxLevel;
    /// <summary>各关卡最高连击</summary>
    public int Leve1_MaxCombo;
    public int Leve2_MaxCombo;
    public int Leve3_MaxCombo;
    public int Leve4_MaxCombo;
    /// <summary>各关卡最快通关时间</summary>
    public float Leve1_MaxTime;
    public float Leve2_MaxTime;
    public float Leve3_MaxTime;
    public float Leve4_MaxTime;
}
