/*
 * Drives a balloon-carrying variant of the Zombie on the same object, reusing that component's
 * overlap results, attack flag and animator. 气球僵尸AI refreshes the eat check with LookPlayer and,
 * unless a fall is in progress, sets the attack state when the player is in the box or otherwise
 * flies straight toward the player while more than 2 units away. 落下 detaches and plays the
 * balloon, then tweens the zombie down to the ground found by a downward ray on layer 3. After
 * landing, falled stays true and movement keeps only its horizontal part.
 */
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

public class Zombie_气球僵尸 : MonoBehaviour
{
    private Zombie Myself;

    private List<bool> Judge; //判断状态的数组

    public NormalAnimation Ball; //气球

    private Vector2 WalkDirection;

    private bool falling;
    /// <summary>
    /// Set when the fall tween completes and never cleared in this class; while true, WalkDirection
    /// loses its vertical part.
    /// </summary>
    private bool falled;

    private void Start()
    {
        Myself = GetComponent<Zombie>();
    }

    private int actionlevel;

    /// <summary>
    /// 气球僵尸的AI
    /// </summary>
    public void 气球僵尸AI()
    {
        LookPlayer();

        if (falling == false)
        {
            if (Myself.get.Length != 0)
            {
                // Eat is set true only when an attack begins and is never reset to false here.
                if (Myself.isAttacking == false)
            {
                Myself.GetAnimator().SetBool("Eat", true);

            }
            Myself.isAttacking = true;
            }
            else
            {
                Myself.isAttacking = false;
            }
            // Uses the full 2D distance to the player, whereas the plain zombie uses only the x
            // gap.
            if (GameCenter.instance &&Myself.isAttacking==false&& MyTools.GetAbs(Vector2.Distance(GameCenter.instance.Player.transform.position,transform.position))>2)
            {
                int scaledirection = -(int)Mathf.Sign(GameCenter.instance.Player.transform.position.x - transform.position.x);



                WalkDirection =
                    ((Vector2) GameCenter.instance.Player.transform.position - (Vector2) transform.position).normalized;

                if (falled == true)
                {
                    WalkDirection.y = 0;
                }
                

                transform.localScale = new Vector3(scaledirection * MyTools.GetAbs(transform.localScale.x),
                    transform.localScale.y, transform.localScale.z);
                // Speed is fixed at 5 units per second and ignores WalkSpeed and UseSpeed.
                transform.Translate(Time.deltaTime * 5 * WalkDirection);
            }
        }
    }

    public void setattacking()
    {
        Myself.isAttacking = true;
    }
    public void LookPlayer()
    {
        //判定范围
        //判断是否在范围
        if (GameCenter.instance)
        {
            Myself.get =
            Physics2D.OverlapBoxAll(Myself.Eatpos.position, Myself.EatRange, 0, 1 << 9);
        }
        
    }

    /// <summary>
    /// 爆炸
    /// </summary>
    public void 落下()
    {
        // The guard lets the balloon pop only once, neither during the fall nor after landing.
        if (falling == false&&falled==false)
        {
            Ball.transform.parent = null;
            Ball.Play();
            MasterAudio.PlaySound3DAtVector3("气球爆", transform.position);
            falling = true;
            // Casts straight down up to 100 units against layer 3, then moves to the hit point's y
            // over 1 second with a cubic ease-in, blocking movement until it completes.
            var ray = MyTools.CreateOffsetRaycast2D(transform.position, Vector2.zero, Vector2.down, 100,
                1 << 3);
            transform.DOMoveY(ray.point.y, 1).SetEase(Ease.InCubic).OnComplete(delegate
            {
                falling = false;
                falled = true;
            });
        }
    }
}
