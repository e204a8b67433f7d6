/*
 * Serializable pairing of a name with a page GameObject.
 */
using UnityEngine;

[System.Serializable]
public class UIPage
{
    public string name;
    public GameObject page;
}
