using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Shows each tutorial once, by key, and never two at a time. Closing one runs its onClose event
/// (the combat tutorial's starts the boss combat).
/// </summary>
public class TutorialService : BaseService
{
    [System.Serializable]
    public class Tutorial
    {
        public string key;
        [TextArea] public string text;
        public UnityEvent onClose = new UnityEvent();
    }

    [SerializeField] private List<Tutorial> tutorials = new List<Tutorial>();
    [SerializeField] private GameObject tutorialPanel;
    [SerializeField] private TMP_Text tutorialText;
    [SerializeField] private Button closeButton;

    private readonly HashSet<string> shownTutorials = new HashSet<string>();
    private Tutorial currentTutorial;

    public bool TutorialPlaying => currentTutorial != null;

    private void Awake()
    {
        closeButton.onClick.AddListener(CloseTutorial);
        tutorialPanel.SetActive(false);
    }

    public bool TryTriggerTutorial(string key)
    {
        if (TutorialPlaying || string.IsNullOrEmpty(key) || shownTutorials.Contains(key)) return false;

        Tutorial tutorial = tutorials.Find(t => t.key == key);
        if (tutorial == null) return false;

        shownTutorials.Add(key);
        currentTutorial = tutorial;
        tutorialText.text = tutorial.text;
        tutorialPanel.SetActive(true);
        return true;
    }

    public void CloseTutorial()
    {
        if (currentTutorial == null) return;

        // Cleared before the event runs, so the event may trigger the next tutorial.
        Tutorial closed = currentTutorial;
        currentTutorial = null;
        tutorialPanel.SetActive(false);
        closed.onClose?.Invoke();
    }
}
