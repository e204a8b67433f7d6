/*
 * Button that shows a tile prefab's name and, when clicked, asks the placer to start placing that
 * prefab.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RoomTileButton : MonoBehaviour
{
    [SerializeField] RawImage img;
    [SerializeField] TMP_Text label;
    GameObject tilePrefab;

    public void SetData(GameObject tilePrefab)
    {
        this.tilePrefab = tilePrefab;
        label.text = tilePrefab.name;
        // Each SetData call adds another listener.
        GetComponent<Button>().onClick.AddListener(() => RoomBuilderPlacer.Instance.StartPlacingTile(tilePrefab));
    }
}
