/*
 * Deactivates each object listed in DisAbleEquipMent when the component wakes; a null entry stops
 * the loop with an exception.
 */
using System.Collections.Generic;
using UnityEngine;

public class EquipMent : MonoBehaviour
{
    public List<GameObject> DisAbleEquipMent;
    private void Awake()
    {
        CloseEquipMent();
    }

    /// <summary>
    /// 关闭所有不需要的装备
    /// </summary>
    public void CloseEquipMent()
    {
        foreach (var item in DisAbleEquipMent)
        {
            item.SetActive(false);
        }
    }
}
