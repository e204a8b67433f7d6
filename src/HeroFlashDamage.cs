/*
 * Tints a set of materials for a short hit or heal flash by writing one shader color, with its
 * alpha used as the flash strength. Setup must supply the materials before any flash.
 * FlashAnimation chooses the primary or secondary color, and the Flash coroutine fades the alpha
 * from maxFlash to zero over flashTime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeroFlashDamage : MonoBehaviour
{
    [SerializeField] private float flashTime = 0.1f;
    [ColorUsage(true, true)]
    [SerializeField] private Color flashColor;
    [ColorUsage(true, true)]
    [SerializeField] private Color secondaryFlashColor;
    [SerializeField] private string flashParameter = "_FlashColor";
    [SerializeField] private float maxFlash = 0.5f;

    private List<Material> materials;
    private Coroutine currentAnimation;
    private Color currentColor;

    public void Setup(List<Material> allMats)
    {
        materials = allMats;
    }

    public void Restart()
    {
        if (currentAnimation != null)
            StopCoroutine(currentAnimation);

        currentAnimation = null;
        SetFlashAmount(0);
    }

    public void FlashAnimation(bool isSecondary = false)
    {
        // A running flash is stopped first so two coroutines never write the same property at
        // once.
        if (currentAnimation != null)
            StopCoroutine(currentAnimation);

        SetFlashColor(isSecondary ? secondaryFlashColor : flashColor);

        currentAnimation = StartCoroutine(Flash());
    }

    private IEnumerator Flash()
    {
        float amount = 0;

        float elapsedTime = 0;

        while (elapsedTime < flashTime)
        {
            elapsedTime += Time.deltaTime;
            // With flashTime 0.1 and maxFlash 0.5, at 0.05 s the alpha is 0.25. Lerp clamps, so a
            // frame that overshoots writes 0.
            amount = Mathf.Lerp(maxFlash, 0, elapsedTime / flashTime);

            SetFlashAmount(amount);

            yield return null;
        }

        SetFlashAmount(0);
    }

    private void SetFlashColor(Color color)
    {
        currentColor = color;

        foreach (var mat in materials)
        {
            mat.SetColor(flashParameter, color);
        }
    }

    private void SetFlashAmount(float amount)
    {
        // Only the alpha changes, so the color chosen by SetFlashColor stays in place while the
        // flash fades.
        Color color = currentColor;
        color.a = amount;

        foreach (var mat in materials)
        {
            mat.SetColor(flashParameter, color);
        }
    }
}
