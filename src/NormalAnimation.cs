/*
 * Plays a list of sprites as a frame animation on this object's SpriteRenderer inside a coroutine,
 * forward or reversed, once or forever when Loop is set. Playback starts in Awake when PlayAwake
 * is set, and again on each later enable. It raises BeginAction at the start, PlayingAction on
 * each forward frame and OverAction at the end, then deactivates the object if IsDestroy is set.
 */
using DarkTonic.MasterAudio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class NormalAnimation : SpawnBase
{
    public List<Sprite> Animation;

    public bool Loop;
    public bool PlayOver;

    //逆行动画
    public bool backrun;

    public float speed = 1;
    public bool PlayAwake = true;
    public bool IsDestroy = true;

    private void Awake()
    {
        if (PlayAwake)
            Play();
    }

    public virtual void Play()
    {
        StartCoroutine(PlayAnimation());
    }

    private bool firstenable = true;
    private void OnEnable()
    {
        // Running Awake again restarts playback whenever the object is re-enabled, for example
        // after the SetActive(false) at the end. The first enable follows Awake, which has played.
        if (!firstenable)
            Awake();
        firstenable = false;
    }

    public UnityEvent OverAction;
    public UnityEvent BeginAction;
    public UnityEvent PlayingAction;

    private IEnumerator PlayAnimation()
    {
        BeginAction.Invoke();
        //动画序列
        if (Animation.Count > 0)
        {
            do
            {
                if (!backrun)
                    for (int i = 0; i < Animation.Count; i++)
                    {
                        //播放
                        GetComponent<SpriteRenderer>().sprite = Animation[i];
                        PlayingAction.Invoke();
                        // Each frame is held for speed * 0.035 seconds, so with speed 1 and 10
                        // frames one pass lasts about 0.35 s.
                        yield return new WaitForSeconds(speed * 0.035f);
                    }
                else
                    for (int i = Animation.Count - 1; i >= 0; i--)
                    {
                        //播放
                        GetComponent<SpriteRenderer>().sprite = Animation[i];
                        yield return new WaitForSeconds(speed * 0.035f);
                    }
            }
            while (Loop);
        }
        // Reached only when Loop is false, because otherwise the do-while never exits.
        OverAction.Invoke();
        PlayOver = true;
        if (IsDestroy)
            this.gameObject.SetActive(false);
    }
}
