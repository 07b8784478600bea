// The animation clips' events. The controllers' clips are assets that the engine plays; this sends what
// they would, and nothing more, reading the states and parameters the scripts gave each Animator.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Clips
{
    static readonly Dictionary<(Animator, int), int> seen = new Dictionary<(Animator, int), int>();
    static readonly Dictionary<(Object, string), float> timers = new Dictionary<(Object, string), float>();
    static readonly Dictionary<Animator, bool> running = new Dictionary<Animator, bool>();

    public static void Step()
    {
        foreach (var go in EngineHost.Objects.Where(o => o.activeInHierarchy))
        {
            var daifu = go.GetComponent<Daifu>();
            var gun = go.GetComponent<Gun>();
            var zombie = go.GetComponent<Zombie>();
            var animator = go.GetComponent<Animator>();
            if (animator == null || !animator.enabled)
            {
                continue;
            }
            if (daifu != null)
            {
                Player(daifu, animator);
            }
            if (gun != null)
            {
                if (Entered(animator, 0, "Shoot"))
                {
                    gun.PlaySound("枪声");
                }
                if (Entered(animator, 0, "Reload"))
                {
                    gun.SetReloading(true);
                }
                if (Ended(animator, 0, "Reload", 0.6f))
                {
                    gun.SetNowBulletCount(0);
                    gun.SetReloading(false);
                }
            }
            if (zombie != null)
            {
                Every(zombie, "Eat", animator.GetBool("Eat"), 0.5f, () =>
                {
                    var stick = EngineHost.Objects.Select(o => o.GetComponent<棍子>()).FirstOrDefault(s => s != null && s.transform.parent == go.transform);
                    if (stick != null)
                    {
                        stick.SetAttacked(false);
                        stick.AttackPlayer();
                    }
                    go.GetComponent<Zombie_气球僵尸>()?.setattacking();
                    zombie.EatPlayerDodelta();
                });
                Every(zombie, "Move", animator.GetFloat("Move") > 0, 0.5f, () => zombie.PlayAudio10("僵尸"));
            }
        }
    }

    static void Player(Daifu daifu, Animator animator)
    {
        if (Entered(animator, 1, "ShotGun_Shoot"))
        {
            daifu.ShootBullet();
        }
        Ended(animator, 1, "ShotGun_Shoot", daifu.AttackCD);
        if (Entered(animator, 1, "WaveGunPre"))
        {
            daifu.SetMeleeZero();
            daifu.MeleePrepare();
        }
        if (animator.state[1] == "WaveGunPre")
        {
            daifu.AddMeleePower();
        }
        foreach (var wave in new[] { "WaveGun", "WaveGun2" })
        {
            Entered(animator, 1, wave);
            if (animator.state[1] == wave)
            {
                daifu.PhysicsAttack();
            }
            if (Ended(animator, 1, wave, 0.2f))
            {
                daifu.WaveGunOver();
            }
        }
        foreach (var (rush, speed) in new[] { ("Rush", 20), ("RushBack", -20) })
        {
            Entered(animator, 0, rush);
            if (animator.state[0] == rush)
            {
                daifu.RushMove(speed);
            }
            if (Ended(animator, 0, rush, 0.25f))
            {
                daifu.RushOver();
                daifu.BeginRun();
            }
        }
        bool run = animator.GetBool("Run");
        if (running.TryGetValue(animator, out bool was) && was != run)
        {
            daifu.SetWalkSpeed(run ? 9 : 6);
        }
        running[animator] = run;
        Every(daifu, "踩草地", daifu.isground && animator.GetFloat("Move") != 0, 0.3f, () => daifu.PlayAudio_Daifu("踩草地"));
    }

    /// <summary>True once each time the layer enters the state.</summary>
    static bool Entered(Animator animator, int layer, string state)
    {
        if (animator.state[layer] != state || seen.TryGetValue((animator, layer), out int n) && n == animator.stateEntries[layer])
        {
            return false;
        }
        seen[(animator, layer)] = animator.stateEntries[layer];
        return true;
    }

    /// <summary>True when the state's clip has played for its length; the layer then goes back to its default state.</summary>
    static bool Ended(Animator animator, int layer, string state, float length)
    {
        if (animator.state[layer] != state || Time.time - animator.stateBegan[layer] < length - 1e-4f)
        {
            return false;
        }
        animator.state[layer] = "";
        return true;
    }

    /// <summary>An event every period while the clip that holds it plays.</summary>
    static void Every(Object owner, string clip, bool playing, float period, System.Action action)
    {
        if (!playing)
        {
            timers.Remove((owner, clip));
        }
        else if (!timers.TryGetValue((owner, clip), out float next))
        {
            timers[(owner, clip)] = Time.time + period;
        }
        else if (Time.time >= next)
        {
            timers[(owner, clip)] = next + period;
            action();
        }
    }

    public static void Reset()
    {
        seen.Clear();
        timers.Clear();
        running.Clear();
    }
}
