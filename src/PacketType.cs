/*
 * Marks a packet as Single or Multiple, numbered 0 and 1.
 */
using System;

public enum PacketType
{
	Single,
	Multiple
}
