// Stand-in for the game's own types: the chat window.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class ChatController : MonoBehaviour
{
    public TextBox TextArea;
    public Transform TypingArea;
    /// <summary>Seconds since the last chat line was sent.</summary>
    public float NBMAKCGBKEH = 3f;
    /// <summary>The lines shown, as "name: text".</summary>
    public readonly List<string> Lines = new List<string>();

    public void SetVisible(bool visible)
    {
        enabled = visible;
        gameObject.SetActive(visible);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Awake()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Update()
    {
        NBMAKCGBKEH += Time.deltaTime;
    }

    /// <summary>Sends the typed text: it is shown locally and goes to the others.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SendChat()
    {
        if (NBMAKCGBKEH < 3f || string.IsNullOrWhiteSpace(TextArea.text)) return;
        string text = TextArea.text;
        NBMAKCGBKEH = 0f;
        AmongUsClient.Instance.SentChats.Add(text);
        AddChat(PlayerControl.LocalPlayer, text);
        TextArea.SetText("");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddChat(PlayerControl sourcePlayer, string chatText)
    {
        if (sourcePlayer == null) return;
        Lines.Add(sourcePlayer.JCLEEAHKPKG.JCLLONBMJCP + ": " + chatText);
    }
}
