/*
 * Packet marked PacketType.Multiple that carries a batch of messages and one send type; the batch
 * starts empty.
 */
using System;
using Steamworks;

[Serializable]
public class Packet_Multiple : Packet
{
    public EP2PSend sendType;
    public Message[] messages = new Message[0];

    public Packet_Multiple(EP2PSend sendType)
    {
        packetType = PacketType.Multiple;
        this.sendType = sendType;
    }
}
