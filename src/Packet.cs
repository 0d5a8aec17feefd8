using System;

/// <summary>
/// What goes over the wire: one message or several. packetType says which subclass it is.
/// </summary>
[Serializable]
public class Packet
{
    public PacketType packetType;
}
