/*
 * Runs one game scene as a single shared instance: it drives a per-frame callback hook, tracks a
 * decaying kill combo that briefly slows game time, shows or hides registered objects by their
 * distance from the camera, and handles level completion, scoring and scene changes. Objects are
 * created and recycled through a name-keyed pool: GetObject takes from a queue and preloads five
 * when the queue is empty, and PutObject or MyDestroy returns objects after a delay. Level numbers
 * come from the part of the active scene name after an underscore. StatisticsScore must run before
 * GameComplete, because GameComplete reads the combo and the time back from the UI text it fills.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using UnityEngine.Events;
using DarkTonic.MasterAudio;
using TMPro;
using DG.Tweening;
using UnityEngine.SceneManagement;
public class GameCenter : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so other scripts can reach it from their Start onward; NextLevel and
    /// GameRestart clear it before loading a scene.
    /// </summary>
    public static GameCenter instance;
    public Daifu Player;
    /// <summary>
    /// Invoked once per frame from Update, so other scripts can hook per-frame work here by adding
    /// handlers.
    /// </summary>
    public UnityAction MyUpdate;
    public ProCamera2DShake CameraShake;
    public GameObject DieUI;
    /// <summary>
    /// Game time at which the combo next drops by one; each change to MomentKill pushes it 0.5
    /// seconds ahead.
    /// </summary>
    float MomentKillTimeReduceCD;
    private int momentkill = 0;
    /// <summary>
    /// Objects registered through AddANewActiveObj; SetObjShowAndHide switches them on or off every
    /// frame.
    /// </summary>
    private List<SpawnBase> AllRuntimeGameobj = new List<SpawnBase>();
    private float begintime;
    public float Runtime;
    #region 战斗结算
    /// <summary>
    /// Game time at which Update restores normal time scale after Lagframe.
    /// </summary>
    private float lagoktime;
    private int MaxCombo;
    public GameObject GameCompleteUI;
    public TMP_Text UI_MaxCombo;
    public TMP_Text UI_CompleteTime;
    public TMP_Text UI_MaxComboHistory;
    public TMP_Text UI_CompleteTimeHistory;


    #endregion
    private Sequence sequence;
    private float lagtime;
    void Awake()
    {
        instance = this;
        Application.targetFrameRate = 120;
        Cursor.lockState = CursorLockMode.Locked;
    }
    void Start()
    {
        AllPrefabs = new Dictionary<string, GameObject>();
        foreach (GameObject item in PrePrefabs)
        {
            AllPrefabs.Add(item.name, item);
        }
        begintime = Time.time;
    }


    /// <summary>
    /// The combo decrement writes the field directly and skips the MomentKill setter, so a falling
    /// combo never triggers slow motion or resets its own timer. For example, a combo of 3 drops to
    /// 2, 1 and 0 at 0.5-second steps.
    /// </summary>
    void Update()
    {
        if (MyUpdate != null && MyUpdate.GetInvocationList().Length > 0) { MyUpdate.Invoke(); }
        SetObjShowAndHide();
        if (MomentKill > 0 && Time.time >= MomentKillTimeReduceCD)
        { momentkill = Mathf.Clamp(momentkill - 1, 0, 100); MomentKillTimeReduceCD = Time.time + 0.5f; }
        // Time.time runs at the slowed scale, so Lagframe(0.4f, 0.2f) ends after 0.4 seconds of
        // game time, which is about 2 real seconds.
        if (Time.time >= lagoktime)
        {
            lagstop = true;
            Time.timeScale = 1;
        }
        Runtime = Time.time;
    }

    public int MomentKill
    {
        get
        {
            return momentkill;
        }
        // Slow motion starts only when the combo is set to exactly 2, 4 or 8, with longer
        // slowdowns at higher counts. MaxCombo keeps the best value for StatisticsScore.
        set
        {
            momentkill = value;
            if (MomentKill == 8)
            { Lagframe(0.4f, 0.2f); }
            else if (MomentKill == 4)
            { Lagframe(0.2f, 0.2f); }
            else if (MomentKill == 2)
            { Lagframe(0.08f, 0.2f); }
            if (MomentKill > MaxCombo)
            { MaxCombo = MomentKill; }
            MomentKillTimeReduceCD = Time.time + 0.5f;
        }
    }
    bool lagstop = true;
    /// <summary>
    /// 子弹时间
    /// </summary>
    /// <param name="time">持续时间</param>
    /// <param name="frame">帧速率</param>
    public void Lagframe(float time, float frame)
    {
        lagoktime = Time.time + time;
        lagstop = false;
        Time.timeScale = frame;
    }
    /// <summary>
    /// 生成道具
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="tools"></param>
    /// <returns></returns>
    public GameObject SpawnATool(Vector3 pos, ToolsType toolsType)
    {
        var obj = GetObject("Card", pos);
        obj.GetComponent<道具>().道具类型 = toolsType;
        return obj;
    }

     /// <summary>
     /// 增加一个场景中启用的对象
     /// </summary>
     /// <param name="spawnBase"></param>
    public void AddANewActiveObj(SpawnBase spawnBase)
    {
        AllRuntimeGameobj.Add(spawnBase);
    }
    /// <summary>
    /// ///超出视野 隐藏
    /// </summary>
    public void SetObjShowAndHide()
    {
        foreach (var go in AllRuntimeGameobj)
        {
            if (go.NoActive == false)
            {
                if (MyTools.GetAbs(go.Mytransform.position.x - Camera.main.transform.position.x) < 40)
                { go.gameObject.SetActive(true); }
                else
                { go.gameObject.SetActive(false); }
            }
            else
            { go.gameObject.SetActive(false); }
        }
    }
    /// <summary>
    /// 完成这一个关卡
    /// </summary>
    public void GameComplete()
    {
        GameCompleteUI.gameObject.SetActive(true);

        var level = SceneManager.GetActiveScene().name.Split("_");
        DataSave.Player.MaxLevel = Mathf.Max(DataSave.Player.MaxLevel, int.Parse(level[1]) + 1);
        DataSave.Player.GunDamage = GameCenter.instance.Player.HandGun.Damage;
        DataSave.Player.BulletCount = GameCenter.instance.Player.HandGun.BulletCount;
        DataSave.Player.ShootCD = GameCenter.instance.Player.AttackCD;
        DataSave.Player.BulletThrough = GameCenter.instance.Player.HandGun.BulletThrough;
        DataSave.Player.MeleeDamage = GameCenter.instance.Player.HandGun.AdditiveMeleeDamage;
        DataSave.SaveData();
        // Best combo keeps the larger value. Best time keeps the smaller one, and its default of
        // 10000000 makes the first completion always count.
        int HistoryCombo = PlayerPrefs.GetInt(string.Format("Leve{0}_MaxCombo", int.Parse(level[1])), 0);
        int combo = int.Parse(UI_MaxCombo.text);
        int max = combo > HistoryCombo ? combo : HistoryCombo;

        float Historytime = PlayerPrefs.GetFloat(string.Format("Leve{0}_MaxTime", int.Parse(level[1])), 10000000);
        float time = float.Parse(UI_CompleteTime.text);
        float maxtime = time < Historytime ? time : Historytime;
        DataSave.SaveScore(int.Parse(level[1]), max, maxtime);
        DataSave.SaveLevel();
        UI_MaxComboHistory.text = $"{max}";
        UI_CompleteTimeHistory.text = $"{maxtime}";
        DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3("过关", Player.transform.position);
    }
    /// <summary>
    /// 计算这一局的分数
    /// </summary>
    public void StatisticsScore()
    {
        UI_MaxCombo.text = $"{MaxCombo}";
        UI_CompleteTime.text = $"{Runtime - begintime}";
    }

    /// <summary>
    /// 下一关
    /// </summary>
    public void NextLevel()
    {
        // Builds the next scene name from the prefix and the level number plus one, so "X_3" loads
        // "X_4".
        var level = SceneManager.GetActiveScene().name.Split("_");
        instance = null;
        SceneManager.LoadScene(string.Format("{0}_{1}", level[0], (int.Parse(level[1]) + 1)));
    }
    /// <summary>
    /// 回到主菜单
    /// </summary>
    public void GotoMenu()
    {
        SceneManager.LoadScene("Menu");
    }
    /// <summary>
    /// 重开当前游戏场景
    /// </summary>
    public void GameRestart()
    {
        Destroy(instance);
        instance = null;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
    /// <summary>
    /// 退出游戏
    /// </summary>
    public void QuitGame()
    {
        Application.Quit();
    }

    #region 协程专区
    /// <summary>
    /// 延迟执行方法
    /// </summary>
    /// <param name="time">延迟时间</param>
    /// <param name="action">执行方法</param>
    /// <returns></returns>
    public IEnumerator 延迟执行(float time, UnityAction action)
    {
        yield return new WaitForSeconds(time);
        action.Invoke();
    }
    #endregion
    #region 对象池专区

    /// <summary>
    /// Returns the object to the pool after 2 seconds instead of destroying it, unless the pool for
    /// its name is already full.
    /// </summary>
    public void MyDestroy(GameObject obj)
    {
        PutObject(obj, 2f);
    }

    /// <summary>
    /// Start copies these into AllPrefabs by their names, and a duplicate name throws there.
    /// </summary>
    public List<GameObject> PrePrefabs;
    public Dictionary<string, GameObject> AllPrefabs;
    public Transform recovery;
    /// <summary>回收对象池</summary>
    Dictionary<string, Queue<GameObject>> pool = new Dictionary<string, Queue<GameObject>>();
    /// <summary>
    /// 对象池最大数量
    /// </summary>
    public int PoolObjMaxCount;
    /// <summary>
    /// 从对象池取出一个物体
    /// </summary>
    /// <param name="ObjName">要取出的物体</param>
    /// <param name="position">物体生成位置</param>
    /// <returns>取出并准备完成物体</returns>
    public GameObject GetObject(string ObjName, Vector3 position)
    {
        // Looks up the prefab by name, so an unknown name throws KeyNotFoundException. The
        // prefab's own rotation is used.
        return GetObject(AllPrefabs[ObjName], position, AllPrefabs[ObjName].transform.rotation);
    }
    /// <summary>
    /// 从对象池取出一个物体
    /// </summary>
    /// <param name="ObjName">要取出的物体</param>
    /// <param name="position">物体生成位置</param>
    /// <returns>取出并准备完成物体</returns>
    public GameObject GetObject(string ObjName, Vector3 position, Quaternion rotation)
    {
        return GetObject(AllPrefabs[ObjName], position, rotation);
    }

    /// <summary>
    /// 从对象池取出一个物体
    /// </summary>
    /// <param name="GameObject">要取出的物体</param>
    /// <param name="position">物体生成位置</param>
    /// <param name="rotation">物体朝向</param>
    /// <returns>取出并准备完成物体</returns>
    public GameObject GetObject(GameObject go, Vector3 position, Quaternion rotation)
    {
        if (!pool.ContainsKey(go.name))
        {
            pool.Add(go.name, new Queue<GameObject>());
        }
        //如果不存在对应的物体
        if (pool[go.name].Count == 0)
        {
            //创建一个物体
            Preload(go, 5);
        }
        //从对象池抽一个物体
        GameObject obj = pool[go.name].Dequeue();
        obj.SetActive(true);
        obj.transform.position = position;
        obj.transform.rotation = rotation;
        return obj;
    }
    /// <summary>
    /// PoolObjMaxCount limits only objects already waiting in the queue. Over that limit the object
    /// is destroyed after t instead of being kept.
    /// </summary>
    public void PutObject(GameObject go, float t = 0)
    {
        if (!pool.ContainsKey(go.name))
        {
            pool.Add(go.name, new Queue<GameObject>());
        }
        if (pool[go.name].Count >= PoolObjMaxCount)
        {
            Destroy(go, t);
            Debug.Log("物体大于最大个数");
            return;
        }
        StartCoroutine(ExecutePut(go, t));
    }
    IEnumerator ExecutePut(GameObject go, float t)
    {
        yield return new WaitForSeconds(t);
        // An object already inactive when the delay ends is not queued, so a later second put of
        // the same object adds no duplicate.
        if (go.activeSelf)
        {
            go.transform.SetParent(recovery);
            go.SetActive(false);
            pool[go.name].Enqueue(go);
        }
    }
    //缩放对象池
    public void PutObject(GameObject go, float t, Vector3 LocalScale)
    {
        if (!pool.ContainsKey(go.name))
        {
            pool.Add(go.name, new Queue<GameObject>());
        }
        if (pool[go.name].Count >= PoolObjMaxCount)
        {
            Destroy(go, t);
            Debug.Log("物体大于最大个数");
            return;
        }
        StartCoroutine(ExecutePut(go, t, LocalScale));
    }
    /// <summary>
    /// Same as the other ExecutePut, but it first restores the given local scale so a reused object
    /// does not keep a scale changed while in use.
    /// </summary>
    IEnumerator ExecutePut(GameObject go, float t, Vector3 LocalScale)
    {
        yield return new WaitForSeconds(t);
        if (go.activeSelf)
        {
            go.transform.localScale = LocalScale;
            go.transform.SetParent(recovery);
            go.SetActive(false);
            pool[go.name].Enqueue(go);
        }
    }
    /// <summary>
    /// 预加载
    /// </summary>
    /// <param name="go">预加载的物体</param>
    /// <param name="number">预加载的数量</param>
    public void Preload(GameObject go, int number)
    {
        if (!pool.ContainsKey(go.name))
        {
            pool.Add(go.name, new Queue<GameObject>());
        }
        for (int i = 0; i < number; i++)
        {
            var ob = Instantiate(go);
            ob.name = go.name;
            ob.SetActive(false);
            ob.transform.SetParent(recovery);
            pool[go.name].Enqueue(ob);
        }
    }
    #endregion
}
