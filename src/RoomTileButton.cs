using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RoomTileButton : MonoBehaviour
{
    [SerializeField] RawImage img;
    [SerializeField] TMP_Text label;
    GameObject go;

    /// <summary>
    /// Each call adds another click listener, so the button should be set only once.
    /// </summary>
    public void SetData(GameObject go)
    {
        this.go = go;
        label.text = go.name;
        GetComponent<Button>().onClick.AddListener(() => RoomBuilderPlacer.Instance.StartPlacingTile(go));
    }
}
