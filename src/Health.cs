/*
 * Keeps an object's health, which is reset to its maximum in Start and on every enable, and
 * applies hits as signed additions. The death event and sound fire once when health first reaches
 * zero or below, and the flag is reset on enable so pooled objects can die again. The God flag
 * makes both Dodelta overloads leave health unchanged.
 */
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Events;
using DarkTonic.MasterAudio;

public class Health : MonoBehaviour
{
    [SoundGroupAttribute] public string DieSound;
    [SoundGroupAttribute] public string GetAttackSound;

    [SerializeField]
    float maxhealth = 1;
    public float GetMaxHealth => maxhealth;
    /// <summary>
    /// 受击伤害值很大的话，得到的结果就是小于0
    /// </summary>
    [Header("基础数据")]
    [SerializeField] float currenthealth;
    /// <summary>
    /// 获得和设定生命值
    /// </summary>
    public float CurrentHealth
    {
        get { return currenthealth; }
        // Any write at or below zero fires OnDie once. Health is not clamped, so later writes can
        // push it further below zero.
        set
        {
            currenthealth = value;
            if (currenthealth <= 0 && isdie == false) { isdie = true; OnDie.Invoke(); MasterAudio.PlaySound(DieSound); };
        }
    }
    //死亡状态
    [SerializeField] bool isdie = false;
    public bool God = false;
    public bool 免疫子弹 = false;
    public Vector2 EndHitDirection;
    public Vector2 EndHitPoint;
    public float EndDamage;
    public HitType hittype;

    /// <summary>
    /// 如果生命值小于0 返回true
    /// </summary>
    /// <returns></returns>
    public bool Die()
    {
        return CurrentHealth <= 0;
    }
    /// <summary>
    /// 生命值大于0，返回true
    /// </summary>
    /// <returns></returns>
    public bool Alive()
    {
        return CurrentHealth > 0;
    }
    /// <summary>
    /// 设定最大值
    /// </summary>
    private void Start()
    {
        currenthealth = maxhealth;
    }
    /// <summary>
    /// Pooled objects are re-enabled rather than recreated, so the death flag and health must reset
    /// here.
    /// </summary>
    private void OnEnable()
    {
        currenthealth = maxhealth;
        isdie = false;
    }

    [Header("回调函数")]
    /// <summary>
    /// 出现死亡后 调用的事件 时间可以在其他脚本中按需写方法
    /// 比如说 会修改 CurrentHealth 初始化吧，或者添加操作吧
    /// </summary>
    public UnityEvent OnDie = new UnityEvent();
    public UnityEvent OnGetAttack = new UnityEvent();
    /// <summary>
    /// 受击判定
    /// </summary>
    /// <param name="Damage">受击伤害</param>
    /// <param name="direction">方向</param>
    /// <param name="HitPoint">打击点</param>
    /// <param name="hitType">打击类型</param>
    /// <returns>返回处理后的血量值</returns>
    public float Dodelta(float Damage, Vector2 direction, Vector2 HitPoint, HitType hitType = HitType.Shoot)
    {
        if (God == false)
        {
            EndDamage = Damage;
            hittype = hitType;
            EndHitPoint = HitPoint;
            EndHitDirection = direction;
            CurrentHealth += Damage;
            OnGetAttack.Invoke();
            MasterAudio.PlaySound(GetAttackSound);
        }
        return CurrentHealth;
    }
    /// <summary>
    /// 傻瓜版受击判定
    /// </summary>
    /// <param name="Damage"></param>
    /// <returns>返回处理后的血量</returns>
    public float Dodelta(float Damage)
    {
        if (God == false)
        {
            CurrentHealth += Damage;
            OnGetAttack.Invoke();
            MasterAudio.PlaySound(GetAttackSound);
        }
        return CurrentHealth;
    }
}
