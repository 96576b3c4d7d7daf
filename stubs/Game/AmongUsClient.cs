// Stand-in for the game's own types: the network client. RPCs are written with the Hazel stand-in into an outbox.
using System.Collections.Generic;
using Hazel;
using UnityEngine;

public class AmongUsClient : MonoBehaviour
{
    public static AmongUsClient Instance;

    public int ClientId;
    public int HostId;
    public int GameId = 32;
    public bool AmHost => ClientId == HostId;
    /// <summary>Every RPC message this client sent, as its bytes.</summary>
    public readonly List<byte[]> Outbox = new List<byte[]>();
    /// <summary>Every chat line this client sent.</summary>
    public readonly List<string> SentChats = new List<string>();

    public MessageWriter StartRpcImmediately(uint targetNetId, byte callId, SendOption option, int targetClientId)
    {
        var writer = MessageWriter.Get(option);
        writer.StartMessage(2);
        writer.WritePacked(targetNetId);
        writer.Write(callId);
        return writer;
    }

    public void FinishRpcImmediately(MessageWriter msg)
    {
        msg.EndMessage();
        Outbox.Add(msg.ToByteArray());
    }
}
