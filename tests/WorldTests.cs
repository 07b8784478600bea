/*
 * Checks the world of Level_1 around the player: zombies walking, biting, dying and crawling, the
 * balloon and stick zombies, tool cards, culling of far objects, shadows, camera shake, effects,
 * the crate, the complete panel, scenery, footsteps, sounds and room logs. Most tests put the
 * player or a zombie straight at a spot, let frames pass with Wait, then read positions, health
 * and played sounds. O finds an object by name even when inactive, while On returns only active
 * ones.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using static DarkTonic.MasterAudio.MasterAudio;

public class WorldTests : Scene
{
    static GameObject O(string n) => EngineHost.Objects.First(g => g.name == n);
    static GameObject[] On(string n) => EngineHost.Objects.Where(g => g.name == n && g.activeInHierarchy).ToArray();
    static Vector3 P(string n) => O(n).transform.position;
    static void At(Component c, float x, float y = 0) => c.transform.position = new Vector3(x, y);
    /// <summary>
    /// Moves in two hops with one frame run at the halfway point, so that point is updated once
    /// before the final spot.
    /// </summary>
    static void Go(float x)
    {
        At(Player, x / 2);
        Wait(1);
        At(Player, x);
    }
    static Zombie Z(string n = "Zombie") => One<Zombie>(n);
    static Health H(string n) => One<Health>(n);
    static GameObject Card(ToolsType t)
    {
        var c = GameCenter.instance.SpawnATool(new Vector3(5, 0), t);
        c.GetComponent<道具>().Init();
        return c;
    }

    [Fact]
    public void ZombieWalksToPlayer()
    {
        Load("Level_1");
        var z = Z();
        Wait(60);
        Assert.InRange(z.transform.position.x, 19.5f, 19.7f);
        // After 60 frames the zombie is near 19.6, and Move is 1 - x / 25: 1 - 19.6 / 25 = 0.216.
        Assert.Equal(1 - 19.6f / 25, z.GetAnimator().GetFloat("Move"), 0.01);
    }

    [Fact]
    public void ZombieSpeedKnockAndBite()
    {
        Load("Level_1");
        var z = Z();
        z.UseSpeed = 1;
        Wait(30);
        Assert.Equal(19, z.transform.position.x, 0.05);
        z.WalkSpeed = 0;
        H("Body").Dodelta(-1, Vector2.left, default, HitType.Melee);
        Wait(20);
        // With walking stopped, a melee hit knocks the zombie from 19 to 21.5, and a plain hit
        // only 1.1 further.
        Assert.Equal(21.5, z.transform.position.x, 0.05);
        H("Body").Dodelta(-1, Vector2.left, default);
        Wait(20);
        Assert.Equal(22.6, z.transform.position.x, 0.05);
        At(z, 1.5f);
        Wait(29);
        Assert.Equal(100, Player.myhealth.CurrentHealth);
        Wait(3);
        // Next to the player the bite lands between frames 29 and 32 and costs 40 health.
        Assert.Equal(60, Player.myhealth.CurrentHealth);
    }

    [Fact]
    public void HeadKillDropsZombie()
    {
        Load("Level_1");
        var z = Z();
        var copy = UnityEngine.Object.Instantiate(z.gameObject).GetComponent<Zombie>();
        z.AllBodies[0].Skin = null;
        H("Head").Dodelta(-30);
        Assert.True(z.Die());
        Assert.Equal(1, GameCenter.instance.MomentKill);
        // A head kill counts one kill and frees every limb as a parentless dynamic body; a frame
        // later the zombie object is hidden.
        Assert.All(z.AllBodies, l => Assert.True(l.transform.parent == null && l.Getrigidbody2d().bodyType == RigidbodyType2D.Dynamic));
        Wait(1);
        Assert.False(z.gameObject.activeSelf);
        copy.AllBodies[0].GetComponent<Health>().Dodelta(-30);
        Assert.True(copy.Die());
    }

    [Fact]
    public void FeetCrawlOnceAndDeadZombieCountsOnce()
    {
        Load("Level_1");
        var z = Z();
        var a = z.GetAnimator();
        H("Foot1").Dodelta(-20);
        Assert.Equal(("liewalkpre", 0.3f), (a.state[0], z.WalkSpeed));
        z.WalkSpeed = 2;
        H("Foot2").Dodelta(-20);
        // The second foot neither re-enters liewalkpre nor changes the speed, and does not kill.
        Assert.Equal((1, 2f, false), (a.stateEntries[0], z.WalkSpeed, z.Die()));
        One<limbs>("Head").Skin = null;
        H("Body").Dodelta(-60);
        Assert.True(z.Die() && One<limbs>("Head").IsShodow);
        H("Head").Dodelta(-30);
        // Killing through the body marks the head IsShodow, and damaging that head later adds no
        // second kill.
        Assert.Equal(1, GameCenter.instance.MomentKill);
    }

    [Fact]
    public void BalloonZombieFloatsToPlayer()
    {
        Load("Level_1");
        Go(44);
        Wait(10);
        var p = P("BalloonZombie");
        Assert.True(p.x < 50 && p.y < 6);
    }

    [Fact]
    public void PoppedBalloonFallsThenWalksLevel()
    {
        Load("Level_1");
        Go(44);
        Wait(5);
        H("Balloon").Dodelta(-10);
        Wait(30);
        float x = P("BalloonZombie").x;
        Assert.True(P("BalloonZombie").y > 0);
        Wait(31);
        Assert.Equal(x, P("BalloonZombie").x);
        Assert.False(O("Balloon").activeSelf);
        At(Player, 44, 3);
        Wait(1);
        Assert.Equal(0, P("BalloonZombie").y);
        // With the player at (44, 3) one frame puts the fallen zombie on the ground walking left;
        // calling 落下 again still leaves 气球爆 played only once.
        Assert.True(P("BalloonZombie").x < x);
        One<Zombie_气球僵尸>().落下();
        Assert.Single(Played, "气球爆");
    }

    [Fact]
    public void StickZombieHitsPlayer()
    {
        Load("Level_1");
        At(Player, 34);
        Wait(32);
        Assert.Equal(30, Player.myhealth.CurrentHealth);
        Assert.NotEmpty(On("BloodBoom"));
    }

    [Fact]
    public void StickHurtsOnceUntilReset()
    {
        Load("Level_1");
        var s = One<棍子>();
        s.AttackPlayer();
        Assert.False(s.Attacked);
        // Out of reach, AttackPlayer does not set Attacked; in reach it hurts once, 100 to 70,
        // until SetAttacked(false) allows 70 to 40.
        At(Player, 34);
        s.AttackPlayer();
        s.AttackPlayer();
        Assert.Equal(70, Player.myhealth.CurrentHealth);
        s.SetAttacked(false);
        s.AttackPlayer();
        Assert.Equal(40, Player.myhealth.CurrentHealth);
    }

    [Fact]
    public void CardFliesToPlayerAndAddsDamage()
    {
        Load("Level_1");
        var c = Card(ToolsType.伤害提升);
        Wait(6);
        Assert.True(c.transform.position.y > 4);
        Wait(30);
        Assert.Equal(-40, Player.HandGun.Damage);
        Assert.False(c.activeSelf);
    }

    [Fact]
    public void EachCardGivesItsGainAndText()
    {
        Load("Level_1");
        var g = Player.HandGun;
        foreach (var t in new[] { ToolsType.伤害提升, ToolsType.穿透几率, ToolsType.近战伤害 })
        {
            // Child (int)t - 1 of the card is the one shown for that type; 40 frames later it is
            // hidden.
            var i = Card(t).transform.GetChild((int)t - 1).gameObject;
            Assert.True(i.activeSelf);
            Wait(40);
            Assert.False(i.activeSelf);
        }
        Assert.Equal((-40f, 0.1f, -40f), (g.Damage, g.BulletThrough, g.AdditiveMeleeDamage));
        Assert.Equal(new[] { "+伤害", "+穿透几率", "+近战伤害" }, On("字").Select(t => t.GetComponent<TMP_Text>().text));
    }

    [Fact]
    public void FarObjectsSleep()
    {
        Load("Level_1");
        var b = O("BalloonZombie");
        Assert.False(b.activeSelf);
        At(Player, 15);
        Wait(2);
        Assert.True(b.activeSelf);
    }

    [Fact]
    public void CullingEdgeAndNoActive()
    {
        Load("Level_1");
        At(Player, 10);
        Wait(2);
        // The balloon zombie wakes with the player at 10.5 but not at 10; NoActive hides a zombie
        // regardless.
        Assert.False(O("BalloonZombie").activeSelf);
        At(Player, 10.5f);
        Wait(2);
        Assert.True(O("BalloonZombie").activeSelf);
        Z().NoActive = true;
        Wait(1);
        Assert.False(Z().gameObject.activeSelf);
    }

    [Fact]
    public void ShadowOnGroundBelow()
    {
        Load("Level_1");
        At(Player, 5, 3);
        Wait(1);
        Assert.Contains(On("Shadow"), s => s.transform.position == new Vector3(5, 0) && s.transform.localScale == Vector3.one);
        Go(70);
        Wait(1);
        Assert.Equal("瓦片", Player.FootTag);
    }

    [Fact]
    public void ShadowHiddenOffGroundAndGivenBack()
    {
        Load("Level_1");
        Assert.Equal(3, On("Shadow").Length);
        At(Z("StickZombie"), -35);
        Wait(1);
        Assert.Equal(2, On("Shadow").Length);
        Z().NoActive = true;
        Wait(2);
        Assert.Single(On("Shadow"));
        Z().NoActive = false;
        Wait(2);
        var taken = Enumerable.Range(0, 3).Select(_ => GameCenter.instance.GetObject("Shadow", new Vector3(-30, 0))).ToArray();
        Wait(1);
        // Shadows given back to the pool can be taken again and are not pulled back by their
        // former owners a frame later.
        Assert.All(taken, s => Assert.Equal(-30, s.transform.position.x));
    }

    [Fact]
    public void ShotShakesCamera()
    {
        Load("Level_1");
        var c = Camera.main.transform;
        var rest = c.localPosition;
        Play("hold Mouse0", "wait 2");
        Assert.NotEqual(rest, c.localPosition);
        Wait(20);
        Assert.Equal(rest, c.localPosition);
    }

    [Fact]
    public void ShakeEndsWhenAmountRunsOut()
    {
        Load("Level_1");
        ECCameraShake.shakeDuration = 5;
        ECCameraShake.shakeAmount = 0.05f;
        Wait(5);
        // With amount 0.05 the shake stops within 5 frames, both values reach 0 and the camera
        // sits at (0, 0, -10).
        Assert.Equal((0f, 0f), (ECCameraShake.shakeDuration, ECCameraShake.shakeAmount));
        Assert.Equal(new Vector3(0, 0, -10), Camera.main.transform.localPosition);
    }

    [Fact]
    public void SmokeGoesAfterItsTimer()
    {
        Load("Level_1");
        var s = O("Smoke");
        Wait(170);
        // Unity's bool conversion is false for a destroyed object, so the smoke goes between
        // frames 170 and 180.
        Assert.True(s);
        Wait(10);
        Assert.False(s);
    }

    [Fact]
    public void EffectPlaysItsFrames()
    {
        Load("Level_1");
        var a = GameCenter.instance.GetObject("Spark", default).GetComponent<NormalAnimation>();
        var r = a.GetComponent<SpriteRenderer>();
        Wait(3);
        Assert.Same(a.Animation[1], r.sprite);
        Wait(10);
        Assert.True(a.PlayOver);
        Assert.Same(a.Animation[3], r.sprite);
        var b = UnityEngine.Object.Instantiate(GameCenter.instance.AllPrefabs["Spark"]).GetComponent<NormalAnimation>();
        int n = 0;
        b.PlayingAction.AddListener(() => n++);
        // A fresh copy of the prefab fires PlayingAction 3 times in 13 frames.
        Wait(13);
        Assert.Equal(3, n);
    }

    [Fact]
    public void EffectBackrunLoopAndEnd()
    {
        Load("Level_1");
        var a = GameCenter.instance.GetObject("Spark", default).GetComponent<NormalAnimation>();
        var r = a.GetComponent<SpriteRenderer>();
        int n = 0;
        a.OverAction.AddListener(() => n++);
        a.gameObject.SetActive(false);
        // Set while inactive, the flags make the next enable start on the last sprite; looping
        // keeps it there, and once Loop is off the end fires OverAction once and hides the object.
        a.backrun = a.Loop = a.IsDestroy = true;
        a.gameObject.SetActive(true);
        Assert.Same(a.Animation[3], r.sprite);
        Wait(13);
        Assert.Same(a.Animation[3], r.sprite);
        a.Loop = false;
        Wait(13);
        Assert.Equal((1, false), (n, a.gameObject.activeSelf));
    }

    [Fact]
    public void CrateStateByHealth()
    {
        Load("Level_1");
        var t = One<Tools>();
        var s = t.AllToolStates;
        t.Myhealth.Dodelta(-15);
        Assert.Same(s[1].sprite, t.spriterenderer.sprite);
        var a = Camera.main.GetComponent<Animator>();
        Assert.False(a.GetBool("CameraShakeTrigger"));
        t.Myhealth.Dodelta(-15);
        Assert.Same(s[2].sprite, t.spriterenderer.sprite);
        // Each 15 damage moves the crate one sprite state on; only the second sets the camera
        // shake trigger.
        Assert.True(a.GetBool("CameraShakeTrigger"));
    }

    [Fact]
    public void CompletePanelSlidesIn()
    {
        Load("Level_1");
        var p = (RectTransform)O("Panel").transform;
        GameCenter.instance.GameCompleteUI.SetActive(true);
        Assert.Equal("0", GameCenter.instance.UI_MaxCombo.text);
        float top = -800;
        for (int i = 0; i < 31; i++, Wait(1))
        {
            top = Math.Max(top, p.anchoredPosition.y);
        }
        // Within 31 frames the panel rises above 0 and settles back at exactly 0.
        Assert.True(top > 0);
        Assert.Equal(Vector2.zero, p.anchoredPosition);
    }

    [Fact]
    public void HatIsTakenOff()
    {
        Load("Level_1");
        Assert.False(O("Hat").activeSelf);
    }

    [Fact]
    public void SceneryMoves()
    {
        Load("Level_1");
        Play("hold D", "wait 60");
        Assert.Equal(0.5, P("BackGround").x, 0.01);
        // 60 frames of walking put BackGround at 0.5 and the cloud at -61/60 ≈ -1.017.
        Assert.Equal(-61 / 60.0, P("Cloud").x, 0.01);
        At(Player, 5, 5);
        Wait(1);
        Assert.Equal(15, P("Sky").y);
    }

    [Fact]
    public void FootstepsByGround()
    {
        Load("Level_1");
        Play("hold D Mouse0", "wait 25");
        Assert.Contains("踩草地", Played);
        Assert.Contains("枪声", Played);
        Played.Clear();
        Go(65);
        Play("hold D", "wait 40");
        Assert.Contains("踩房顶", Played);
        Assert.DoesNotContain("踩草地", Played);
    }

    [Fact]
    public void SoundChancesAndHits()
    {
        Load("Level_1");
        var z = Z();
        for (int i = 0; i < 1000; i++)
        {
            z.PlayAudio10("a");
            z.PlayAudio30("b");
            z.PlayAudio60("c");
        }
        // The ranges centre on 10, 30 and 60 percent of 1000 calls with margins of about 3
        // standard deviations: for 10 percent, √(1000 · 0.1 · 0.9) ≈ 9.5, and 30 / 9.5 ≈ 3.2.
        Assert.InRange(Played.Count(s => s == "a"), 70, 130);
        Assert.InRange(Played.Count(s => s == "b"), 250, 350);
        Assert.InRange(Played.Count(s => s == "c"), 550, 650);
        One<Tools>().PlaySoundFx("d");
        H("Head").Dodelta(-1);
        Player.myhealth.Dodelta(-100);
        // Subset takes the larger set first, so all four names must have been played.
        Assert.Subset(Played.ToHashSet(), new[] { "d", "受击", "打中僵尸", "戴夫倒下" }.ToHashSet());
    }

    [Fact]
    public void RoomChangeIsLogged()
    {
        Load("Level_1");
        var e = Console.Error;
        var w = new StringWriter();
        Console.SetError(w);
        try
        {
            Go(41);
            Wait(1);
        }
        finally
        {
            // Restoring stderr in finally gives later tests the real stream even when Go throws.
            Console.SetError(e);
        }
        Assert.Contains("Started Room Transition - Current Room:1 - Previous Room:0", w.ToString());
        Assert.Contains("Finished Room Transition - Current Room:1 - Previous Room:0", w.ToString());
    }
}
