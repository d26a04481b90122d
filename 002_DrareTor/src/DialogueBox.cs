using UnityEngine;

/// <summary>
/// A dialogue on screen. While it runs, the NPC that owns it holds still.
/// </summary>
public class DialogueBox : MonoBehaviour
{
    public bool running;
}
