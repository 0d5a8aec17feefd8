using System;

/// <summary>
/// Sent as Ping and returned as Pong; timeSent is the sender's clock, so the round trip is its
/// clock on return minus timeSent.
/// </summary>
[Serializable]
public class Message_PingPong : Message
{
    public float timeSent;

    public Message_PingPong(Messages type, float timeSent) : base(type)
    {
        this.timeSent = timeSent;
    }
}
