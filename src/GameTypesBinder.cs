using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

/// <summary>
/// Lets the BinaryFormatter read only the game's own network messages and saves: packets, messages
/// and save records (SerializableBehaviour), the enums, primitives and strings they hold, and arrays
/// and lists of those. Any other type in the bytes stops the read with a SerializationException.
/// </summary>
public class GameTypesBinder : SerializationBinder
{
    public override Type BindToType(string assemblyName, string typeName)
    {
        Type type = Type.GetType(typeName + ", " + assemblyName);

        if (type == null || !IsGameType(type))
        {
            throw new SerializationException("Not a type of the game's messages or saves: " + typeName + ", " + assemblyName);
        }

        return type;
    }

    static bool IsGameType(Type type)
    {
        if (type.IsArray)
        {
            return IsGameType(type.GetElementType());
        }

        if (type.IsGenericType)
        {
            return type.GetGenericTypeDefinition() == typeof(List<>) && IsGameType(type.GetGenericArguments()[0]);
        }

        return type.IsEnum || type.IsPrimitive || type == typeof(string)
            || typeof(Packet).IsAssignableFrom(type) || typeof(Message).IsAssignableFrom(type) || typeof(SerializableBehaviour).IsAssignableFrom(type);
    }
}
