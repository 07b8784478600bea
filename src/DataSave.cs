/*
 * Persists player upgrades and per-level scores in PlayerPrefs. LoadData fills the static Player
 * record with saved values or defaults and calls GetScore for levels 1 through 4. SaveData writes
 * the live values read from GameCenter's player, while SaveScore, SaveLevel and ClearAllData each
 * write or wipe one part. Nothing is read back into Player until LoadData runs again.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class DataSave : MonoBehaviour
{
    /// <summary>
    /// 玩家数据
    /// </summary>
    public static PlayerData Player;

    /// <summary>
    /// Keeps this object alive across scene loads.
    /// </summary>
    void Start()
    {
        //数据部分
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// 清除PlayerPrefs
    /// </summary>
    public static void ClearAllData()
    {
        // Deletes every PlayerPrefs key, including scores and MaxLevel, not only the keys this
        // class writes.
        PlayerPrefs.DeleteAll();
    }

    /// <summary>
    /// 加载PlayerPrefs 数据
    /// </summary>
    public static void LoadData()
    {
        // Defaults apply when a key is absent; a fresh save gives 2 bullets, a 0.8 shoot cooldown
        // and -20 gun damage.
        Player.BulletCount = PlayerPrefs.GetInt("BulletCount", 2);
        Player.ShootCD = PlayerPrefs.GetFloat("ShootCD", .8f);
        Player.GunDamage = PlayerPrefs.GetFloat("GunDamage", -20f);
        Player.BulletThrough = PlayerPrefs.GetFloat("BulletThrough", 0f);
        Player.MeleeDamage = PlayerPrefs.GetFloat("MeleeDamage", -20f);
        Player.MaxLevel = PlayerPrefs.GetInt("MaxLevel", 1);
        for (int i = 1; i < 5; i++)
        {
            GetScore(i);
        }
    }

    /// <summary>
    /// 保存PlayerPrefs 数据
    /// </summary>
    public static void SaveData()
    {
        // Does not write MaxLevel or scores; SaveLevel and SaveScore handle those.
        PlayerPrefs.SetInt("BulletCount", GameCenter.instance.Player.HandGun.BulletCount);
        PlayerPrefs.SetFloat("ShootCD", GameCenter.instance.Player.AttackCD);
        PlayerPrefs.SetFloat("GunDamage", GameCenter.instance.Player.HandGun.Damage);
        PlayerPrefs.SetFloat("BulletThrough", GameCenter.instance.Player.HandGun.BulletThrough);
        PlayerPrefs.SetFloat("MeleeDamage", GameCenter.instance.Player.HandGun.AdditiveMeleeDamage);
    }

    public static void SaveScore(int Level,int maxcombo,float maxtime)
    {
        // Overwrites the stored values without comparing them to earlier bests; levels outside 1
        // to 4 are ignored.
        switch (Level)
        {
            case 1:
                PlayerPrefs.SetInt("Leve1_MaxCombo", maxcombo);
                PlayerPrefs.SetFloat("Leve1_MaxTime", maxtime);
                break;
            case 2:
                PlayerPrefs.SetInt("Leve2_MaxCombo", maxcombo);
                PlayerPrefs.SetFloat("Leve2_MaxTime", maxtime);
                break;
            case 3:
                PlayerPrefs.SetInt("Leve3_MaxCombo", maxcombo);
                PlayerPrefs.SetFloat("Leve3_MaxTime", maxtime);
                break;
            case 4:
                PlayerPrefs.SetInt("Leve4_MaxCombo", maxcombo);
                PlayerPrefs.SetFloat("Leve4_MaxTime", maxtime);
                break;
            default: break;
        }
    }

    public static void GetScore(int Level)
    {
        switch (Level)
        {
            case 1:
                Player.Leve1_MaxCombo = PlayerPrefs.GetInt("Leve1_MaxCombo", 0);
                // An unset time reads as 10000 and an unset combo as 0.
                Player.Leve1_MaxTime = PlayerPrefs.GetFloat("Leve1_MaxTime", 10000f);
                break;
            case 2:
                Player.Leve2_MaxCombo = PlayerPrefs.GetInt("Leve2_MaxCombo", 0);
                Player.Leve2_MaxTime = PlayerPrefs.GetFloat("Leve2_MaxTime", 10000f);
                break;
            case 3:
                Player.Leve3_MaxCombo = PlayerPrefs.GetInt("Leve3_MaxCombo", 0);
                Player.Leve3_MaxTime = PlayerPrefs.GetFloat("Leve3_MaxTime", 10000f);
                break;
            case 4:
                Player.Leve4_MaxCombo = PlayerPrefs.GetInt("Leve4_MaxCombo", 0);
                Player.Leve4_MaxTime = PlayerPrefs.GetFloat("Leve4_MaxTime", 10000f);
                break;
            default: break;
        }
    }

    public static void SaveLevel()
    {
        // Stores whatever value Player.MaxLevel currently holds.
        PlayerPrefs.SetInt("MaxLevel", Player.MaxLevel);
    }
}
