using System.Collections;
using UnityEngine;

/// <summary>
/// Fades a full-screen CanvasGroup to black and back.
/// </summary>
public class TransitionsService : BaseService
{
    [SerializeField] private CanvasGroup fadeGroup;
    [SerializeField] private float fadeDuration = 0.5f;

    private void Awake()
    {
        fadeGroup.alpha = 0f;
        fadeGroup.blocksRaycasts = false;
    }

    public IEnumerator FadeOut()
    {
        // The screen blocks clicks from the start of the fade-out.
        fadeGroup.blocksRaycasts = true;
        yield return Fade(0f, 1f);
    }

    public IEnumerator FadeIn()
    {
        yield return Fade(1f, 0f);
        fadeGroup.blocksRaycasts = false;
    }

    /// <summary>
    /// Runs on unscaled time, so a fade still ends while the game is paused.
    /// </summary>
    private IEnumerator Fade(float from, float to)
    {
        float t = 0f;
        while (t < 1f)
        {
            t += Time.unscaledDeltaTime / Mathf.Max(0.0001f, fadeDuration);
            fadeGroup.alpha = Mathf.Lerp(from, to, t);
            yield return null;
        }

        fadeGroup.alpha = to;
    }
}
