/*
 * A pickup that, after Init, shows the child matching its type, rises 6 units in 0.2 s, then homes
 * in on the player and applies a gun upgrade when close. Picked shows a floating text taken from
 * GameCenter, hides the child, runs the chosen effect, which also returns this object to
 * GameCenter, and plays the pickup sounds. OnEnable clears the state so a pooled instance can be
 * reused, with Init called again.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class 道具 : MonoBehaviour
{
    public ToolsType 道具类型;
    private bool animtionok;
    public bool used;

    public void Init()
    {
        // The child index is the enum value minus one, so child 0 belongs to enum value 1.
        transform.GetChild((int)道具类型 - 1).gameObject.SetActive(true);
        //线性调整到固定值，带回调
        transform.DOMoveY(transform.position.y + 6, 0.2f).OnComplete(() => { animtionok = true; });
    }

    private void OnEnable()
    {
        used = false;
        animtionok = false;
    }

    public void Picked()
    {
        used = true;

        var Showtext = GameCenter.instance.GetObject("字", this.transform.position);
        UnityAction act;
        switch (道具类型)
        {
            case ToolsType.伤害提升:
                act = () =>
                {
                    GameCenter.instance.Player.HandGun.Damage -= 20;
                    GameCenter.instance.PutObject(this.gameObject);
                    Showtext.GetComponent<TMPro.TMP_Text>().text = "+伤害";
                    animtionok = false;
                };
                break;

            case ToolsType.穿透几率:
                act = () =>
                {
                    GameCenter.instance.Player.HandGun.BulletThrough += 0.1f;
                    Showtext.GetComponent<TMPro.TMP_Text>().text = "+穿透几率";

                    GameCenter.instance.PutObject(this.gameObject);
                    animtionok = false;
                };

                break;

            case ToolsType.近战伤害:
                act = () =>
                {
                    GameCenter.instance.Player.HandGun.AdditiveMeleeDamage -= 20;
                    Showtext.GetComponent<TMPro.TMP_Text>().text = "+近战伤害";
                    GameCenter.instance.PutObject(this.gameObject);
                    animtionok = false;
                };
                break;

            default:
                act = () =>
                  {
                  };
                break;
        }

        Showtext.transform.DOMoveY(this.transform.position.y + 4, 3);
        GameCenter.instance.PutObject(Showtext, 4);
        transform.GetChild((int)道具类型 - 1).gameObject.SetActive(false);

        // The effect runs after the text tween has started, so it writes the label into text that
        // is already moving.
        act();
        // Any playing instance of this sound is stopped first, so repeated pickups do not stack
        // it.
        MasterAudio.StopAllOfSound("戴夫"); MasterAudio.PlaySound3DAtVector3("戴夫", this.transform.position);
        MasterAudio.PlaySound3DAtVector3("获得", this.transform.position);
    }

    private void Update()
    {
        if (animtionok && !used)
        {
            // Homes toward a point 2 units above the player at 20 units per second, and is picked
            // up within 3 units.
            Vector3 direction = (GameCenter.instance.Player.transform.position + Vector3.up * 2 - this.transform.position).normalized;
            this.transform.Translate(direction * Time.deltaTime * 20);

            if (Vector2.Distance(GameCenter.instance.Player.transform.position, this.transform.position) < 3)
            {
                Picked();
            }
        }
    }
}
