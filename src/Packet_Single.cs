/*
 * Packet marked PacketType.Single that carries one message and its send type.
 */
using System;
using Steamworks;

[Serializable]
public class Packet_Single : Packet
{
    public EP2PSend sendType;
    public Message message;

    public Packet_Single(EP2PSend sendType)
    {
        packetType = PacketType.Single;
        this.sendType = sendType;
    }

    /// <summary>
    /// Chains to the first constructor so packetType and sendType are set before the message.
    /// </summary>
    public Packet_Single(EP2PSend sendType, Message message) : this(sendType)
    {
        this.message = message;
    }
}
