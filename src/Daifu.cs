/*
 * Drives the player character. MyUpdate, registered on MyUpdateAction in Awake, reads horizontal
 * input and, while CanControl is true, runs Move, Input_Gesture, AutoFace, JudgeIsFall and
 * AdjustBodyDirection in that order, then probes for ground, records vertical velocity and counts
 * down the rush cooldown. Jump raises the jump counter isjump, which is reset only when IsGround
 * turns true, and Stop freezes walking and facing. Rush and RushBack set layer 8 and
 * invulnerability, which RushOver undoes, and OnEnable copies saved upgrades onto GameCenter's
 * player gun.
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class Daifu : SpawnBase
{
    #region 动画部分
    public Rigidbody2D Myrigidbody2d;
    public CapsuleCollider2D MyCollider2D;
    public Animator Myanimator;
    public Transform HeadPos;
    public bool CanControl = true;
    public float LeftPosOffset;
    public float RightPosOffset;
    [Tooltip("面朝方向")]
    public int FaceDirection = 1;
    public int Input_Direction = 1;
    public int runDirection = 1;
    [Tooltip("鼠标指向")]
    public int MouseDirection = 1;
    public GameObject ColliderObj;
    private bool stop = false;
    public bool isground = false;
    [Tooltip("跳跃强度")]
    public Vector2 JumpStrenth = new Vector2(0, 100);
    public Transform GunPos;
    public Transform BodyBone;
    public Gun HandGun;
    public int SkyShootForceTimes;
    /// <summary>
    /// 跳跃状态
    /// 0=地面
    /// 1=空中
    /// </summary>
    public int isjump;
    /// <summary>
    /// Number of jumps allowed before landing resets isjump; with 1 there is no air jump.
    /// </summary>
    public int MaxJumpCount=1;
    /// <summary>
    /// 是否地面
    /// </summary>
    public bool IsGround { 
        get 
        { return isground; } 
        set  
        {
            if (isground!=value)
            {
                if (value)
                {
                    isjump = 0;
                    SkyShootForceTimes = 0;
                    Myrigidbody2d.velocity = Vector2.zero;
                    Myanimator.Play("Jump_fall_down");
                }
            }
            isground = value; 
        }
    }
    private void Awake()
    {
        // Parents the gun to the hand point at zero offset so it follows GunPos.
        HandGun.transform.parent = GunPos.transform;
        HandGun.transform.localPosition = Vector3.zero;
        NowMoveSpeed = Move_Speed;
        MyCollider2D = GetComponent<CapsuleCollider2D>();
        // MyUpdate runs through the base class's action rather than through Update.
        MyUpdateAction += MyUpdate;
    }

    /// <summary>
    /// 停止移动
    /// </summary>
    public bool Stop
    {
        get
        {
            return stop;
        }
        set
        {
            stop = value;
        }
    }
    /// <summary>
    /// 水平输入
    /// </summary>
    float input_horizontal;
    [Tooltip("移动速度")]
    float NowMoveSpeed;
    public float Move_Speed = 6;
    /// <summary>
    /// 空中状态
    /// 空中不机械移动
    /// </summary>
    public bool IsSky { 
        get 
        {
            if (isjump>0)
            {
                return true;
            }
            return false;
        } 
    }

    /// <summary>
    /// 身体大小
    /// </summary>
    [Tooltip("身体大小")]
    [SerializeField]
    List<Vector3> MyBodySize;

    public bool Shoot = false;
    /// <summary>
    /// The Size setter always keeps this between 1 and 2, e.g. 0.5 becomes 1 and 3 becomes 2.
    /// </summary>
    float size = 1;
    public float Size
    {
        get
        {
            return size;
        }

        set
        {
            size = Mathf.Clamp(value, 1, 2);
           
        }
    }

    public Health myhealth;
    /// <summary>
    /// Seconds left before another rush; MyUpdate counts it down only while CanControl is true.
    /// </summary>
    float nowrushpcd = 0;
    public float AttackCD = 1f;
    public float RushCD = 10f;
    bool run;

    private void MyUpdate()
    {
        input_horizontal = Input.GetAxis("Horizontal");
        // Zero input keeps the current facing; otherwise the sign is used, e.g. -0.3 gives -1.
        Input_Direction= input_horizontal == 0 ? FaceDirection : (int)Mathf.Sign(input_horizontal);
        if (CanControl)
        {
            // Move uses the NowMoveSpeed set by the previous frame's AutoFace, and AutoFace reads
            // the NoMouseangle left by the previous frame's AdjustBodyDirection, so both changes
            // lag one frame.
            Move();
            Input_Gesture();
            AutoFace();
            JudgeIsFall();
            AdjustBodyDirection();
            //重置在空中
            RaycastHit2D groundRayR = MyTools.CreateOffsetRaycast2D(transform.position, new Vector2(LeftPosOffset -.2f, .1f), Vector2.down, 0.5f, 1 << 3, Color.blue, Color.magenta);
            RaycastHit2D groundRayL = MyTools.CreateOffsetRaycast2D(transform.position, new Vector2(RightPosOffset +.2f, .1f), Vector2.down, 0.5f, 1 << 3, Color.blue, Color.magenta);
            // Two 0.5-unit downward casts against layer 3 start 0.1 up and 0.2 outside each side
            // offset; if either touches ground, the player counts as grounded.
            if (groundRayL ||groundRayR)
            {
                IsGround = true;
            }
            else
            {
                if (IsGround)
                {
                    IsGround = false;
                }
            }
            // The newest vertical speed goes first and the list is capped at 100 entries;
            // JudgeIsFall reads the first six.
            prevelocity.Insert(0, Myrigidbody2d.velocity.y);
            if (prevelocity.Count>100)
            {
                prevelocity.RemoveAt(100);
            }
            if (nowrushpcd>0)
            {
                nowrushpcd -= Time.deltaTime;
            }
        }
    }

    public void RushCDOVER()
    {
        // Ends the rush cooldown early.
        nowrushpcd = 0;
    }


    /// <summary>
    /// 自动调节身体方向
    /// </summary>
    private void AdjustBodyDirection()
    {
        Vector3 TransPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0);
        Vector3 MouseworldPos = Camera.main.ScreenToWorldPoint(TransPos);
        // Points the body bone's up axis away from the mouse.
        Vector2 Myangle = BodyBone.transform.position - MouseworldPos;
        BodyBone.transform.up = Myangle;

        Vector2 bodydis = Vector2.right * FaceDirection;//X轴向量
        // Angle from 0 to 180 between the facing axis and the direction to the mouse; facing right
        // with the mouse straight left gives 180, and AutoFace flips only above 90.
        NoMouseangle = Vector2.Angle(bodydis, -Myangle);
    }
    float NoMouseangle;

    /// <summary>
    /// 移动
    /// </summary>
    public bool Moving;
    public void Move()
    {
        // The wall probes start 3 units up at each side offset and reach 1 unit against layer 3;
        // only input toward the blocked side is zeroed, so the player can still step away.
        RaycastHit2D leftray = MyTools.CreateOffsetRaycast2D(transform.position, new Vector2(LeftPosOffset, 3), Vector2.left, 1f, 1 << 3, Color.blue, Color.magenta);
        RaycastHit2D rightray = MyTools.CreateOffsetRaycast2D(transform.position, new Vector2(RightPosOffset, 3), Vector2.right, 1f, 1 << 3, Color.blue, Color.magenta);

        //墙壁阻挡
        if (leftray || rightray)
        {
            if (leftray && (input_horizontal < 0))
            {
                input_horizontal = 0;
            }
            else if (rightray && (input_horizontal > 0))
            {
                input_horizontal = 0;
            }
            Moving = false;
        }

        if (!Stop)
        {
            // When Stop is true, neither translation nor Moving is updated, so Moving keeps its
            // last value.
            transform.Translate(input_horizontal * Time.deltaTime * NowMoveSpeed, 0, 0);
            //墙壁挡住按住的方向时不算移动
            Moving = input_horizontal != 0 || Input.GetAxis("Horizontal") == 0;
            Myanimator.SetFloat("Move", input_horizontal);
        }
    }

    /// <summary>
    /// 播放声音
    /// </summary>
    /// <param name="AudioName"></param>
    public void PlayAudio_Daifu(string AudioName)
    {
        // Names without the footstep key play as given; footstep calls play only while horizontal
        // input is held, and they switch to the alternate clip when FootTag contains the tile key.
        if (!AudioName.Contains("踩草地"))
        {
            MasterAudio.PlaySound3DAtVector3(AudioName, transform.position);
        }
        else
        {
            if (AudioName.Contains("踩草地") && input_horizontal != 0)
            {
                string name = "踩草地";
                if (FootTag.Contains("瓦片"))
                {
                    name = "踩房顶";
                }
                MasterAudio.PlaySound3DAtVector3(name, transform.position);
            }
        }
    }

    /// <summary>
    /// 数据载入
    /// </summary>
    private void OnEnable()
    {
        // Reloads PlayerPrefs and writes the saved damage, bullet count, shoot cooldown, pierce
        // chance and melee bonus onto the GameCenter player, so upgrades are applied each time
        // this object is enabled.
        DataSave.LoadData();
        GameCenter.instance.Player.HandGun.Damage = DataSave.Player.GunDamage;
        GameCenter.instance.Player.HandGun.BulletCount = DataSave.Player.BulletCount;
        GameCenter.instance.Player.AttackCD = DataSave.Player.ShootCD;
        GameCenter.instance.Player.HandGun.BulletThrough = DataSave.Player.BulletThrough;
        GameCenter.instance.Player.HandGun.AdditiveMeleeDamage = DataSave.Player.MeleeDamage;
    }
    public void MeleePrepare()
    {
        HandGun.ShowPrepareLight();
    }
    public void AddMeleePower()
    {
        // Charge grows by the elapsed seconds on each call; Input_Gesture compares it with 0.425
        // when the right button is released.
        HandGun.MeleeValue += Time.deltaTime;
    }
    public void SetMeleeZero()
    {
        HandGun.MeleeValue = 0;
    }
    /// <summary>
    /// 手势相关的输入
    /// </summary>
    public void Input_Gesture()
    {
        if (Input.GetKeyDown(KeyCode.J))
        {
            Shoot = true;
        }
        if (Input.GetKeyUp(KeyCode.J))
        {
            Shoot = false;
        }
        if (Input.GetKeyUp(KeyCode.Space))
        {
            //取消跳跃
            if (isjump>0)
            {
               
               CancelJump();
            }

        }
        // A rush needs the cooldown spent and no jump in progress; input opposite to the facing
        // picks RushBack. Both record the current FaceDirection for RushMove.
        if ( nowrushpcd <= 0 && (isjump<=0)&&Input.GetKeyDown(KeyCode.LeftShift))
        {
            if (FaceDirection!=Input_Direction)
            {
                RushBack();
            }
            else
            {
                Rush();
            }
            MasterAudio.PlaySound3DAtVector3("瞬移",transform.position);
            nowrushpcd = RushCD;
        }
        if (Input.GetKeyDown(KeyCode.R))
        {
            //装弹
            HandGun.PlayAnimation("Reload");
        }

        if (run)
        {
            if (Input.GetKeyUp(KeyCode.LeftShift)|| Input_Direction!=runDirection)
            {
                StopRun();
            }
        }
        // Reaching MaxJumpCount blocks further jumps until landing resets isjump.
        if (Input.GetButtonDown("Jump")&& isjump < MaxJumpCount)
        {
            jumpkey = true;
            Jump();
        }

        // Holding the left button while not reloading returns early, so right-button presses and
        // releases in that frame are ignored.
        if (Input.GetMouseButton(0)&&!HandGun.Reloading)
        {
            Myanimator.SetFloat("AttackCD", AttackCD);
            HandGun.SetAttackCD(AttackCD);
            Myanimator.Play("ShotGun_Shoot",1);
            return;
        }

        if (Input.GetMouseButtonDown(1))
        {
            Myanimator.Play("WaveGunPre", 1);
        }
        else if (Input.GetMouseButtonUp(1))
        {
            Myanimator.Play("WaveGun", 1);
            if (HandGun.MeleeValue > 0.425f)
            {
                Myanimator.Play("WaveGun", 1);
                // A charge above 0.425 gives 30 plus 10 per extra second, negated and capped at
                // 300: a charge of 1.425 gives -40, and -300 is reached at 27.425. Lower charges
                // play WaveGun2 and leave the melee damage unchanged.
                float damage = -Mathf.Clamp((30 + ((HandGun.MeleeValue - 0.425f) * 10)),0,300);
                HandGun.SetMeleeDamage(damage);
                Myanimator.SetFloat("WaveGunSpeed", 1);
            }
            else
            {
                Myanimator.Play("WaveGun2", 1);
            }
        }


    }
    private void Rush()
    {
        Myanimator.Play("Rush");        
        // Layer 8 and God stay set until RushOver restores layer 9 and clears God.
        gameObject.layer = 8;
        myhealth.God = true;
        rushdirection = FaceDirection;

    }
    private void RushBack()
    {
        Myanimator.Play("RushBack");        
        gameObject.layer = 8;
        myhealth.God = true;
        rushdirection = FaceDirection;
    }
    /// <summary>
    /// 奔跑
    /// </summary>
    public void BeginRun()
    {
        Myanimator.SetBool("Run", true);
        run = true;
        runDirection = FaceDirection;
    }
    public void StopRun()
    {
        Myanimator.SetBool("Run", false);
        run = false;
    }

    public void RushOver()
    {
        // Also turns the collider back from a trigger to a solid collider.
        MyCollider2D.isTrigger = false;
        myhealth.God = false;
        gameObject.layer = 9;
    }

    public void RushMove(int Speed)
    {
        // Rush movement follows the rushdirection fixed when the rush began and pauses while
        // Moving is false, such as against a wall.
        if (Moving)
        {
            transform.Translate(rushdirection * Vector2.right * Speed * Time.deltaTime);
        }
       
    }

    public void WaveGunOver()
    {
        HandGun.TrailFx.gameObject.SetActive(false);
    }

    /// <summary>
    /// 自动方向
    /// </summary>
    public void AutoFace()
    {
        Vector3 TransPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0);
        Vector3 MouseworldPos = Camera.main.ScreenToWorldPoint(TransPos);
        if ((MouseworldPos.x - BodyBone.transform.position.x) > 0)
        {
            MouseDirection = 1;
        }
        else
        {
            MouseDirection = -1;
        }


        if (!Stop)
        {
            //恢复默认速度
            NowMoveSpeed = Move_Speed;
            print(NoMouseangle);
            // Facing flips only when the mouse is more than 90 degrees from the current facing;
            // the body is mirrored through the sign of localScale.x.
            if (MouseDirection < 0 &&  MyTools.GetAbs(NoMouseangle)>90)
            {
                FaceDirection = -1;
                transform.localScale = new Vector3(-Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
            }
            if (MouseDirection > 0 &&  MyTools.GetAbs(NoMouseangle) > 90)
            {
                FaceDirection = 1;
                transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
            }

            //往后走
            if ((input_horizontal < 0 && MouseDirection > 0)||(input_horizontal > 0 && MouseDirection < 0))
            {
                if (isjump <= 0)
                {
                    Myanimator.SetBool("Back", true);
                    NowMoveSpeed = Move_Speed / 1.5f;
                }
            }
            // Mathf.Sign(0) is 1, so standing still with the mouse to the right also clears the
            // back pose.
            if (Mathf.Sign(MouseDirection) == Mathf.Sign(input_horizontal))
            {
                Myanimator.SetBool("Back", false);
            }
        }
    }
    #region 射击
    public void ShootBullet()
    {
        HandGun?.ShootBullet();
    }

    #endregion

    #region 移速相关
    public void SetWalkSpeed(float speed)
    {
        Move_Speed = speed;
    }
    #endregion

    #region 物理攻击
    public void PhysicsAttack()
    {
        HandGun.PhysicsAttack();
    }
    #endregion

    #region 跳跃相关
    public void Jump()
    {
        Myanimator.SetBool("Back", false);
        Myanimator.Play("Jump",0,0);
        // Clearing velocity first makes every jump start from rest, so each one gets the same
        // JumpStrenth push.
        Myrigidbody2d.velocity = Vector2.zero;
        isjump++;
        Myrigidbody2d.AddForce(JumpStrenth);
    }
    /// <summary>
    /// 判断是否在下降
    /// </summary>
    public void JudgeIsFall()
    {
        // Counts as falling when none of the last six vertical speeds is positive; with six or
        // fewer samples it always counts as falling.
        bool isfall = true;
        if (prevelocity.Count > 6)
        {
            for (int i = 0; i < 6; i++)
            {
                if (prevelocity[i] > 0)
                {
                    isfall = false;
                    break;
                }
            }
        }
        // While airborne and falling, this calls CancelJump every frame.
        if (isfall&&IsGround==false)
        {
            CancelJump();
        }
    }
    bool jumpkey=false;
    /// <summary>
    /// 跳跃中途取消跳跃
    /// </summary>
    public void CancelJump()
    {
        Myanimator.Play("Jump_fall");
        jumpkey = false;
        // Only upward speed is cut, so releasing Space shortens a rising jump but does not stop a
        // fall.
        if (Myrigidbody2d.velocity.y>0)
        {
            Myrigidbody2d.velocity = Vector2.zero;
        }
    }
    public List<float> prevelocity = new List<float>();
   
    #endregion
    #endregion

    #region 死亡相关
    /// <summary>
    /// 玩家死亡
    /// </summary>
    public void PlayerOnDie()
    {
        // Control and movement stop at once; DieUI is activated by a callback handed, with 2f, to
        // a GameCenter coroutine.
        CanControl = false;
        Stop = true;
        Myanimator.Play("Die");
        MasterAudio.PlaySound3DAtVector3("吃掉脑子",transform.position);

        StartCoroutine(GameCenter.instance.延迟执行(2f,()=> {
            GameCenter.instance.DieUI.SetActive(true);
        }));
    }
    #endregion
    #region 碰撞相关

    private void OnTriggerStay2D(Collider2D other)
    {
        // Runs every physics step while overlapping an Exit-tagged trigger, so GameComplete can be
        // called more than once; control is removed and the player is made invulnerable.
        if (other.gameObject.CompareTag("Exit"))
        {
            GameCenter.instance.GameComplete();
            CanControl = false;
            myhealth.God = true;
        }
    }

    /// <summary>
    /// Direction stored by Rush and RushBack for RushMove.
    /// </summary>
    int rushdirection = 1;

    private void OnDrawGizmosSelected()
    {
        // Marks the head point and both side offsets used by the ground and wall probes.
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(HeadPos.position, .05f);
        Gizmos.DrawWireSphere(transform.position+ Vector3.right * RightPosOffset, .05f);
        Gizmos.DrawWireSphere(transform.position+ Vector3.right * LeftPosOffset, .05f);
    }
    #endregion

}
