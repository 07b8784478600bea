/*
 * Runs the player's weapon for both ranged and melee attacks. ShootBullet compares a magazine
 * counter with BulletCount, builds a spawn delegate for the current bullet_type with
 * SelectShootType and runs it, then plays the Shoot animation, shakes the camera and, while the
 * player is airborne, pushes the player back against the shot. When the counter reaches
 * BulletCount it flags Reloading and plays "Reload"; SetNowBulletCount is how the counter is
 * lowered again. PhysicsAttack damages every Health within a circle at PhysicsAttackPos, taking
 * the hit direction from how that point moved since the previous call, which it records in
 * BeforePoint. Spawned objects come from GameCenter.GetObject and are passed back through
 * PutObject with a delay value.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class Gun : MonoBehaviour
{
    private Animator MyAnimator;

    public GameObject Bullet; //子弹预设

    public Transform HandHoldPos; //手柄的位置

    public Transform ShootPos; //射击的位置

    public Transform PhysicsAttackPos; //刺的位置

    /// <summary>
    /// 攻击CD
    /// </summary>
    [Tooltip("攻击CD")] public float AttackCD = 1;

    public int BulletCount = 2; //弹匣容量

    public BulletType bullet_type;

    public GameObject TrailFx;

    public float BulletSpeedAdditive;
    /// <summary>
    /// Stored negative like Damage; PhysicsAttack passes MeleeDamage / 20 plus AdditiveMeleeDamage,
    /// so the default -30 contributes -1.5 per hit.
    /// </summary>
    private float MeleeDamage = -30;
    /// <summary>
    /// Shots fired from the current magazine; ShootBullet increments it, and in this class only
    /// SetNowBulletCount lowers it.
    /// </summary>
    private int nowbulletcount=0;

    public float MeleeValue=0;

    /// <summary>
    /// Position of PhysicsAttackPos at the end of the previous PhysicsAttack; Vector3.zero means no
    /// position has been recorded yet.
    /// </summary>
    public Vector3 BeforePoint = Vector3.zero; //之前的坐标

    private void Start()
    {
        MyAnimator = GetComponent<Animator>();
    }

    public void SetAttackCD(float AttackCD)
    {
        this.AttackCD = AttackCD;
    }
    /// <summary>
    /// Written by the shot delegates and read afterwards by ShootBullet for the air recoil, so the
    /// recoil uses whatever direction the last delegate left here.
    /// </summary>
    private Vector2 shootdirection;
    public bool Reloading;

    public float Damage=-10;
    public float AttackStrenth=10;
    public float BulletThrough=0.5f;

    public float AdditiveMeleeDamage=0;
    public void ShowPrepareLight()
    {
        
            // Fetches "RepareOk" by name at the melee point and passes it to PutObject with 3, the
            // same pattern the bullets use.
            GameObject s = GameCenter.instance.GetObject("RepareOk",
                PhysicsAttackPos.position, Quaternion.identity);
            GameCenter.instance.PutObject(s,3);
        
    }
    /// <summary>
    /// 远程的射击方法
    /// </summary>
    public void ShootBullet()
    {
        // With BulletCount 2, the first and second calls fire and the third goes to the reload
        // branch without shooting.
        if (nowbulletcount < BulletCount)
        {
            // The delegate must run before the recoil below, because it is what sets
            // shootdirection.
            SelectShootType(bullet_type).Invoke();
            // AttackCD is handed to the animator, and Play from normalized time 0 restarts the
            // Shoot state on every shot even if it is still playing.
            MyAnimator.SetFloat("AttackCD", AttackCD);
            MyAnimator.Play("Shoot", 0, 0);
            GameCenter.instance.CameraShake.Shake(0);
MyTools.Lagframe(0.1f,0.9f);
// Air recoil applies only while the player is in the air and has had fewer than two pushes, adding
// a force of 4600 opposite the shot.
if (GameCenter.instance.Player.IsSky&&GameCenter.instance.Player.SkyShootForceTimes<2)
{
    GameCenter.instance.Player.Myrigidbody2d.AddForce(-shootdirection*4600);
    GameCenter.instance.Player.SkyShootForceTimes++;
}


            nowbulletcount = nowbulletcount + 1;
        }
        else
        {
            // The magazine is not refilled here; the counter keeps its value until
            // SetNowBulletCount is called.
            Reloading = true;
            this.PlayAnimation("Reload");
        }
    }

    public void SetReloading(bool value)
    {
        Reloading = value;
    }
    
    

    /// <summary>
    /// 播放动画的函数
    /// </summary>
    /// <param name="AnimationName"></param>
    public void PlayAnimation(string AnimationName)
    {
        MyAnimator.Play(AnimationName);
    }

    /// <summary>
    /// 设置弹药的数量
    /// </summary>
    /// <param name="i"></param>
    public void SetNowBulletCount(int i)
    {
        nowbulletcount = i;
    }


    /// <summary>
    /// 切换枪的类型
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    UnityEngine.Events.UnityAction SelectShootType(BulletType type)
    {
        UnityEngine.Events.UnityAction action;
        // Any other type yields an empty delegate, so ShootBullet still animates and counts the
        // shot without spawning a bullet.
        switch (type)
        {
            case (BulletType.直线):
                action = delegate
                {
                    // Direction runs from the grip to the muzzle, so it follows the gun's
                    // rotation; single bullets always get speed 100.
                    shootdirection = (ShootPos.position - HandHoldPos.position).normalized;
                    GameObject s = GameCenter.instance.GetObject(Bullet, ShootPos.transform.position, ShootPos.transform.rotation);

                    s.GetComponent<Bullet>().
                        Init(shootdirection,100,Damage,AttackStrenth);
                    GameCenter.instance.PutObject(s, 3);
                };
                break;
            case (BulletType.散弹):
                action = delegate
                {
                    shootdirection =(ShootPos.position - HandHoldPos.position).normalized;
                    // Starts 9 degrees clockwise of the aim; after each pellet the direction turns
                    // 1 degree for pellets 0-2 and 6-7 and 3 degrees for 3-5, giving pellets at
                    // -9, -8, -7, -6, -3, 0, 3 and 4 degrees and leaving +5 for the recoil.
                    shootdirection= Quaternion.AngleAxis(-9, Vector3.forward) * shootdirection;
                    
                    for (int i = 0; i < 8; i++)
                {
                    GameObject s = GameCenter.instance.GetObject(Bullet, ShootPos.transform.position, ShootPos.transform.rotation);
                    
                    // Outer pellets get an integer speed of 70 to 89 and middle pellets 90 to 99,
                    // since the integer Range excludes its maximum; BulletSpeedAdditive is added
                    // to both.
                    if (i <= 2||i>=6)
                    {

                        s.GetComponent<Bullet>().Init(shootdirection, Random.Range(70, 90)+BulletSpeedAdditive, Damage,AttackStrenth,BulletThrough,0.15f);
                        shootdirection = Quaternion.AngleAxis(1, Vector3.forward) * shootdirection;
                    }
                    else
                    {
                        s.GetComponent<Bullet>().Init(shootdirection, Random.Range(90, 100) + BulletSpeedAdditive, Damage, AttackStrenth,BulletThrough,0.15f);
                        shootdirection = Quaternion.AngleAxis(3, Vector3.forward) * shootdirection;
                    }
                    // Pellets are passed back with 0.5 rather than the 3 used for single bullets.
                    GameCenter.instance.PutObject(s, 0.5f);

                }

                };
                break;
            default:
                action = delegate { };
                break;
        }

        return action;
    }



    public void PlaySound(string soundname)
    {
        MasterAudio.PlaySound3DAtVector3(soundname,transform.position);
    }
    public void SetMeleeDamage(float value)
    {
        MeleeDamage = value;
    }
    
    public void PhysicsAttack()
    {
        
            {
                // Only colliders on layers 7 and 10 within 1.1 units count, the same radius that
                // OnDrawGizmos draws.
                get =
                    Physics2D.OverlapCircleAll(PhysicsAttackPos.position, 1.1f,
                        1 << 7 | 1 << 10);
                // On the first call there is no previous point, so the direction below is the zero
                // vector.
                if (BeforePoint == Vector3.zero)
                {
                    BeforePoint = PhysicsAttackPos.position;
                }


                // Hit direction is how the melee point moved between consecutive calls,
                // normalized.
                Vector3 direction = (PhysicsAttackPos.position - BeforePoint).normalized;

                for (int i = 0; i < get.Length; i++)
                {
                    // Each collider with a Health gets its own damage, effect and camera shake, so
                    // one swing over several colliders shakes several times.
                    if (get[i].GetComponent<Health>())
                    {
                        get[i].GetComponent<Health>().Dodelta(MeleeDamage / 20f + AdditiveMeleeDamage, direction,get[i].transform.position,HitType.Melee);
var s=    GameCenter.instance.GetObject(GameCenter.instance.AllPrefabs["FightActionFx"],PhysicsAttackPos.position,Quaternion.identity);
GameCenter.instance.PutObject(s,2);
GameCenter.instance.CameraShake.Shake(0);

                    }

                }
            }
        
    
        // Recorded after the hits so the next call measures movement from here.
        BeforePoint = PhysicsAttackPos.position;
    }
    Collider2D[] get;
    private void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(PhysicsAttackPos.position, 1.1f);
    }
}
