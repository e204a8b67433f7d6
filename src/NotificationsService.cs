using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Shows a short message by key for a few seconds; a new message replaces the one showing.
/// The panel must not be this service's own object, or hiding it would unregister the service.
/// </summary>
public class NotificationsService : BaseService
{
    [System.Serializable]
    public class Notification
    {
        public string key;
        [TextArea] public string text;
    }

    [SerializeField] private List<Notification> notifications = new List<Notification>();
    [SerializeField] private GameObject notificationPanel;
    [SerializeField] private TMP_Text notificationText;
    [SerializeField] private float duration = 2f;

    private Coroutine hideCoroutine;

    private void Awake()
    {
        notificationPanel.SetActive(false);
    }

    public void ShowNotification(string key)
    {
        Notification notification = notifications.Find(n => n.key == key);
        // An unknown key still tells the player something by showing the key itself.
        notificationText.text = notification != null ? notification.text : key;
        notificationPanel.SetActive(true);

        if (hideCoroutine != null) StopCoroutine(hideCoroutine);
        hideCoroutine = StartCoroutine(HideAfterDelay());
    }

    private IEnumerator HideAfterDelay()
    {
        yield return new WaitForSeconds(duration);
        notificationPanel.SetActive(false);
        hideCoroutine = null;
    }
}
