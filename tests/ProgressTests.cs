/*
 * Checks level unlocking, kill combos and slow motion, the object pool, level completion with its
 * records, the buttons, death and save data carried between scenes. Each test starts on an empty
 * PlayerPrefs file, so keys set here are the only saved state. Exit puts the player at x 98, moves
 * the camera's parent with it and walks right for 30 frames, which completes the level in the
 * tests below.
 */
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ProgressTests : Scene
{
    static GameCenter C => GameCenter.instance;
    static string Now => SceneManager.GetActiveScene().name;
    /// <summary>
    /// A level counts as unlocked when its menu button is enabled.
    /// </summary>
    static bool Open(string b) => One<Button>(b).enabled;

    static void Exit()
    {
        Player.transform.position = new Vector3(98, 0);
        Camera.main.transform.parent.position = new Vector3(98, 3);
        Play("hold D", "wait 30", "hold");
    }

    static void Kill(string z) => One<Zombie>(z).AllBodies[0].GetComponent<Health>().Dodelta(-100);

    /// <summary>A run before this one reached Level_2.</summary>
    static void Menu()
    {
        PlayerPrefs.SetInt("MaxLevel", 2);
        Load("Menu");
    }

    [Fact]
    public void MenuOpensSavedLevels()
    {
        Menu();
        Assert.True(Open("Level_2"));
        Assert.False(Open("Level_3"));
        Play("click Level_2");
        Assert.Equal("Level_2", Now);
    }

    [Fact]
    public void LockedLevelAndClear()
    {
        Menu();
        Play("click Level_3");
        Assert.Equal("Menu", Now);
        Play("click Clear", "wait 1");
        // GetInt's fallback is 1, so a deleted key passes as well as a stored 1.
        Assert.Equal(1, PlayerPrefs.GetInt("MaxLevel", 1));
        Assert.False(Open("Level_2"));
        Assert.True(Open("Level_1"));
    }

    [Fact]
    public void TwoKillsSlowTime()
    {
        Load("Level_1");
        Kill("Zombie");
        Kill("StickZombie");
        Assert.Equal(2, C.MomentKill);
        Assert.Equal(0.2f, Time.timeScale);
        Wait(60);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(1, C.MomentKill);
    }

    [Fact]
    public void ComboThresholdsDecayAndBest()
    {
        Load("Level_1");
        float t = 0;
        // Each pair is a count set directly and how long time stays at 0.2; a 3 after the 8 leaves
        // time at 1, so its span is 0 to 0.004 s.
        foreach (var (k, s) in new[] { (2, 0.08f), (4, 0.2f), (8, 0.4f), (3, 0f) })
        {
            t = Time.time;
            C.MomentKill = k;
            Assert.Equal(s > 0 ? 0.2f : 1, Time.timeScale);
            while (Time.timeScale < 1)
            {
                Wait(1);
            }
            Assert.InRange(Time.time - t, s, s + 0.004f);
        }
        // t now holds when 3 was set: the count falls to 2 about 0.5 s later, stays 2 for 28
        // frames and is 1 within 3 more, while UI_MaxCombo still shows the best of 8.
        while (C.MomentKill == 3)
        {
            Wait(1);
        }
        Assert.InRange(Time.time - t, 0.5f, 0.52f);
        Assert.Equal(2, C.MomentKill);
        Wait(28);
        Assert.Equal(2, C.MomentKill);
        Wait(3);
        Assert.Equal(1, C.MomentKill);
        C.StatisticsScore();
        Assert.Equal("8", C.UI_MaxCombo.text);
    }

    [Fact]
    public void PoolReusesObjects()
    {
        Load("Level_1");
        var a = C.GetObject("字", new Vector3(3, 4));
        Assert.True(a.activeSelf);
        Assert.Equal(new Vector3(3, 4), a.transform.position);
        C.MyDestroy(a);
        // MyDestroy keeps the object showing past 110 frames; by 125 it is hidden and parented
        // under recovery.
        Wait(110);
        Assert.True(a.activeSelf);
        Wait(15);
        Assert.False(a.activeSelf);
        Assert.Equal(C.recovery, a.transform.parent);
        var p = C.AllPrefabs["字"];
        // Of five requests for the same prefab, the fifth hands back the recycled object.
        Assert.Same(a, Enumerable.Range(0, 5).Select(_ => C.GetObject(p, Vector3.zero, Quaternion.identity)).ToArray()[4]);
    }

    [Fact]
    public void PoolFullDestroysAndScaleRestored()
    {
        Load("Level_1");
        var s = Enumerable.Range(0, 3).Select(_ => C.GetObject("字", Vector3.zero)).ToArray();
        s[0].transform.localScale = Vector3.one * 0.2f;
        // A put with delay 0 and scale one recycles the object within a frame and resets its scale
        // from 0.2 to one.
        C.PutObject(s[0], 0, Vector3.one);
        Wait(1);
        Assert.False(s[0].activeSelf);
        Assert.Equal(Vector3.one, s[0].transform.localScale);
        // With the cap lowered to 3, both later puts destroy their objects while s[0] stays
        // pooled; Unity's == reports destroyed objects as null.
        C.PoolObjMaxCount = 3;
        C.PutObject(s[1]);
        C.PutObject(s[2], 0, Vector3.one);
        Wait(1);
        Assert.True(s[0] != null && s[1] == null && s[2] == null);
    }

    [Fact]
    public void ExitCompletesLevel()
    {
        Load("Level_1");
        Player.HandGun.Damage = -25;
        Exit();
        Assert.True(C.GameCompleteUI.activeSelf);
        Assert.Equal("0", C.UI_MaxCombo.text);
        Assert.Equal(C.UI_CompleteTime.text, C.UI_CompleteTimeHistory.text);
        // The first clear raises MaxLevel to 2 and saves the gun damage; with no earlier run, the
        // best time shown equals this run's time.
        Assert.Equal(2, PlayerPrefs.GetInt("MaxLevel"));
        Assert.Equal(-25, PlayerPrefs.GetFloat("GunDamage"));
        Assert.Contains("过关", MasterAudio.Played);
    }

    [Fact]
    public void WorseRunKeepsBest()
    {
        PlayerPrefs.SetInt("MaxLevel", 3);
        Load("Level_1");
        C.MomentKill = 3;
        Exit();
        string t = C.UI_CompleteTime.text;
        // The second run waits 100 frames before its exit, so it is slower and has combo 0; the
        // first run's time and combo of 3 stay as the best, on screen and in PlayerPrefs, and
        // MaxLevel 3 is not lowered.
        Play("click GotoMenu", "click Level_1", "wait 100");
        Exit();
        Assert.Equal("0", C.UI_MaxCombo.text);
        Assert.InRange(float.Parse(C.UI_CompleteTime.text), 1.75f, 1.85f);
        Assert.Equal("3", C.UI_MaxComboHistory.text);
        Assert.Equal(t, C.UI_CompleteTimeHistory.text);
        Assert.Equal(float.Parse(t), PlayerPrefs.GetFloat("Leve1_MaxTime"));
        Assert.Equal(3, PlayerPrefs.GetInt("Leve1_MaxCombo"));
        Assert.Equal(3, PlayerPrefs.GetInt("MaxLevel"));
    }

    [Fact]
    public void Buttons()
    {
        Load("Level_1");
        Exit();
        Play("click NextLevel");
        Assert.Equal("Level_2", Now);
        Exit();
        Play("click GotoMenu");
        Assert.Equal("Menu", Now);
        // Level_3 opens here after Level_1 and Level_2 were cleared, where MaxLevel 2 kept it shut
        // in LockedLevelAndClear.
        Play("click Level_3");
        Player.myhealth.Dodelta(-200);
        // 125 frames passes the moment the death UI shows, which FallingBelowDieWallKills puts
        // between 110 and 122 frames after death.
        Wait(125);
        Play("click GameRestart");
        Assert.Equal("Level_3", Now);
        Assert.Equal(100, Player.myhealth.CurrentHealth);
        Player.myhealth.Dodelta(-200);
        Wait(125);
        Play("click QuitGame");
        Assert.True(Host.Quit);
    }

    [Fact]
    public void FallingBelowDieWallKills()
    {
        Load("Level_1");
        Player.transform.position = new Vector3(0, -21);
        Wait(1);
        Assert.True(Player.myhealth.Die());
        Assert.False(Player.CanControl);
        Play("hold D", "wait 110");
        Assert.Equal(0, Player.transform.position.x);
        Assert.False(C.DieUI.activeSelf);
        Wait(12);
        Assert.True(C.DieUI.activeSelf);
    }

    [Fact]
    public void SavedGunStatsReachNextLevel()
    {
        Load("Level_1");
        Player.HandGun.BulletCount = 4;
        DataSave.SaveData();
        // LoadScene is called directly, not through Load, and one frame lets the new scene start
        // before the gun is read.
        SceneManager.LoadScene("Level_2");
        Wait(1);
        Assert.Equal(4, Player.HandGun.BulletCount);
    }

    [Fact]
    public void SavedDataRules()
    {
        Load("Menu");
        var d = One<DataSave>();
        var p = DataSave.Player;
        Assert.Equal(new[] { 0, 0, 0, 0 }, new[] { p.Leve1_MaxCombo, p.Leve2_MaxCombo, p.Leve3_MaxCombo, p.Leve4_MaxCombo });
        Assert.Equal(new[] { 1e4f, 1e4f, 1e4f, 1e4f }, new[] { p.Leve1_MaxTime, p.Leve2_MaxTime, p.Leve3_MaxTime, p.Leve4_MaxTime });
        for (int i = 1; i < 5; i++)
        {
            // SaveScore(i, i, i * 10) gives level i combo i and time i * 10; level 2, for example,
            // gets 2 and 20, as read back after the click.
            DataSave.SaveScore(i, i, i * 10);
        }
        PlayerPrefs.SetInt("BulletCount", 5);
        PlayerPrefs.SetFloat("ShootCD", 0.5f);
        PlayerPrefs.SetFloat("GunDamage", -30);
        PlayerPrefs.SetFloat("BulletThrough", 0.3f);
        PlayerPrefs.SetFloat("MeleeDamage", -40);
        Play("click Level_1");
        Assert.False(d == null);
        p = DataSave.Player;
        Assert.Equal(new[] { 1, 2, 3, 4 }, new[] { p.Leve1_MaxCombo, p.Leve2_MaxCombo, p.Leve3_MaxCombo, p.Leve4_MaxCombo });
        Assert.Equal(new[] { 10f, 20, 30, 40 }, new[] { p.Leve1_MaxTime, p.Leve2_MaxTime, p.Leve3_MaxTime, p.Leve4_MaxTime });
        var g = Player.HandGun;
        // ShootCD lands in the player's AttackCD and MeleeDamage in the gun's AdditiveMeleeDamage.
        Assert.Equal((5, 0.5f, -30f, 0.3f, -40f), (g.BulletCount, Player.AttackCD, g.Damage, g.BulletThrough, g.AdditiveMeleeDamage));
    }
}
