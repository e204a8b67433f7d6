/*
 * Toggles a pause overlay from the Pause input action and switches between pages inside it.
 * Showing the overlay saves the cursor state, frees the cursor, sets timeScale to 0 and fades the
 * overlay in. Hiding it restores the cursor and fades out. Only when that fade ends does it clear
 * isPaused, set timeScale back to 1 and deactivate the overlay. Fades use unscaled time so they
 * advance while the game is frozen. isAnimating turns any toggle made during a fade into a no-op.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// Controls pause behavior
/// </summary>
public class PauseController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the last PauseController to wake overwrites any earlier one.
    /// </summary>
    public static PauseController Instance;

    [SerializeField] private GameObject pauseScreen;
    [SerializeField] private List<UIPage> pages;

    private UIPage currentPage;
    private bool isPaused;
    private bool isAnimating;
    private CursorLockMode prevLockState;
    private bool prevCursorVisible;
    private InputSystem_Actions inputs;
    private CanvasGroup pauseScreenGroup;
    private Coroutine currentFade;

    public bool IsPaused => isPaused;

    private void Awake()
    {
        inputs = new InputSystem_Actions();
        pauseScreenGroup = pauseScreen.GetComponentInChildren<CanvasGroup>();
        pauseScreen.SetActive(false);
        // pages[0] is taken as the current page, so pages must contain at least one entry.
        currentPage = pages[0];
        Instance = this;
    }

    private void OnEnable()
    {
        inputs.Shared.Enable();
        inputs.Shared.Pause!.performed += OnPausePerformed;
    }

    private void OnDisable()
    {
        inputs.Shared.Pause!.performed -= OnPausePerformed;
        inputs.Shared.Disable();
    }

    private void OnPausePerformed(InputAction.CallbackContext _) => TogglePause();

    private void TogglePause()
    {
        if (!isPaused) ShowPauseScreen();
        else HidePauseScreen();
    }

    private void ShowPauseScreen()
    {
        // A pause press during either fade is dropped, not queued.
        if (isAnimating)
            return;
        
        // The cursor state saved here is what HidePauseScreen puts back.
        prevLockState = Cursor.lockState;
        prevCursorVisible = Cursor.visible;
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        isPaused = true;
        Time.timeScale = 0f;

        pauseScreen.SetActive(true);
        if (currentFade != null)
            StopCoroutine(currentFade);
        currentFade = StartCoroutine(FadeCanvasGroup(0f, 1f));
    }

    public void HidePauseScreen()
    {
        if (isAnimating)
            return;
        
        if (currentFade != null)
            StopCoroutine(currentFade);
        Cursor.lockState = prevLockState;
        Cursor.visible = prevCursorVisible;
        // isPaused stays true and time stays frozen until the 0.25 s fade-out finishes.
        currentFade = StartCoroutine(FadeCanvasGroup(1f, 0f, () =>
        {
            isPaused = false;
            Time.timeScale = 1f;
            pauseScreen.SetActive(false);
        }));
    }
    
    /// <summary>
    /// Resets only timeScale. isPaused, the cursor and the overlay are left as they are.
    /// </summary>
    public void RestoreTime() => Time.timeScale = 1f;

    /// <summary>
    /// Lerps the alpha over 0.25 s of unscaled time, so fading in from 0 to 1 shows 0.4 after 0.1
    /// s. Input is blocked for the whole fade, and isAnimating stays set until onComplete has run.
    /// </summary>
    private IEnumerator FadeCanvasGroup(float from, float to, Action onComplete = null)
    {
        isAnimating = true;
        float elapsed = 0f;
        pauseScreenGroup.interactable = false;
        pauseScreenGroup.blocksRaycasts = false;

        while (elapsed < 0.25f)
        {
            elapsed += Time.unscaledDeltaTime;
            pauseScreenGroup.alpha = Mathf.Lerp(from, to, elapsed / 0.25f);
            yield return null;
        }

        // Mathf.Lerp clamps its t, but the exact end value is also set in case the loop's last
        // frame stopped short.
        pauseScreenGroup.alpha = to;

        // Only a fade to fully visible makes the overlay interactive again. After a fade-out it
        // stays non-interactive.
        if (to == 1f)
        {
            pauseScreenGroup.interactable = true;
            pauseScreenGroup.blocksRaycasts = true;
        }

        onComplete?.Invoke();
        isAnimating = false;
    }

    public void ChangePage(string name)
    {
        // Requests for the page already shown, or for a name matching no page, are ignored.
        if (currentPage != null && currentPage.name == name) return;
        var selectedPage = pages.FirstOrDefault(p => p.name == name);
        if (selectedPage == null) return;

        StartCoroutine(CanvasGroupTransition(currentPage, selectedPage));
    }

    /// <summary>
    /// Cross-fades over 0.5 s of unscaled time. At 0.2 s the new page is at alpha 0.4 and the old
    /// one at 0.6. Neither page is interactive during the fade. currentPage changes only when the
    /// fade ends, so a ChangePage call made meanwhile still compares against the old page.
    /// </summary>
    private IEnumerator CanvasGroupTransition(UIPage previousPage, UIPage selectedPage)
    {
        CanvasGroup currentCanvasGroup = null;
        CanvasGroup selectedCanvasGroup = selectedPage.page.GetComponent<CanvasGroup>();
        selectedCanvasGroup.alpha = 0;
        selectedCanvasGroup.interactable = false;
        if (previousPage != null)
        {
            currentCanvasGroup = previousPage.page.GetComponent<CanvasGroup>();
            currentCanvasGroup.interactable = false; 
        }

        selectedPage.page.SetActive(true);

        float elapsedTime = 0f;
        float duration = 0.5f;

        while (elapsedTime < duration)
        {
            float t = elapsedTime / duration;
            if (previousPage != null)
            {
                currentCanvasGroup.alpha = Mathf.Lerp(1f, 0f, t);
            }
            selectedCanvasGroup.alpha = Mathf.Lerp(0f, 1f, t);
            // elapsedTime grows after the alphas are set, so the first frame draws t = 0.
            elapsedTime += Time.unscaledDeltaTime;
            yield return null;
        }

        if (previousPage != null)
        {
            currentCanvasGroup.alpha = 0f;
        }

        selectedCanvasGroup.alpha = 1f;
        selectedCanvasGroup.interactable = true;

        // The old page is deactivated only once it has reached alpha 0.
        previousPage?.page.SetActive(false);
        currentPage = selectedPage;
    }
}
