/*
 * Drives the player in Level_1 through scripted input and checks walking, aiming, jumping,
 * dashing, shooting, reloading, bullets and melee. Go sets the mouse before loading, lets nine
 * frames pass and then runs its script, and each Go reloads the level, so one test can start over.
 * Script steps hold keys (a bare hold lets go of them), move the mouse, click and wait frames. The
 * small helpers only read the player, its gun, animator states and the played-sound list.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static DarkTonic.MasterAudio.MasterAudio;

public class PlayerTests : Scene
{
    static void Go(params string[] s)
    {
        // A mouse at x 1700 makes the player face right; WallBackwardsAndTurning shows that 220
        // makes it face left.
        Input.mousePosition = new Vector3(1700, 420);
        Load("Level_1");
        Play("wait 9");
        Play(s);
    }
    static void At(float x) { Player.transform.position = new Vector3(x, 0); Wait(1); }
    static Gun G => Player.HandGun;
    static Vector3 P => Player.transform.position;
    static string S0 => Player.Myanimator.state[0];
    static string S1 => Player.Myanimator.state[1];
    static int Shots => Played.Count(x => x == "枪声");
    static bool Live(string n) => Host.Find<Transform>().Any(t => t.gameObject.name == n);
    /// <summary>
    /// Takes a bullet of the hand gun's prefab from GameCenter's pool at (x, y) and starts it along
    /// d made unit length; through goes to Init's last argument.
    /// </summary>
    static Bullet Fire(float x, float y, Vector2 d, float through)
    {
        var b = GameCenter.instance.GetObject(G.Bullet, new Vector3(x, y), Quaternion.identity).GetComponent<Bullet>();
        b.Init(d.normalized, 90, -8, 1, through);
        return b;
    }

    [Fact]
    public void WalkAndAim()
    {
        Go("hold D", "wait 60");
        // Precision 1 compares to one decimal place; the aim may point within about 18 degrees of
        // +x, since cos 18.2° ≈ 0.95.
        Assert.Equal(6, P.x, 1);
        var aim = G.ShootPos.position - G.HandHoldPos.position;
        Assert.True(aim.x > 0.95f * aim.magnitude);
    }

    [Fact]
    public void WallBackwardsAndTurning()
    {
        Input.mousePosition = new Vector3(220, 420);
        Load("Level_1");
        Play("hold D", "wait 60");
        // Facing left while walking right, the player covers only about 4 units in 60 frames,
        // against 6 when facing forward.
        Assert.Equal(-1, Player.FaceDirection);
        Assert.Equal(4, P.x, 1);
        Play("mouse 1700 420", "wait 2");
        Assert.Equal(1, Player.FaceDirection);
        Play("mouse 220 420", "hold A", "wait 2");
        Assert.Equal(-1, Player.FaceDirection);
        Assert.True(Player.transform.localScale.x < 0);
        Play("wait 200");
        Assert.Equal(-8.6, P.x, 1);
        var bg = One<BackGround>().transform.position;
        Play("hold A LeftShift", "wait 16");
        Assert.Equal(-8.6, P.x, 1);
        Assert.Equal(bg, One<BackGround>().transform.position);
    }

    [Fact]
    public void Jump()
    {
        Go("hold Space", "wait 20");
        Assert.True(P.y > 2.5f);
        Play("wait 60");
        Assert.Equal(0, P.y, 2);
        Assert.Equal(0, Player.isjump);
    }

    [Fact]
    public void JumpCountCancelAndLanding()
    {
        Go("hold Space", "wait 5");
        Assert.True(Player.Myrigidbody2d.velocity.y > 5);
        Play("hold", "wait 1");
        Assert.True(Player.Myrigidbody2d.velocity.y <= 0);
        // Two more presses with a release between raise isjump to 2, and an air shot adds one to
        // SkyShootForceTimes; landing within 90 frames clears both.
        Play("hold Space", "wait 1", "hold", "wait 1", "hold Space", "wait 1");
        Assert.Equal(2, Player.isjump);
        Play("hold Mouse0", "wait 1");
        Assert.Equal(1, Player.SkyShootForceTimes);
        Play("hold", "wait 90");
        Assert.Equal(0, Player.isjump);
        Assert.Equal(0, Player.SkyShootForceTimes);
    }

    [Fact]
    public void DashAndRun()
    {
        // The first dash frame enters Rush on layer 8 with God on; 15 frames later the dash has
        // ended between 5 and 5.5 on layer 9, and the still-held Shift runs at speed 9, back to 6
        // on release.
        Go("hold LeftShift", "wait 1");
        Assert.Equal("Rush", S0);
        Assert.Equal(8, Player.gameObject.layer);
        Assert.True(Player.myhealth.God);
        Play("wait 15");
        Assert.InRange(P.x, 5, 5.5);
        Assert.Equal(9, Player.gameObject.layer);
        Assert.False(Player.myhealth.God);
        Assert.Equal(9, Player.Move_Speed);
        Play("hold", "wait 1");
        Assert.Equal(6, Player.Move_Speed);
        Go("mouse 220 420", "wait 2", "hold LeftShift", "wait 16");
        Assert.InRange(P.x, -5.5, -5);
    }

    [Fact]
    public void DashCooldownEndsOnKill()
    {
        // A second dash straight after the first leaves x where the first ended; after the kill, A
        // with Shift enters RushBack and carries the player back about 6 units.
        Go("hold LeftShift", "wait 16", "hold", "wait 1", "hold LeftShift", "wait 15");
        Assert.InRange(P.x, 5, 5.5);
        One<Zombie>("Zombie").CompleteDie(Vector2.zero);
        Play("hold", "wait 1", "hold A LeftShift", "wait 1");
        Assert.Equal("RushBack", S0);
        Play("wait 15");
        Assert.InRange(P.x, -1.5, -0.5);
    }

    [Fact]
    public void Shoot()
    {
        Go("hold Mouse0", "wait 1");
        Assert.Equal(8, Host.Find<Bullet>().Count());
        Assert.Equal(1, Shots);
        Assert.Equal(0.9f, Time.timeScale);
        Assert.Equal(1, GameCenter.instance.CameraShake.ShakeCount);
    }

    [Fact]
    public void MagazineReloadAndAirRecoil()
    {
        Go("hold Mouse0", "wait 110");
        Assert.Equal(2, Shots);
        Assert.True(G.Reloading);
        Play("wait 20");
        Assert.Equal(2, Shots);
        Play("wait 25");
        Assert.Equal(3, Shots);
        Play("hold", "wait 60", "hold R", "wait 1", "hold Mouse0", "wait 30");
        Assert.Equal(3, Shots);
        Play("wait 70");
        Assert.Equal(5, Shots);
        // Screen y 0 is the bottom edge, so the gun aims downward in the jump; with AttackCD 0.1
        // and nine bullets more than three shots fire, yet SkyShootForceTimes stays at 2.
        Go("mouse 960 0", "hold Space", "wait 1");
        Player.AttackCD = 0.1f;
        G.BulletCount = 9;
        Play("hold Mouse0", "wait 30");
        Assert.True(Shots > 3);
        Assert.Equal(2, Player.SkyShootForceTimes);
    }

    [Fact]
    public void Bullets()
    {
        Go();
        At(12);
        Play("hold Mouse0", "wait 1", "hold", "wait 12");
        var body = One<Health>("Body");
        Assert.True(body.CurrentHealth < 60);
        Assert.Equal(HitType.Shoot, body.hittype);
        Assert.True(One<Zombie>("Zombie").transform.position.x > 20.2f);
        Play("wait 30");
        Assert.Empty(Host.Find<Bullet>());
    }

    [Fact]
    public void PassThroughHalvingSparks()
    {
        Go();
        var h = One<Health>("Head");
        // The head's ThroughProbability of 1 lets a through-0 bullet go on: head ends at 22, the
        // stick zombie's first body at 26, then the bullet is put away.
        h.GetComponent<limbs>().ThroughProbability = 1;
        var h2 = One<Zombie>("StickZombie").AllBodies[0].GetComponent<Health>();
        var b = Fire(11.5f, 2.2f, Vector2.right, 0);
        Wait(20);
        Assert.Equal(22, h.CurrentHealth);
        Assert.Equal(26, h2.CurrentHealth);
        Assert.False(b.gameObject.activeSelf);
        // With the head's chance at 0 but the bullet's through at 1, the head drops from 22 to 14
        // and the bullet stays active.
        h.GetComponent<limbs>().ThroughProbability = 0;
        b = Fire(11.5f, 2.2f, Vector2.right, 1);
        Wait(8);
        Assert.Equal(14, h.CurrentHealth);
        Assert.True(b.gameObject.activeSelf);
        Fire(-3, 2, new Vector2(1, -0.5f), 0);
        Wait(3);
        Assert.Equal(100, Player.myhealth.CurrentHealth);
        Assert.True(Live("Spark"));
    }

    [Fact]
    public void Melee()
    {
        Go();
        At(26.5f);
        Play("hold Mouse1", "wait 40");
        Assert.True(Live("RepareOk"));
        Play("hold", "wait 1");
        Assert.Equal("WaveGun", S1);
        Assert.Equal(HitType.Melee, One<Health>("Crate").hittype);
        Play("wait 12");
        Assert.False(G.TrailFx.activeSelf);
    }

    [Fact]
    public void MeleeThresholdAndReach()
    {
        Go();
        At(26.5f);
        var c = One<Health>("Crate");
        // At MeleeValue 0.425 the formula below gives -30/20 - 20 = -21.5, the weak swing's value;
        // at 0.625 it gives -(30 + 2)/20 - 20 = -21.6.
        Play("hold Mouse1", "wait 19", "hold", "wait 1");
        Assert.Equal("WaveGun2", S1);
        Assert.Equal(-21.5f, c.EndDamage);
        Play("wait 12", "hold Mouse1", "wait 40", "hold", "wait 1");
        Assert.Equal("WaveGun", S1);
        Assert.True(G.MeleeValue > 0.6f);
        Assert.Equal(-(30 + (G.MeleeValue - 0.425f) * 10) / 20 - 20, c.EndDamage, 4);
        Play("wait 12");
        var h = One<Health>("Head");
        var p = G.PhysicsAttackPos;
        // 1.45 above the head misses and 0.1 lower hits, bracketing the reach; one unit above the
        // player the attack leaves the player unhurt.
        p.position = h.transform.position + new Vector3(0, 1.45f);
        G.PhysicsAttack();
        Assert.Equal(30, h.CurrentHealth);
        p.position -= Vector3.up * 0.1f;
        G.PhysicsAttack();
        Assert.True(h.CurrentHealth < 30);
        p.position = P + Vector3.up;
        G.PhysicsAttack();
        Assert.Equal(100, Player.myhealth.CurrentHealth);
    }

    [Fact]
    public void HealthGodAndHitRecord()
    {
        Go();
        var h = Player.myhealth;
        int hits = 0;
        h.OnGetAttack.AddListener(() => hits++);
        // The one-argument Dodelta(-10) still costs health and counts as a hit, but leaves
        // hittype, hit point, direction and EndDamage from the -50 call.
        h.God = true;
        h.Dodelta(-50, Vector2.left, Vector2.one, HitType.Melee);
        Assert.Equal(100, h.CurrentHealth);
        Assert.Equal(0, hits);
        h.God = false;
        h.Dodelta(-50, Vector2.left, Vector2.one, HitType.Melee);
        h.Dodelta(-10);
        Assert.Equal(40, h.CurrentHealth);
        Assert.Equal(2, hits);
        Assert.Equal(HitType.Melee, h.hittype);
        Assert.Equal(Vector2.one, h.EndHitPoint);
        Assert.Equal(Vector2.left, h.EndHitDirection);
        Assert.Equal(-50, h.EndDamage);
    }
}
