/*
 * Moves a projectile one step along FlyDirection each frame and detects hits by comparing raycasts
 * from its current position with raycasts from where it was one step earlier. Init resets the
 * per-shot state, and Update drives BulletMovement until the optional stop time passes. HitAim
 * applies damage, rolls whether the bullet passes through, and keeps the last pierced object in
 * preaim so it is not struck again. BulletDestroy sets Die, which halts movement, and hands the
 * object back to GameCenter.
 */
using UnityEngine;
using MilkShake;
using DarkTonic.MasterAudio;

public class Bullet : MonoBehaviour
{
    /// <summary>
    /// Passed to Health.Dodelta on each hit and halved after every hit, so a bullet that pierces
    /// deals less to each later target.
    /// </summary>
    private float Damage = -1;
    private float AttackStrenth = 10;
    /// <summary>
    /// 击中前一帧
    /// </summary>
    private Vector3 BeforeFremePos = Vector3.zero;
    /// <summary>
    /// 射击特效
    /// </summary>
    public GameObject ShootFx;
    /// <summary>
    /// 飞行方向
    /// </summary>
    public Vector2 FlyDirection;
    /// <summary>
    /// 飞行速度
    /// </summary>
    public float FlySpeed;
    /// <summary>
    /// 面朝方向
    /// </summary>
    private int FaceDirection = 0;
    /// <summary>
    /// Lifetime limit in seconds; -1 means the bullet never stops moving on its own.
    /// </summary>
    private float stoptime;
    /// <summary>
    /// Seconds since Init, advanced every frame even after the bullet stops or dies.
    /// </summary>
    private float runtime;
    private bool IsActive;
    /// <summary>
    /// 是否子弹穿透
    /// </summary>
    private float ThroughProbability = 0f;
    /// <summary>
    /// 击中位置
    /// </summary>
    private Vector2 Hitpos;
    private bool Die = false;

    /// <summary>
    /// 射击距离
    /// </summary>
    public float dis;
    /// <summary>
    /// 当前帧的位置
    /// </summary>
    Vector3 Nowpos;
    /// <summary>
    /// 射线碰撞信息1
    /// </summary>
    RaycastHit2D hitnow;
    /// <summary>
    /// 射线碰撞信息2
    /// </summary>
    RaycastHit2D hitbeforelong;
    RaycastHit2D hitnowlong;

    /// <summary>
    /// Last hit object not on layer 3; cleared by Init and used to skip that object while the
    /// bullet is still inside or past it.
    /// </summary>
    GameObject preaim;

    public void Init(Vector2 diretion, float FlySpeed, float Damage, float AttackStrenth, float ThroughProbability = 0f, float StopTime = -1)
    {
        Hitpos = transform.position;
        IsActive = false;
        this.AttackStrenth = AttackStrenth;
        this.ThroughProbability = ThroughProbability;
        this.Damage = Damage;
        preaim = null;
        runtime = 0;
        FlyDirection = diretion;
        this.FlySpeed = FlySpeed;
        stoptime = StopTime;
        Die = false;

        // Spawns the shot effect rotated by the signed angle from the x axis to the flight
        // direction, e.g. direction (0,1) gives 90 degrees.
        GameCenter.instance.GetObject(ShootFx, transform.position, Quaternion.Euler(0, 0, Vector2.SignedAngle(Vector2.right, FlyDirection)));
    }

    void Update()
    {
        // The exact -1 check matches the Init default; any other negative StopTime stops movement
        // at once, since runtime starts at 0.
        if (stoptime == -1 || (runtime <= stoptime))
        {
            if (!Die)
            {
                BulletMovement();
            }
        }
        runtime += Time.deltaTime;
    }
    /// <summary>
    /// 间接运动
    /// </summary>
    public void BulletMovement()
    {
        Nowpos = transform.position;
        // Estimates last frame's position using this frame's deltaTime, assuming direction and
        // speed were unchanged.
        BeforeFremePos = transform.position - (Vector3)FlyDirection * FlySpeed * Time.deltaTime;

        // The short cast covers exactly this frame's step; the two 100-unit casts let a target
        // crossed between frames still be caught. The mask excludes layers 9 and 6.
        hitnow = MyTools.CreateOffsetRaycast2D(Nowpos, Vector2.zero, FlyDirection, FlySpeed * Time.deltaTime, ~(1 << 9 | 1 << 6), Color.blue, Color.magenta);
        hitnowlong = MyTools.CreateOffsetRaycast2D(Nowpos, Vector2.zero, FlyDirection, 100f, ~(1 << 9 | 1 << 6), Color.blue, Color.magenta);
        hitbeforelong = MyTools.CreateOffsetRaycast2D(BeforeFremePos, Vector2.zero, FlyDirection, 100f, ~(1 << 9 | 1 << 6), Color.blue, Color.magenta);

        // A hit within this step wins; otherwise a collider seen from the earlier position but not
        // matched from the current one means the bullet passed it during the frame.
        if (hitnow.collider != null && hitbeforelong.collider != null)
        {
            HitAim(hitnow);
        }
        else if (hitbeforelong.collider != null && hitnowlong != hitbeforelong)
        {
            HitAim(hitbeforelong);
        }

        // Position still advances after a hit in the same call; only the next Update sees Die.
        transform.position += (Vector3)FlyDirection * FlySpeed * Time.deltaTime;
    }

    public void BulletDestroy()
    {
        Die = true;
        GameCenter.instance.PutObject(gameObject, 0f);
    }

    public void HitAim(RaycastHit2D aim)
    {
        //穿过中的目标不再重复受击
        if (aim.collider.gameObject == preaim)
        {
            return;
        }
        // Combined pass-through chance: bullet 0.2 plus limbs 0.3 gives 0.5, so a roll of 0.7
        // destroys the bullet and 0.4 lets it continue; a sum of 1 or more never destroys it.
        float colideThroughProbability = 0;
        //只有目标有limbs时候有效
        if (aim.collider.GetComponent<limbs>())
        {
            colideThroughProbability = aim.collider.GetComponent<limbs>().ThroughProbability;
        }

        if (Random.Range(0f, 1f) > (ThroughProbability + colideThroughProbability) && aim.collider.gameObject != preaim)
        {
            BulletDestroy();
        }

        // Damage is applied even when the bullet was just destroyed, because BulletDestroy only
        // sets the flag and hands the object to GameCenter.
        aim.collider.GetComponent<Health>()?.Dodelta(Damage, FlyDirection * AttackStrenth, aim.point, HitType.Shoot);
        // E.g. -20, then -10, then -5 for three successive targets.
        Damage /= 2f;
        // Layer 3 hits spawn a spark that is returned after 2 seconds and leave preaim unchanged,
        // so such an object can be hit again; every other hit is recorded in preaim.
        if (aim.collider.gameObject.layer == 3)
        {
            GameObject spark = GameCenter.instance.GetObject("Spark", aim.point, Quaternion.Euler(0, 0, -Vector2.Angle(Vector2.right, FlyDirection.normalized)));
            GameCenter.instance.PutObject(spark, 2f);
        }
        else
        {
            preaim = aim.collider.gameObject;
        }
    }
}
