/*
 * Serializable pairing of a dialogue line's text with its DialogueType.
 */
using UnityEngine;

[System.Serializable]
public class DialogueEntity
{
    public string DialogueText;
    public DialogueType type;
}
