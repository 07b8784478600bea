/*
 * Base behaviour that runs a per-frame delegate chain, can keep a pooled shadow on the ground
 * found by a downward ray, and plays MasterAudio sounds at its position. The IsShodow property
 * adds SpawnShadow to MyUpdateAction or removes it, and Update calls that chain each frame. Both
 * OnEnable and Start reapply defaultshadow. The shadow is fetched from GameCenter on first need
 * and handed back in OnDisable.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using DarkTonic.MasterAudio;

public class SpawnBase : MonoBehaviour
{
    [Header("优先于Awake的Action")]
    public UnityAction MyUpdateAction = () => { };

    public UnityAction MyEnableAction = () => { };

    [Header("脚部探测")]
    public string FootTag;       //脚底的图层
    public Vector3 shadowsize;
    /// <summary>
    /// Setting true subscribes SpawnShadow to MyUpdateAction, and false unsubscribes it. The flag
    /// itself is stored in defaultshadow.
    /// </summary>
    public bool IsShodow
    {
        get { return defaultshadow; }
        set
        {
            defaultshadow = value;
            if (value)
            {
                MyUpdateAction += SpawnShadow;
            }
            else
            {
                MyUpdateAction -= SpawnShadow;
            }
        }
    }

    public bool closeshadow;
    public bool defaultshadow;

    public Transform Mytransform;

    public bool IsAddtoMapLoad = true;
    public bool IsStickGround;//是否紧贴地面
    public bool NoActive;

    private void Start()
    {
        Mytransform = this.transform;
        if (IsAddtoMapLoad)
        {
            GameCenter.instance.AddANewActiveObj(this);
        }

        // The shadow width comes from the capsule size, else the circle radius times 3 (radius 0.5
        // gives 1.5), else the sprite bounds. The last branch needs a SpriteRenderer.
        if (GetComponent<CapsuleCollider2D>())
        {
            shadowsize = GetComponent<CapsuleCollider2D>().size;
        }
        else if (GetComponent<CircleCollider2D>())
        {
            shadowsize = Vector2.one * GetComponent<CircleCollider2D>().radius * 3;
        }
        else
        {
            shadowsize = GetComponent<SpriteRenderer>().bounds.size;
        }
        IsShodow = defaultshadow;
    }

    private void Update()
    {
        MyUpdateAction();
    }

    /// <summary>
    /// Works only once SpawnShadow has obtained a shadow, because shadow stays null until then.
    /// </summary>
    public void SetShadowIsShow(bool value)
    {
        shadow.gameObject.SetActive(value);
    }

    private RaycastHit2D shadowhit;
    private Transform shadow;

    private void SpawnShadow()
    {
        // closeshadow pauses shadow handling without unsubscribing it.
        if (!closeshadow)
        {

            shadowhit = MyTools.CreateOffsetRaycast2D(transform.position, Vector2.up * 5.0f, Vector2.down, 20, 8, Color.blue, Color.magenta);
            if (shadow == null)
            {
                // The shadow is taken from GameCenter once per enable and then reused. Only
                // shadowsize.x sets its uniform scale.
                shadow = GameCenter.instance.GetObject("Shadow", transform.position).transform;
                shadow.transform.localScale = Vector3.one;
                shadow.transform.localScale *= shadowsize.x;
            }
            // On a hit, the shadow moves to the hit point, IsStickGround snaps the object 1.5
            // units above it, and FootTag records the ground's tag. On a miss, the shadow is
            // hidden.
            if (shadowhit.collider)
            {
                shadow.gameObject.SetActive(true);
                shadow.transform.position = shadowhit.point;
                if (IsStickGround)
                {
                    transform.position = (shadowhit.point + Vector2.up * 1.5f);
                }
                FootTag = shadowhit.collider.gameObject.tag;
            }
            else
            {
                shadow.gameObject.SetActive(false);
            }
        }
    }

    public void PlayAudio(string AudioName)
    {
        MasterAudio.PlaySound3DAtVector3(AudioName, this.transform.position);
    }

    /// <summary>
    /// Plays the sound about one time in ten, since Random.Range(0,1) falls below 0.1 with that
    /// chance. PlayAudio30 and PlayAudio60 do the same for 30% and 60%.
    /// </summary>
    public void PlayAudio10(string AudioName)
    {
        if (UnityEngine.Random.Range(0.0f, 1.0f) < 0.1f)
        {
            MasterAudio.PlaySound3DAtVector3(AudioName, this.transform.position);
        }
    }

    public void PlayAudio30(string AudioName)
    {
        if (UnityEngine.Random.Range(0.0f, 1.0f) < 0.3f)
        {
            MasterAudio.PlaySound3DAtVector3(AudioName, this.transform.position);
        }
    }

    public void PlayAudio60(string AudioName)
    {
        if (UnityEngine.Random.Range(0.0f, 1.0f) < 0.6f)
        {
            MasterAudio.PlaySound3DAtVector3(AudioName, this.transform.position);
        }
    }

    private void OnEnable()
    {
        IsShodow = defaultshadow;
    }

    private void OnDisable()
    {
        // Returns the shadow to GameCenter and clears the reference, so the next enable fetches a
        // fresh one. This is skipped when GameCenter is already gone.
        if (shadow && GameCenter.instance)
        {
            GameCenter.instance.PutObject(shadow.gameObject);
            shadow = null;
        }
    }
}
