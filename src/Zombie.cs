/*
 * Runs a zombie enemy whose per-tick behaviour is whatever is wired into the MY_AI UnityEvent,
 * which MyUpdate invokes through the MyUpdateAction hook set up in Awake. 普通僵尸AI refreshes the eat
 * check with EatPlayer, then walks toward the player along x when not attacking and more than 2
 * units away. Limb deaths arrive through SetDisconnect: the first broken foot slows the zombie,
 * and a broken head or body calls CompleteDie, which may drop an item, frees every active limb as
 * a physics body and marks the zombie dead. The public get and isAttacking fields are shared with
 * Zombie_气球僵尸, and EatPlayerDodelta damages the first collider found by the last eat check.
 */
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

public class Zombie : SpawnBase
{
    /// <summary>
    /// Size of the box around Eatpos that the eat check tests against layer 9; OnDrawGizmosSelected
    /// draws the same box.
    /// </summary>
    public Vector2 EatRange = new Vector2(1, 0.5f);
    public float EatDamage = 100;
    public Transform Eatpos;
    public float WalkSpeed = 0.5f;
    /// <summary>
    /// -1 when the player is to the right and 1 when to the left; multiplied with Vector3.left in
    /// 普通僵尸AI, this moves the zombie toward the player.
    /// </summary>
    private int WalkDirection=1;
    //动画器
    private Animator Myanimator;
    public HitType hittype;
    public List<limbs> AllBodies; //所有身体

    private bool isDie = false; //是否死亡

    private int footover;

    public Transform AttackPos;

    public Animator GetAnimator()
    {
        return Myanimator;
    }

    public bool Die()
    {
        return isDie;
    }

    /// <summary>
    /// Counts foot breaks; only the change to exactly 1 reacts, so the first broken foot plays
    /// liewalkpre, invokes additti and sets WalkSpeed to 0.3, and the second does nothing further.
    /// </summary>
    private int FootOver
    {
        get { return footover; }
        set
        {
            footover = value;
            if (footover == 1)
            {
                Myanimator.Play("liewalkpre");
                additti.Invoke();
                WalkSpeed = 0.3f;
            }
        }
    }

    /// <summary>
    /// Waits the given seconds and then runs the action; it only runs when started with
    /// StartCoroutine.
    /// </summary>
    private IEnumerator 延迟执行(float time, UnityAction action)
    {
        yield return new WaitForSeconds(time);
        action.Invoke();
    }

    /// <summary>
    /// 设置断肢
    /// </summary>
    /// <param name="bodytype">断肢类型</param>
    /// <param name="direction">断肢方向</param>
    public void SetDisconnect(BodyType bodytype, Vector2 direction)
    {
        // Once isDie is set, further limb breaks are ignored.
        if (isDie == false)
        {
           {
                UnityAction action;

                switch (bodytype)
                {
                    case BodyType.Head:
                        action = delegate
                        {
                            // There is a 70% chance of a sound, and death follows either way.
                            if (UnityEngine.Random.Range(0f,1f)<0.7f)
                            {
                            MasterAudio.PlaySound3DAtVector3("爆开", transform.position);
                            }
                            
                            CompleteDie(direction);
                        };
                        break;
                    case BodyType.Body:
                        action = delegate
                        {
                             if (UnityEngine.Random.Range(0f,1f)<0.7f)
                            {
                            MasterAudio.PlaySound3DAtVector3("身体死亡", transform.position);
                            }
                            CompleteDie(direction);
                        };
                        break;
                    case BodyType.Foot1:
                        action = delegate
                        {
                            FootOver++;
                        };

                        break;
                    case BodyType.Foot2:
                        action = delegate
                        {
                            FootOver++;
                        };
                        break;
                    default:
                        action = delegate { };
                        break;
                }

                // The action is picked by limb type and run immediately.
                action.Invoke();
            }
        }
    }

    private void Awake()
    {
        Myanimator = GetComponent<Animator>();

        // MyUpdate is driven by the inherited MyUpdateAction hook rather than by a Unity Update
        // method.
        MyUpdateAction += MyUpdate;
    }

    void MyUpdate()
    {
        
        
            // Only persistent, Inspector-assigned listeners are counted, so listeners added at
            // runtime with AddListener alone would not make MY_AI run.
            if (MY_AI.GetPersistentEventCount()>0)
            {
                MY_AI.Invoke();
            }

        
    }

    public UnityEvent MY_AI;
    public UnityEvent additti;
    /// <summary>
    /// 击退函数
    /// </summary>
    /// <param name="force"></param>
    public void Repel(float force)
    {
        // Any running knockback tween is killed first, so two knockbacks do not fight over the x
        // position.
        if (repel!=null)
        {
repel.Kill();

        }
        // Pushes along the sign of localScale.x for 0.3 seconds; with the player to the right the
        // scale is negative, so force 2 moves the zombie 2 units left, away from the player.
        repel = transform.DOMoveX(transform.position.x+Mathf.Sign(transform.localScale.x)*force, 0.3f);
    }

    float nowDistance_x;
float nowDistance_y;
    Tweener repel;


    /// <summary>
    /// 普通僵尸的方法
    /// </summary>
    public void 普通僵尸AI()
    {
        // All work is skipped after death or when GameCenter.instance is missing.
        if (isDie == false&&GameCenter.instance)
        {
            EatPlayer();
            //判断和角色的距离
var nowdistance=GameCenter.instance.Player.transform.position.x - transform.position.x;
            // Within 2 units on x, or while attacking, the zombie does not move.
            if (isAttacking == false && MyTools.GetAbs(nowdistance) > 2)
            {
                			

				WalkDirection =  -(int)Mathf.Sign(nowdistance);
				transform.localScale = new Vector3(WalkDirection * MyTools.GetAbs(transform.localScale.x),
					transform.localScale.y, transform.localScale.z);
				// Speed falls with distance: 5 units gives 1 - 5/25 = 0.8, and 25 or more gives 0,
				// so a distant zombie stands still unless UseSpeed is set.
				float usespeed = 1 - Mathf.Clamp(MyTools.GetAbs(nowdistance) / 25, 0f, 1);
				// A non-zero UseSpeed replaces the distance-based factor entirely.
				if (UseSpeed != 0)
				{
					usespeed = UseSpeed;

				}

				transform.Translate(Vector3.left * Time.deltaTime * WalkSpeed * WalkDirection * usespeed);
				Myanimator.SetFloat("Move", usespeed);
                Myanimator.SetBool("Eat", false);
            }
        }
    }

    public Collider2D[] get;

    /// <summary>
    /// 吃玩家
    /// </summary>
    public void EatPlayer()
    {
        // Only layer 9 is checked; the result stays in get for EatPlayerDodelta and for
        // Zombie_气球僵尸.
        get =
            Physics2D.OverlapBoxAll(Eatpos.position, EatRange, 0, 1 << 9);
        if (get.Length != 0 )
        {
            // Random is rolled only when an attack begins, not on every frame of an ongoing one.
            if (isAttacking==false)
            {
            Myanimator.SetFloat("Random", Random.Range(0f,1f));

            }
            Myanimator.SetBool("Eat", true);
            isAttacking = true;
        }
        else
        {
            // Leaving range clears isAttacking but leaves Eat true until the next walking step in
            // 普通僵尸AI sets it false.
            isAttacking = false;
        }
    }

    /// <summary>
    /// 动画调用的吃
    /// </summary>
    public void EatPlayerDodelta()
    {
        // Uses get from the last overlap check and calls Dodelta on the Health of its first
        // collider.
        if (get.Length != 0)
        {
get[0].GetComponent<Health>().Dodelta(EatDamage);
        }
    }
    public bool isAttacking;

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(Eatpos.position, EatRange);
    }

    /// <summary>
    /// 取消费动
    /// </summary>
    public float UseSpeed;

    public void CompleteDie(Vector2 direction)
    {
        // additti is invoked on every call, before the isDie guard, so repeated calls invoke it
        // again.
        additti.Invoke();
        if (isDie == false)
        {
            // After this call comes the drop roll, Range(0, Clamp(6 - MomentKill, 1, 6)) == 0:
            // with MomentKill 0 the chance is 1 in 6, with 3 it is 1 in 3, and from 5 upward a
            // drop is certain.
            GameCenter.instance.Player.RushCDOVER();
            //生成道具
            if (Random.Range(0, Mathf.Clamp(6 - GameCenter.instance.MomentKill,1,6)) == 0)
            {
                // The tool type is drawn from 1 to 3, since the integer Range excludes 4.
                GameCenter.instance.SpawnATool(transform.position,(ToolsType)Random.Range(1,4)).GetComponent<道具>().Init();
            }
            // Only active limbs are released; each moves to layer 10, becomes a dynamic
            // unconstrained body, is pushed along direction and is detached from the zombie.
            foreach (var each in AllBodies)
            {
                if (each.gameObject.activeSelf)
                {

                    each.gameObject.layer = 10;
                    if (each == null)
                    {
                        print("child");
                    }

                    // Limbs without a SpriteSkin are tinted red instead of having the skin
                    // disabled.
                    if (each.Skin == null)
                    {
                        each.GetComponent<SpriteRenderer>().color = Color.red;
                    }
                    else
                    {
                        each.Skin.enabled = false;
                    }

                    each.Getrigidbody2d().bodyType = RigidbodyType2D.Dynamic;
                    each.Getrigidbody2d().constraints = RigidbodyConstraints2D.None;

                    each.Getrigidbody2d().AddForce(direction);

                    each.transform.parent = null;
                    foreach (var v in each.AllChild)
                    {
                        v.enabled = false;
                    }
                }
            }

            // From here SetDisconnect and 普通僵尸AI stop acting, and the kill is counted in
            // MomentKill.
            isDie = true;
            GameCenter.instance.MomentKill++;
            NoActive = true;
        }
    }
}
