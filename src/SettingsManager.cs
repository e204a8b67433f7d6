using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the settings the game reads while playing. The building sensitivity follows its slider
/// at once, before any apply.
/// </summary>
public class SettingsManager : MonoBehaviour
{
    public static SettingsManager Instance;

    [SerializeField] private float buildingSensitivity = 1f;
    [SerializeField] private Slider buildingSensitivitySlider;

    private float tempBuildingSensitivity;

    private void Awake()
    {
        Instance = this;
        tempBuildingSensitivity = buildingSensitivity;
        if (buildingSensitivitySlider != null)
        {
            buildingSensitivitySlider.value = buildingSensitivity;
            buildingSensitivitySlider.onValueChanged.AddListener(value => tempBuildingSensitivity = value);
        }
    }

    private void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }

    public float GetTempBuildingSensitivity() => tempBuildingSensitivity;
}
