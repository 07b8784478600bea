/*
 * Unlocks level buttons from saved progress and loads scenes by name; ClearAllData wipes all
 * PlayerPrefs and returns to the Menu scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelSelect : MonoBehaviour
{
    public List<Image> UI_LevelButton;
    private void Start()
    {
        DataSave.LoadData();
        // The first MaxLevel buttons are made white and enabled, so MaxLevel 3 unlocks indices 0
        // to 2; a MaxLevel above the list count throws.
        for (int i = 0; i < DataSave.Player.MaxLevel; i++)
        {
            UI_LevelButton[i].color = Color.white;
            UI_LevelButton[i].GetComponent<Button>().enabled = true;
        }
    }
    /// <summary>
    /// 载入场景
    /// </summary>
    /// <param name="name">场景名字</param> 
    public void LoadScene(string name)
    {
        SceneManager.LoadScene(name);
    }

    public void ClearAllData()
    {
        DataSave.ClearAllData();
        SceneManager.LoadScene("Menu");
    }
}
