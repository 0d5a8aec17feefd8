/*
 * Serializable container for the stored key list: GetObjectData writes the list under the name
 * Keys, and the deserialization constructor reads it back.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

[Serializable]
public class SteamKeyRGD : SerializableBehaviour
{
    public List<string> allKeys = new List<string>();
    
    public SteamKeyRGD()
    {
        
    }

    public SteamKeyRGD(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        foreach (var e in info)
        {
            switch (e.Name)
            {
                case "Keys":
                    // The cast expects the entry to hold the List<string> written by
                    // GetObjectData.
                    allKeys = (List<string>) e.Value;
                    break;
            }
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);

        info.AddValue("Keys", allKeys);
    }

    [OnDeserializing]
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);

        // Reset before deserializing, so data without a Keys entry leaves allKeys null, which
        // CheckKey treats as having no keys.
        allKeys = null;
    }
}
