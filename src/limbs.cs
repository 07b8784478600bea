/*
 * Represents one breakable limb of a Zombie, linked to the zombie through ZombieBodyCenter and to
 * the limbs hanging below it through ChildLinkBodies. Awake, which OnEnable runs again, caches the
 * Rigidbody2D, HingeJoint2D and Health, and hooks GetBulltHit and MyOnDie to the Health events
 * when those have no persistent listeners. A hit spawns a random effect chosen by the Health's hit
 * type. On death this limb and every active limb below it are detached, moved to layer 10 and
 * turned into free physics bodies, and a limb with a DisconnectType reports to the zombie through
 * SetDisconnect with a force taken from the last damage.
 */
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.U2D.Animation;
public class limbs : SpawnBase
{
    public SpriteSkin Skin; //皮肤

    public Transform MyBone; //骨骼

    private Rigidbody2D Myrigidbody2d;
    private HingeJoint2D MyHinge2d;
    private Health Myhealth;
    public List<GameObject> GetHitFxs;
    public List<GameObject> GetHitMeleeFxs;

    public List<GameObject> BreakBodyFxs;

    public List<SpriteSkin> AllChild;

    public List<limbs> ChildLinkBodies;

    public BodyType DisconnectType;
    public Zombie ZombieBodyCenter;

    public float ThroughProbability;
    
    /// <summary>
    /// 设置穿透率
    /// </summary>
    /// <param name="value"></param>
    public void SetThroughProbability(float value)
    {
        ThroughProbability = value;
    }

    /// <summary>
    /// 获得连接函数
    /// </summary>
    /// <returns></returns>
    public HingeJoint2D GetMyHinge2d()
    {
        // Returns the joint cached in Awake, which is null before Awake runs or when the object
        // has no HingeJoint2D.
        if (MyHinge2d != null)
        {
            return MyHinge2d;
        }

        return null;
    }
    /// <summary>
    /// 获得刚体
    /// </summary>
    /// <returns></returns>
    public Rigidbody2D Getrigidbody2d()
    {
        if (Myrigidbody2d != null)
        {
            return Myrigidbody2d;
        }

        return null;
    }



    /// <summary>
    /// 获得组件
    /// </summary>
    private void Awake()
    {
        // The body runs only while Myhealth is unset, so the repeat calls from OnEnable and
        // DisconnectLimbs never add the listeners twice.
        if (Myhealth==null)
        {
        if (Skin==null)
        {
            Skin = GetComponent<SpriteSkin>();
        }
        Myrigidbody2d = GetComponent<Rigidbody2D>();
        MyHinge2d = GetComponent<HingeJoint2D>();
        Myhealth=GetComponent<Health>();
        // Code listeners are added only when the Inspector has no persistent ones, so Inspector
        // wiring replaces them.
        if (Myhealth.OnGetAttack.GetPersistentEventCount() <= 0)
        {
            Myhealth.OnGetAttack.AddListener(delegate { GetBulltHit(); });
        }

        if (Myhealth.OnDie.GetPersistentEventCount() <= 0)
        {
            Myhealth.OnDie.AddListener(delegate { MyOnDie(); });
        }

        }
    }

    /// <summary>
    /// 击退函数
    /// </summary>
    /// <param name="force"></param>
    public void Repel(float force)
    {
        // Only limbs still attached push the zombie back; once MyOnDie detaches a limb, repels
        // through it do nothing.
        if (transform.parent != null)
        {
            if (Myhealth.hittype==HitType.Melee)
            {
                                // Melee adds 2 to the force and other hits add 0.6, both clamped
                                // to 0-100: force 1 gives 3 for melee and 1.6 otherwise.
                                ZombieBodyCenter.Repel(Mathf.Clamp(2 + force,0,100));

                
            }
            else
            {
  ZombieBodyCenter.Repel(Mathf.Clamp(0.6f + force,0,100));

            }
        }
    }
    

    /// <summary>
    /// 获得释放组件
    /// </summary>
    private void OnEnable()
    {
        // Runs the same setup when the object is re-enabled; the guard in Awake keeps it from
        // repeating.
        Awake();
    }


    /// <summary>
    /// 当前被射击
    /// </summary>
    public void GetBulltHit()
    {
        // When GetHitFxs is empty nothing plays, not even the sound, even for melee hits whose
        // effects come from GetHitMeleeFxs; hit types other than Barehand and Melee only play the
        // sound.
        if (GetHitFxs.Count > 0)
        {
            if (Myhealth.hittype == HitType.Barehand)
            {
                // Barehand effects are skipped once CurrentHealth has reached 0.
                if (Myhealth.CurrentHealth > 0)
                {
                    // Rotation is minus the unsigned angle from right to the hit direction, so
                    // both (0,1) and (0,-1) give -90 degrees.
                    GameObject s = GameCenter.instance.GetObject(GetHitFxs[Random.Range(0, GetHitFxs.Count)],
        Myhealth.EndHitPoint, Quaternion.Euler(0, 0,
            -Vector2.Angle(Vector2.right, Myhealth.EndHitDirection.normalized)));
                    GameCenter.instance.PutObject(s, 2);
                }
            }
            else if (Myhealth.hittype == HitType.Melee)
            {
                GameObject s = GameCenter.instance.GetObject(GetHitMeleeFxs[Random.Range(0, GetHitMeleeFxs.Count)],
Myhealth.EndHitPoint, Quaternion.Euler(0, 0,
    -Vector2.Angle(Vector2.right, Myhealth.EndHitDirection.normalized)));
                // The scale before shrinking is passed to PutObject along with the delay.
                Vector3 beforescale = s.transform.localScale;
// Non-lethal melee hits shrink the effect to 20% with a 70% chance; once health is gone it always
// keeps full size.
if (Myhealth.CurrentHealth > 0&&Random.Range(0f,1f)<0.7f)
                {
                    s.transform.localScale *= 0.2f;
                }
                GameCenter.instance.PutObject(s, 2,beforescale);
            }
            MasterAudio.PlaySound3DAtVector3("受击", transform.position);
        }
    }

    /// <summary>
    /// 当前死亡
    /// </summary>
    public void MyOnDie()
    {
        gameObject.layer = 10;
        transform.parent = null;
        if (Skin != null)
        {
            Skin.enabled = false;
        }
        IsShodow = true;
        if (MyHinge2d)
        {
            MyHinge2d.enabled = false;
        }

        foreach (var each in AllChild)
        {
            each.enabled = false;
        }

        
       // Every active limb below this one, at any depth, is released before this limb reports to
       // the zombie.
       DisconnectLimbs(ChildLinkBodies);

        if (DisconnectType != BodyType.NoDisconnect)
        {
            ZombieBodyCenter.hittype = Myhealth.hittype;
            if (Myhealth.hittype == HitType.Melee)
            {
                if (MyHinge2d)
                {
                    GameObject s = GameCenter.instance.GetObject(
                        GetHitMeleeFxs[Random.Range(0, GetHitMeleeFxs.Count)],
                        (Vector2) transform.position + MyHinge2d.anchor,
                        Quaternion.Euler(0, 0,
                            -Vector2.Angle(Vector2.right, Myhealth.EndHitDirection.normalized)));
                    GameCenter.instance.PutObject(s, 2);
                }
// Force is -EndHitDirection times EndDamage clamped to -300..0, times 10: damage -50 along d gives
// d*500, and positive damage gives no force.
ZombieBodyCenter.SetDisconnect(DisconnectType, -Myhealth.EndHitDirection*Mathf.Clamp(Myhealth.EndDamage,-300,0)*10);
            }
            else
            {
                 if (MyHinge2d)
                {
                    GameObject s = GameCenter.instance.GetObject(GetHitFxs[Random.Range(0, GetHitFxs.Count)], (Vector2)transform.position+MyHinge2d.anchor,
                      Quaternion.Euler(0, 0, -Vector2.Angle(Vector2.right, Myhealth.EndHitDirection.normalized)));
                    GameCenter.instance.PutObject(s, 2);
                }
            ZombieBodyCenter.SetDisconnect(DisconnectType, -Myhealth.EndHitDirection*Mathf.Clamp(Myhealth.EndDamage,-300,0)*10);
            }
        }

        // The break effect is parented to this limb so it moves with the falling piece; it is
        // passed back with 10 here and with 4 for child limbs.
        if (BreakBodyFxs.Count > 0)
        {
          
            GameObject s = GameCenter.instance.GetObject(BreakBodyFxs[Random.Range(0, BreakBodyFxs.Count)],
                gameObject.transform.position, Quaternion.identity);
            s.transform.parent = gameObject.transform;
            GameCenter.instance.PutObject(s, 10);
        }

        // There is a 20% chance of the break sound.
        if (Random.Range(0f, 1f) <= 0.2f)
        {
            MasterAudio.PlaySound3DAtVector3("断肢", transform.position);
        }

{
                        // The limb itself is pushed with twice the factor sent to the zombie:
                        // damage -50 along d gives d*1000.
                        Myrigidbody2d.bodyType = RigidbodyType2D.Dynamic;
                    Myrigidbody2d.constraints = RigidbodyConstraints2D.None;
                    if (Myhealth.hittype==HitType.Melee)
                    {
                Myrigidbody2d.AddForce(-Myhealth.EndHitDirection * Mathf.Clamp(Myhealth.EndDamage, -300, 0) * 20);

                    }
                    else
                    {
                Myrigidbody2d.AddForce( -Myhealth.EndHitDirection * Mathf.Clamp(Myhealth.EndDamage, -300, 0) * 20);

                    }
        }
    }

    /// <summary>
    /// Recurses depth-first, so the deepest limbs are released before their parents; an inactive
    /// limb is skipped along with everything under it.
    /// </summary>
    private void DisconnectLimbs(List<limbs> sons)
    {
        foreach (var each in sons)
        {
            if (each.gameObject.activeSelf)
            {
                if (each.ChildLinkBodies!=null)
                {
DisconnectLimbs(each.ChildLinkBodies);
                }
                
                if (BreakBodyFxs.Count > 0)
                {
          
                    GameObject s = GameCenter.instance.GetObject(BreakBodyFxs[Random.Range(0, BreakBodyFxs.Count)],
                        each.transform.position, Quaternion.identity);
                    s.transform.parent = each.transform;
                    GameCenter.instance.PutObject(s, 4);
                }
                
                each.gameObject.layer = 10;
                each.transform.parent = null;
                // each.Awake only does work if that limb has not cached its Health yet.
                if (each.Skin==null)
                {
                    each.Awake();
                }
                if (each.Skin != null)
                {
                    each.Skin.enabled = false;
                }
                each.IsShodow = true;
                                // Child limbs are made dynamic but receive no force; only the limb
                                // that died is pushed.
                                each.Myrigidbody2d.bodyType = RigidbodyType2D.Dynamic;
                            each.Myrigidbody2d.constraints = RigidbodyConstraints2D.None;
            }
        }
    }
}
