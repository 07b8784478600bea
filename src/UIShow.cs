/*
 * On enable, tweens each listed element's anchored position to its Aimpoint over its Time with an
 * OutBack ease, then invokes ShowAction without waiting for the tweens to finish.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

public class UIShow : MonoBehaviour
{
    public List<AuiAimpoint> AllNeedAnimationUI;
    public UnityEvent ShowAction;
    private void OnEnable()
    {
        foreach (AuiAimpoint item in AllNeedAnimationUI)
        {
            item.aim.DOAnchorPos(item.Aimpoint, item.Time).SetEase(Ease.OutBack);
        }
        ShowAction.Invoke();
    }
}
