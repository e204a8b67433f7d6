/*
 * Base for objects placed in slots. It holds the component data, stores the transform to return
 * to, and plays DOTween animations. SetupSlot records the current position and rotation for
 * subclasses to restore in RestartSlot. RotateSlot turns 90° about Y in 0.3 s and ignores calls
 * while a turn is running. Place records the position and rises into it.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Abstract class representing endpoints and implementation of
/// common actions between units and spawns
/// </summary>
public class SlotController : MonoBehaviour
{
    public SlotComponent slotData;

    private bool _animating;
    protected Vector3 originalPos;
    protected Quaternion originalRotation;
    
    public virtual void SetupSlot()
    {
        originalPos = transform.position;
        originalRotation = transform.rotation;
    }
    
    public virtual void RestartSlot()
    {
        
    }
    
    #region Anims
    public void RotateSlot()
    {
        if (_animating) return;

        _animating = true;
        transform
            .DORotate((transform.rotation * Quaternion.Euler(0, 90, 0)).eulerAngles, 0.3f)
            .SetEase(Ease.InOutCubic)
            .OnComplete(() => _animating = false);
    }

    public void Place()
    {
        float finalY = transform.position.y;
        // Placed at y 2, the object jumps to y -1 and tweens back up to 2 in 0.45 s. originalPos
        // keeps the final spot for restarts.
        float offsetY = transform.position.y - 3;
        originalPos = transform.position;

        transform.position =
            new Vector3(transform.position.x, offsetY, transform.position.z);

        transform
            .DOMoveY(finalY, 0.45f)
            .SetEase(Ease.InOutCubic);
    }

    #endregion
}
