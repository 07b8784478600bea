/*
 * Deals one melee hit to a layer-9 collider inside a circle around AttackPos and spawns a blood
 * effect that is returned after 2 seconds. It then sets Attacked, so later calls do nothing until
 * SetAttacked(false). It attacks only while the object has a parent.
 */
using UnityEngine;

public class 棍子 : MonoBehaviour
{
    public Transform AttackPos;
    public float AttackArea=1f;
    public float Damage=-100f;
    public bool Attacked;
    public void AttackPlayer()
    {
        if (!Attacked)
        {
            if (transform.parent != null)
            {
                Collider2D[] MyaCollider2DsDaifu = Physics2D.OverlapCircleAll(AttackPos.position, AttackArea, 1 << 9);//侦测圆内的玩家
                if (MyaCollider2DsDaifu.Length > 0)
                {
                    // Only the first collider found takes damage, even if several overlap.
                    MyaCollider2DsDaifu[0].GetComponent<Health>().Dodelta(Damage);
                    GameObject blood = GameCenter.instance.GetObject("BloodBoom", AttackPos.position);
                    GameCenter.instance.PutObject(blood, 2f);
                    Attacked = true;
                }

            }
        }
    }
    public void SetAttacked(bool value)
    {
        Attacked = value;
    }
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(AttackPos.position, AttackArea);
    }
}
