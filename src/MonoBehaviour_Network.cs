/*
 * Base for networked behaviours: SetDirty flags pending changes, messages queued with AddMessage
 * wait in MessagesStack, and Clean marks them sent and empties the queue. Subclasses fill in the
 * virtual serialization hooks.
 */
using System.Collections.Generic;

public class MonoBehaviour_Network : MonoBehaviour_ID
{
    private uint behaviourIndex;

    private uint currentSendIndex;
    private uint lastSentIndex;
    private bool dead;
    private List<Message> messages = new List<Message>();

    public List<Message> MessagesStack => messages;
    public bool IsDirty => currentSendIndex != lastSentIndex;
    public bool IsKilled => dead;

    public uint BehaviourIndex
    {
        get => behaviourIndex;
        set => behaviourIndex = value;
    }

    public void SetDirty()
    {
        // Always one past the last sent index, so repeated calls before Clean keep IsDirty true
        // without growing the counter.
        currentSendIndex = lastSentIndex + 1;
    }

    public void Clean()
    {
        lastSentIndex = currentSendIndex;
        MessagesStack.Clear();
    }

    public void Kill()
    {
        dead = true;
    }

    public void Revive()
    {
        dead = false;
        // Reviving also drops any messages queued before the kill.
        Clean();
    }

    protected void AddMessage(Message_NetworkBehaviour msg)
    {
        if (msg != null)
            MessagesStack.Add(msg);
    }

    public virtual void Serialize_Create() { }
    public virtual void Serialize_Update() { }
    public virtual bool Deserialize(Message_NetworkBehaviour msg, Steamworks.CSteamID remoteID) { return false; }
}
