// Builds the scenes in code, as Unity loads them from scene files: objects made inactive, their inspector
// fields set, then activated, GameCenter first. Art is blank.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Com.LuisPedroFonseca.ProCamera2D;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.U2D.Animation;
using UnityEngine.UI;

public static class Scenes
{
    static List<GameObject> roots;

    public static void Build(Scene scene, LoadSceneMode mode)
    {
        roots = new List<GameObject>();
        if (scene.name == "Menu")
        {
            BuildMenu();
        }
        else if (scene.name.StartsWith("Level_"))
        {
            BuildLevel();
        }
        foreach (var root in roots.OrderBy(r => r.GetComponent<GameCenter>() == null).ToList())
        {
            root.SetActive(!root.name.EndsWith("UI") && root.name != "Prefabs");
        }
    }

    static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, int layer = 0, string tag = "Untagged")
    {
        var go = new GameObject(name) { layer = layer, tag = tag };
        if (parent == null)
        {
            go.SetActive(false);
            roots.Add(go);
        }
        else
        {
            go.transform.SetParent(parent);
        }
        go.transform.localPosition = new Vector3(x, y);
        return go;
    }

    /// <summary>Sets a serialized private field, as the inspector does.</summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

    static List<Sprite> Frames(int count) => Enumerable.Range(0, count).Select(_ => new Sprite()).ToList();

    static void Box(GameObject go, float w, float h, float dy = 0, bool trigger = false, bool capsule = false)
    {
        Collider2D c = capsule ? go.AddComponent<CapsuleCollider2D>() : go.AddComponent<BoxCollider2D>();
        c.offset = new Vector2(0, dy);
        c.isTrigger = trigger;
        if (c is BoxCollider2D box)
        {
            box.size = new Vector2(w, h);
        }
        else
        {
            ((CapsuleCollider2D)c).size = new Vector2(w, h);
        }
    }

    static Button MakeButton(string name, Transform parent, UnityAction click, bool open = true)
    {
        var go = Make(name, parent);
        go.AddComponent<Image>().color = open ? Color.white : Color.grey;
        var button = go.AddComponent<Button>();
        button.enabled = open;
        UnityEventTools.AddPersistentListener(button.onClick, click);
        return button;
    }

    static void BuildMenu()
    {
        Make("DataSave").AddComponent<DataSave>();
        var select = Make("LevelSelect").AddComponent<LevelSelect>();
        select.UI_LevelButton = Enumerable.Range(1, 4).Select(n =>
            MakeButton("Level_" + n, select.transform, () => select.LoadScene("Level_" + n), false).GetComponent<Image>()).ToList();
        MakeButton("Clear", select.transform, select.ClearAllData);
    }

    static NormalAnimation Effect(string name, Transform prefabs, bool destroyAtEnd = false)
    {
        var go = Make(name, prefabs);
        go.AddComponent<SpriteRenderer>();
        var fx = go.AddComponent<NormalAnimation>();
        fx.Animation = Frames(4);
        fx.IsAddtoMapLoad = false;
        fx.IsDestroy = destroyAtEnd;
        return fx;
    }

    static void BuildLevel()
    {
        var center = Make("GameCenter").AddComponent<GameCenter>();
        center.recovery = Make("Recovery").transform;
        center.PoolObjMaxCount = 30;

        // 预制体：放在未激活的物体下，和资源里的预制体一样不运行
        var prefabs = Make("Prefabs").transform;
        var bullet = Make("Bullet", prefabs).AddComponent<Bullet>();
        bullet.ShootFx = Effect("ShootFx", prefabs, true).gameObject;
        bullet.gameObject.AddComponent<ECCameraShakeCaller>();
        var shadow = Make("Shadow", prefabs);
        shadow.AddComponent<SpriteRenderer>();
        var card = Make("Card", prefabs);
        card.AddComponent<SpriteRenderer>();
        card.AddComponent<道具>();
        foreach (var icon in new[] { "伤害提升", "穿透几率", "近战伤害" })
        {
            Make(icon, card.transform).SetActive(false);
        }
        var text = Make("字", prefabs);
        text.AddComponent<TMP_Text>();
        center.PrePrefabs = new List<GameObject> { card, shadow, text };
        foreach (var name in new[] { "Spark", "RepareOk", "FightActionFx", "BloodBoom" })
        {
            center.PrePrefabs.Add(Effect(name, prefabs).gameObject);
        }
        var hitFx = Effect("HitFx", prefabs).gameObject;
        var hitMeleeFx = Effect("HitMeleeFx", prefabs).gameObject;
        var breakFx = Effect("BreakBodyFx", prefabs).gameObject;

        // 摄像机：ProCamera2D 跟随的支架，摄像机在其下抖动
        var cameraGo = Make("Main Camera", Make("CameraRig").transform, 0, 0, 0, "MainCamera");
        cameraGo.transform.localPosition = new Vector3(0, 0, -10);
        cameraGo.AddComponent<Camera>().orthographicSize = 8;
        cameraGo.AddComponent<ECCameraShake>();
        center.CameraShake = cameraGo.AddComponent<ProCamera2DShake>();
        var projectile = cameraGo.AddComponent<ECCameraShakeProjectile>();
        projectile.CamerShakeAnimator = cameraGo.AddComponent<Animator>();
        cameraGo.AddComponent<RoomsEventsExample>();

        // 地面：草地、房顶瓦片、草地；左边一堵墙；下面是死亡线；右边是出口
        Box(Make("Ground", null, 15, -5, 3), 90, 10);
        Box(Make("Roof", null, 70, -5, 3, "瓦片"), 20, 10);
        Box(Make("Ground2", null, 105, -5, 3), 50, 10);
        Box(Make("Wall", null, -10.5f, 5, 3), 1, 10);
        Make("DieWall", null, 0, -20).AddComponent<DieWall>();
        Box(Make("Exit", null, 100, 2, 6, "Exit"), 2, 4, 0, true);

        center.Player = BuildPlayer();
        BuildZombie("Zombie", 20, 0);
        var stick = Make("棍子", BuildZombie("StickZombie", 35, 0).transform, -0.8f, 1.5f).AddComponent<棍子>();
        stick.AttackPos = Make("AttackPos", stick.transform, -0.4f, 0).transform;
        stick.AttackArea = 1.2f;
        stick.Damage = -30;
        var balloonZombie = BuildZombie("BalloonZombie", 50, 6).gameObject;
        var ai = balloonZombie.AddComponent<Zombie_气球僵尸>();
        var ball = Make("Balloon", balloonZombie.transform, 0, 3.5f, 7);
        ball.AddComponent<SpriteRenderer>();
        ball.AddComponent<CircleCollider2D>().radius = 0.6f;
        Set(ball.AddComponent<Health>(), "maxhealth", 10f);
        UnityEventTools.AddPersistentListener(ball.GetComponent<Health>().OnDie, ai.落下);
        ai.Ball = ball.AddComponent<NormalAnimation>();
        ai.Ball.Animation = Frames(3);
        ai.Ball.PlayAwake = false;
        ai.Ball.IsAddtoMapLoad = false;
        var zombieAi = balloonZombie.GetComponent<Zombie>().MY_AI = new UnityEvent();
        UnityEventTools.AddPersistentListener(zombieAi, ai.气球僵尸AI);

        // 可破坏的箱子：三种状态，最后一种让摄像机抖动
        var crate = Make("Crate", null, 28, 0.75f, 10);
        Box(crate, 1.5f, 1.5f, 0, true);
        crate.AddComponent<SpriteRenderer>();
        Set(crate.AddComponent<Health>(), "maxhealth", 30f);
        var tools = crate.AddComponent<Tools>();
        tools.AllToolStates = new List<TooState>
        {
            new TooState { Healthpercent = 1, sprite = new Sprite() },
            new TooState { Healthpercent = 0.5f, sprite = new Sprite() },
            new TooState { Healthpercent = 0, sprite = new Sprite() },
        };
        UnityEventTools.AddPersistentListener(tools.AllToolStates[2].Action, projectile.ShakeCamera);

        Make("BackGround").AddComponent<BackGround>().BackGroundMoveSpeed = 0.5f;
        Make("Cloud", null, 0, 12).AddComponent<AutoMove>();
        Make("Sky", null, 0, 10).AddComponent<AutoHight>();
        Make("Smoke", null, 5, 1).AddComponent<ECdestroyMe>().deathtimer = 3;

        center.DieUI = Make("DieUI");
        MakeButton("GameRestart", center.DieUI.transform, center.GameRestart);
        MakeButton("GotoMenu", center.DieUI.transform, center.GotoMenu);
        MakeButton("QuitGame", center.DieUI.transform, center.QuitGame);
        center.GameCompleteUI = Make("GameCompleteUI");
        var show = center.GameCompleteUI.AddComponent<UIShow>();
        var panel = Make("Panel", center.GameCompleteUI.transform).AddComponent<RectTransform>();
        panel.anchoredPosition = new Vector2(0, -800);
        show.AllNeedAnimationUI = new List<AuiAimpoint> { new AuiAimpoint { aim = panel, Aimpoint = Vector2.zero, Time = 0.5f } };
        UnityEventTools.AddPersistentListener(show.ShowAction, center.StatisticsScore);
        center.UI_MaxCombo = Make("MaxCombo", panel).AddComponent<TMP_Text>();
        center.UI_CompleteTime = Make("CompleteTime", panel).AddComponent<TMP_Text>();
        center.UI_MaxComboHistory = Make("MaxComboHistory", panel).AddComponent<TMP_Text>();
        center.UI_CompleteTimeHistory = Make("CompleteTimeHistory", panel).AddComponent<TMP_Text>();
        MakeButton("NextLevel", panel, center.NextLevel);
        MakeButton("GotoMenu", panel, center.GotoMenu);

        Zombie BuildZombie(string name, float x, float y)
        {
            var zombie = Make(name, null, x, y).AddComponent<Zombie>();
            zombie.gameObject.AddComponent<SpriteRenderer>();
            zombie.gameObject.AddComponent<Animator>();
            zombie.defaultshadow = true;
            zombie.WalkSpeed = 2;
            zombie.EatDamage = -40;
            zombie.EatRange = new Vector2(1.6f, 1);
            zombie.Eatpos = Make("Eatpos", zombie.transform, -1.2f, 1.2f).transform;
            UnityEventTools.AddPersistentListener(zombie.MY_AI, zombie.普通僵尸AI);
            var head = Limb("Head", BodyType.Head, 0, 2.2f, 0.6f, 0.6f, 30);
            var body = Limb("Body", BodyType.Body, 0, 1.3f, 0.8f, 1.2f, 60);
            body.ChildLinkBodies.Add(head);
            zombie.AllBodies = new List<limbs> { head, body, Limb("Foot1", BodyType.Foot1, -0.2f, 0.35f, 0.3f, 0.7f, 20), Limb("Foot2", BodyType.Foot2, 0.2f, 0.35f, 0.3f, 0.7f, 20) };
            return zombie;

            limbs Limb(string part, BodyType type, float lx, float ly, float w, float h, float hp)
            {
                var go = Make(part, zombie.transform, lx, ly, 7);
                Box(go, w, h);
                go.AddComponent<SpriteRenderer>();
                go.AddComponent<SpriteSkin>();
                go.AddComponent<HingeJoint2D>().anchor = new Vector2(0, h / 2);
                var rigidbody = go.AddComponent<Rigidbody2D>();
                rigidbody.bodyType = RigidbodyType2D.Kinematic;
                rigidbody.mass = 10;
                var health = go.AddComponent<Health>();
                Set(health, "maxhealth", hp);
                health.GetAttackSound = "打中僵尸";
                var limb = go.AddComponent<limbs>();
                limb.DisconnectType = type;
                limb.ZombieBodyCenter = zombie;
                limb.GetHitFxs = new List<GameObject> { hitFx };
                limb.GetHitMeleeFxs = new List<GameObject> { hitMeleeFx };
                limb.BreakBodyFxs = new List<GameObject> { breakFx };
                UnityEventTools.AddPersistentListener(health.OnGetAttack, limb.GetBulltHit);
                UnityEventTools.AddPersistentListener(health.OnGetAttack, () => limb.Repel(0.5f));
                return limb;
            }
        }

        Daifu BuildPlayer()
        {
            var go = Make("Player", null, 0, 0, 9);
            var rigidbody = go.AddComponent<Rigidbody2D>();
            rigidbody.mass = 5;
            rigidbody.gravityScale = 3;
            Box(go, 1, 2.5f, 1.25f, false, true);
            var health = go.AddComponent<Health>();
            Set(health, "maxhealth", 100f);
            health.DieSound = "戴夫倒下";
            var daifu = go.AddComponent<Daifu>();
            UnityEventTools.AddPersistentListener(health.OnDie, daifu.PlayerOnDie);
            daifu.myhealth = health;
            daifu.Myrigidbody2d = rigidbody;
            daifu.Myanimator = go.AddComponent<Animator>();
            daifu.defaultshadow = true;
            daifu.LeftPosOffset = -0.5f;
            daifu.RightPosOffset = 0.5f;
            daifu.JumpStrenth = new Vector2(0, 3500);
            daifu.MaxJumpCount = 2;
            daifu.HeadPos = Make("HeadPos", go.transform, 0, 2.4f).transform;
            daifu.BodyBone = Make("BodyBone", go.transform, 0, 1.5f).transform;
            daifu.GunPos = Make("GunPos", daifu.BodyBone, 0, -0.3f).transform;
            var gun = Make("Gun", daifu.GunPos).AddComponent<Gun>();
            gun.gameObject.AddComponent<Animator>();
            gun.Bullet = bullet.gameObject;
            gun.bullet_type = BulletType.散弹;
            gun.HandHoldPos = Make("HandHoldPos", gun.transform).transform;
            gun.ShootPos = Make("ShootPos", gun.transform, 0, -1.2f).transform;
            gun.PhysicsAttackPos = Make("PhysicsAttackPos", gun.transform, 0, -1.5f).transform;
            gun.TrailFx = Make("TrailFx", gun.transform, 0, -1.5f);
            daifu.HandGun = gun;
            go.AddComponent<EquipMent>().DisAbleEquipMent = new List<GameObject> { Make("Hat", go.transform, 0, 2.6f) };
            return daifu;
        }
    }
}
