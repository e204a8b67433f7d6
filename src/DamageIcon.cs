using TMPro;
using UnityEngine;

public class DamageIcon : MonoBehaviour
{
    [SerializeField] private TMP_Text label;
    [SerializeField] private Color damageColor = Color.red;
    [SerializeField] private Color healColor = Color.green;
    [SerializeField] private float lifetime = 1f;

    public void SetDamage(int amount)
    {
        Show("-" + amount, damageColor);
    }

    public void SetHeal(int amount)
    {
        Show("+" + amount, healColor);
    }

    private void Show(string value, Color color)
    {
        label.text = value;
        label.color = color;
        // A timed Destroy still fires when the panel holding the icon is switched off.
        Destroy(gameObject, lifetime);
    }
}
