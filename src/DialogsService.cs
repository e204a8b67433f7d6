using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a DialogSO one line at a time: speaker name and picture, text in the line's colour.
/// Next advances; a line with choices shows a button per choice instead, and a choice plays its
/// nextDialog. OnDialogEnded is raised when the last line is passed.
/// </summary>
public class DialogsService : BaseService
{
    [SerializeField] private GameObject dialogPanel;
    [SerializeField] private TMP_Text speakerName;
    [SerializeField] private Image speakerImage;
    [SerializeField] private TMP_Text dialogText;
    [SerializeField] private Button nextButton;
    [SerializeField] private Transform choicesContainer;
    [SerializeField] private Button choicePrefab;

    public Action OnDialogEnded;

    private DialogSO currentDialog;
    private int currentLine;

    private void Awake()
    {
        nextButton.onClick.AddListener(Next);
        dialogPanel.SetActive(false);
    }

    public void PlayDialog(DialogSO dialog)
    {
        currentDialog = dialog;
        currentLine = 0;

        // With nothing to show the dialog ends a frame later, so callers that set their state
        // after starting it (StartRound sets RoundStarted last) see that state at the end.
        if (dialog == null || dialog.dialogLines.Count == 0)
        {
            dialogPanel.SetActive(false);
            StartCoroutine(EndNextFrame());
            return;
        }

        dialogPanel.SetActive(true);
        ShowLine();
    }

    private IEnumerator EndNextFrame()
    {
        yield return null;
        // A dialog started meanwhile raises the end itself when it finishes.
        if (currentDialog == null)
            EndDialog();
    }

    private void ShowLine()
    {
        DialogLine line = currentDialog.dialogLines[currentLine];

        speakerName.text = line.character != null ? line.character.characterName : string.Empty;
        speakerImage.sprite = line.character != null ? line.character.characterSprite : null;
        dialogText.text = line.line;
        dialogText.color = line.textColor;

        ClearChoices();
        bool showChoices = line.hasChoices && line.choices.Count > 0;
        nextButton.gameObject.SetActive(!showChoices);
        if (!showChoices)
            return;

        for (int i = 0; i < line.choices.Count; i++)
        {
            DialogChoice choice = line.choices[i];
            Button button = Instantiate(choicePrefab, choicesContainer);
            // Named by position so a choice can be picked by name.
            button.gameObject.name = "choice_" + (i + 1);
            button.GetComponentInChildren<TMP_Text>().text = choice.choiceText;
            button.onClick.AddListener(() => Choose(choice));
        }
    }

    private void Next()
    {
        if (currentDialog == null)
            return;

        currentLine++;
        if (currentLine < currentDialog.dialogLines.Count)
            ShowLine();
        else
            EndDialog();
    }

    private void Choose(DialogChoice choice)
    {
        if (choice.nextDialog != null)
            PlayDialog(choice.nextDialog);
        else
            EndDialog();
    }

    private void ClearChoices()
    {
        // Hidden at once, since Destroy only takes effect at the end of the frame.
        foreach (Transform child in choicesContainer)
        {
            child.gameObject.SetActive(false);
            Destroy(child.gameObject);
        }
    }

    private void EndDialog()
    {
        currentDialog = null;
        ClearChoices();
        dialogPanel.SetActive(false);
        OnDialogEnded?.Invoke();
    }
}
