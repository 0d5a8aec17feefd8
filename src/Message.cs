using System;

/// <summary>
/// One network message; type tells the receiver what it is and how to read it.
/// </summary>
[Serializable]
public class Message
{
    public Messages type;

    public Message()
    {
    }

    public Message(Messages type)
    {
        this.type = type;
    }
}
