/*
 * Swaps this object's sprite by health ratio. Each time Health raises OnGetAttack, the ratio of
 * current to max health selects an AllToolStates entry, whose sprite is shown and whose Action is
 * invoked.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class Tools : MonoBehaviour
{
    public Health Myhealth;

    public List<TooState> AllToolStates;

    public SpriteRenderer spriterenderer;

    private void Start()
    {
        Myhealth = GetComponent<Health>();
        spriterenderer = GetComponent<SpriteRenderer>();
        Myhealth.OnGetAttack.AddListener(() => { OnHealthChange(); });
    }

    public void OnHealthChange()
    {
        var perheal = Myhealth.CurrentHealth / Myhealth.GetMaxHealth;
        // The first entry in list order whose Healthpercent is at or below the ratio wins, so
        // higher thresholds must come first. At 0.6, with entries 0.8 then 0.5, the 0.5 entry
        // applies.
        foreach (var toolState in AllToolStates)
        {
            if (perheal >= toolState.Healthpercent)
            {
                spriterenderer.sprite = toolState.sprite;
                toolState.Action.Invoke();
                break;
            }
        }
    }

    public void PlaySoundFx(string Name)
    {
        MasterAudio.PlaySound3DAtVector3(Name, this.transform.position);
    }
}
