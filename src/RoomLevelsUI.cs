/*
 * Keeps between one and four level panels under levelsContainer and reads their data in order.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoomLevelsUI : MonoBehaviour
{
    [SerializeField] Transform levelsContainer;
    [SerializeField] GameObject levelPrefab;

    public void Clear()
    {
        for (int i = levelsContainer.childCount - 1; i >= 0; i--)
        {
            Transform level = levelsContainer.GetChild(i);
            // Detaching first drops childCount at once, because Destroy only takes effect at frame
            // end; AddLevel below then sees an empty container and adds the single starting level.
            level.SetParent(null);
            Destroy(level.gameObject);
        }
        AddLevel();
    }

    public void AddLevel()
    {
        // Caps the panels at four.
        if (levelsContainer.childCount >= 4) return;
        Instantiate(levelPrefab, levelsContainer);
    }

    public void RemoveLevel()
    {
        // At least one level always stays.
        if (levelsContainer.childCount <= 1) return;
        Destroy(levelsContainer.GetChild(levelsContainer.childCount - 1).gameObject);
    }

    public List<RoomLevelData> GetAllLevels()
    {
        List<RoomLevelData> levelDatas = new();
        for (int i = 0; i < levelsContainer.childCount; i++)
        {
            levelDatas.Add(levelsContainer.GetChild(i).gameObject.GetComponent<RoomLevel>().GetLevelData());
        }
        return levelDatas;
    }
}
