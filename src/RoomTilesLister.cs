/*
 * Fills the tile picker for one tile type. It clears the existing buttons, tells the placer which
 * type is now active and creates one RoomTileButton for each prefab in that type's list.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoomTilesLister : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField] Transform container;
    [SerializeField] GameObject buttonPrefab;

    [Space(5)]
    [Header("Tiles")]
    [SerializeField] List<GameObject> floorTiles;
    [SerializeField] List<GameObject> underTiles;
    [SerializeField] List<GameObject> wallTiles;

    public void ListTiles(string tileTypeId)
    {
        // Only floor, under and wall are recognised; other strings change nothing.
        switch (tileTypeId)
        {
            case "floor":
                ListTiles(TileType.Floor);
                return;
            case "under":
                ListTiles(TileType.Under);
                return;
            case "wall":
                ListTiles(TileType.Wall);
                return;
        }
    }

    public void ListTiles(TileType tileType)
    {
        foreach (Transform child in container)
        {
            // Destroy is deferred to frame end, so the old buttons vanish then while the new ones
            // are added now.
            Destroy(child.gameObject);
        }
        List<GameObject> listOfTiles;
        switch (tileType)
        {
            case TileType.Floor:
                listOfTiles = floorTiles;
                break;
            case TileType.Under:
                listOfTiles = underTiles;
                break;
            case TileType.Wall:
                listOfTiles = wallTiles;
                break;
            default:
                // Types without a list, such as Door or Column, still clear the picker and set the
                // placing type.
                listOfTiles = new();
                break;
        }
        // Setting the type before any button is clicked makes the placer use the right layer and
        // list for these prefabs.
        RoomBuilderPlacer.Instance.SetPlacingType(tileType);
        foreach (GameObject tile in listOfTiles)
        {
            Instantiate(buttonPrefab, container).GetComponent<RoomTileButton>().SetData(tile);
        }
    }
}
