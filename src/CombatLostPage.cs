using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The page shown when the player falls in boss combat; its button brings the build phase back.
/// </summary>
public class CombatLostPage : MonoBehaviour
{
    [SerializeField] private GameObject page;
    [SerializeField] private Button respawnButton;

    private void Awake()
    {
        // Subscribed for the page's whole life, as it stays hidden until the combat is lost.
        GameEvents<OnCombatLost>.Subscribe(Open);
        respawnButton.onClick.AddListener(Respawn);
    }

    private void OnDestroy()
    {
        GameEvents<OnCombatLost>.Unsubscribe(Open);
    }

    private void Open()
    {
        page.SetActive(true);
    }

    private void Respawn()
    {
        page.SetActive(false);
        GameManager.Instance.Respawn();
        ServiceLocator.Instance.AccessService<BuildingUIService>().ChangePage("build_mode");
    }
}
