/*
 * Defines the authored data for conversations: a DialogSO lists its speakers and ordered lines,
 * each line names a speaker, text and colour, and a line may offer choices whose targets are other
 * DialogSO assets, so dialogs can link into branches.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ScriptableObject that stores a sequence of dialog lines and the characters involved.
/// </summary>
[CreateAssetMenu(fileName = "New Dialog", menuName = "Dialog/DialogSO")]
public class DialogSO : ScriptableObject
{
    public string dialogName;
    public List<CharacterData> characters = new List<CharacterData>();
    public List<DialogLine> dialogLines = new List<DialogLine>();
}
[System.Serializable]
public class CharacterData
{
    public string characterName;
    public Sprite characterSprite;
}
[System.Serializable]
public class DialogLine
{
    public CharacterData character;
    [TextArea] public string line;
    public Color textColor = Color.white;
    public bool hasChoices;
    public List<DialogChoice> choices = new List<DialogChoice>();
}
[System.Serializable]
public class DialogChoice
{
    public string choiceText;
    public DialogSO nextDialog;
}
