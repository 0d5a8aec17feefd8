/*
 * Network messages for text objects: a create message takes a snapshot of all tracked texts, and a
 * write message carries one object's edited text.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Message_TextWriter_Create : Message_NetworkBehaviour
{
    public Message_TextWriter_Create(Messages type, MonoBehaviour_Network behaviour, TextWriterManager textWriterManager) : base(type, behaviour)
    {
        var textWriterObjects = textWriterManager.GetTrackedObjects();

        for (int i = 0; i < textWriterObjects.Count; i++)
        {
            // Null objects and empty texts are left out of the snapshot, so restoring from it
            // leaves those objects unchanged.
            if (textWriterObjects[i] != null && !string.IsNullOrEmpty(textWriterObjects[i].GetText()))
                rgdTextWriterObjects.Add(new RGD_TextWriterObject(RGDType.ID_TextWriterObject, textWriterObjects[i]));
        }
    }

    public List<RGD_TextWriterObject> rgdTextWriterObjects = new List<RGD_TextWriterObject>();
}

[System.Serializable]
public class Message_TextWriter_Write : Message_NetworkBehaviour
{
    public Message_TextWriter_Write(Messages type, MonoBehaviour_Network behaviour, TextWriterObject textWriterObj) : base(type, behaviour)
    {
        text = textWriterObj.GetText();
        // Matches TextWriterObject.ObjectIndex, the key that GetTextWriterObjectFromObjectIndex
        // searches by.
        blockObjectIndex = textWriterObj.ObjectIndex;
    }

    public string text;
    public uint blockObjectIndex;
}
