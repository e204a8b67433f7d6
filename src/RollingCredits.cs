/*
 * Scrolls this UI element upward at scrollSpeed units per second until it has moved its own height
 * plus 1080, then raises OnCreditsFinished. Awake caches the RectTransform before Start launches
 * the coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class RollingCredits : MonoBehaviour
{
    public float scrollSpeed = 50f;
    private RectTransform rectTransform;
    public UnityEvent OnCreditsFinished;

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    private void Start()
    {
        StartCoroutine(ScrollCredits());
    }

    private IEnumerator ScrollCredits()
    {
        float moved = 0f;
        
        // The height is read one frame after Start rather than immediately.
        yield return null;

        // For example, a height of 2000 gives 3080 units, about 61.6 seconds at the default speed
        // of 50.
        float scrollDistance = rectTransform.rect.height + 1080;

        while (moved < scrollDistance)
        {
            float move = scrollSpeed * Time.deltaTime;
            rectTransform.anchoredPosition += Vector2.up * move;
            // The last step can overshoot scrollDistance slightly, since the loop only checks
            // after moving.
            moved += move;
            yield return null; // wait for next frame
        }

        OnCreditsFinished?.Invoke();
    }
}
