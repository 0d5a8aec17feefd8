/*
 * Network-synchronized door block that toggles an Animator bool and plays FMOD sounds. Hovering
 * within use distance shows an Open or Close prompt. Pressing Interact on the host changes the
 * state and RPCs Door_Open or Door_Close to the others. A client instead sends the request to the
 * host and leaves its own door unchanged until Deserialize applies a message. Nothing toggles
 * until OnBlockPlaced has set placed.
 */
using FMODUnity;
using Sirenix.OdinInspector;
using Steamworks;
using UnityEngine;

public class Door : MonoBehaviour_Network
{
    /// <summary>
    /// Current state; it is saved with the block and sent to peers as Door_Open when the door is
    /// created.
    /// </summary>
    public bool open;

    [SerializeField] private Animator animator;
    [SerializeField][Title("FMOD")][EventRef] private string eventRef_Open;
    [SerializeField][EventRef] private string eventRef_Close;
    [SerializeField][EventRef] private string eventRef_CloseSqueal;

    Dravelin_Network network;
    CanvasHelper canvas;
    bool placed; //只有当placed为true时才允许开关门

    private void Start()
    {
        if (network == null)
        {
            network = ComponentManager<Dravelin_Network>.Value;
        }

        network = ComponentManager<Dravelin_Network>.Value;
        canvas = ComponentManager<CanvasHelper>.Value;
    }

    public void OnBlockPlaced()
    {
        placed = true;
    }

    private void OnMouseOver()
    {
        if (canvas == null)
        {
            return;
        }

        // Outside Player.UseDistance the prompt is hidden and input is ignored.
        if (Helper.LocalPlayerIsWithinDistance(transform.position, Player.UseDistance))
        {
            canvas.displayTextManager.ShowText(open ? Helper.GetTerm("Game/Close", false) : Helper.GetTerm("Game/Open", false), MyInput.Keybinds["Interact"].MainKey);
            if (MyInput.GetButtonDown("Interact"))
            {
                //主机直接开关门
                if (Dravelin_Network.IsHost)
                {
                    // Applied locally first, then sent to Target.Other so peers play the same
                    // transition.
                    if (open)
                    {
                        Close();
                        network.RPC(new Message_NetworkBehaviour(Messages.Door_Close, this), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    }
                    else
                    {
                        Open();
                        network.RPC(new Message_NetworkBehaviour(Messages.Door_Open, this), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    }
                }
                else
                {
                    //客户端请求开关门, 发送请求给服务器
                    network.SendP2P(network.HostID, new Message_NetworkBehaviour(open ? Messages.Door_Close : Messages.Door_Open, this), EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                }
            }
        }
        else
        {
            canvas.displayTextManager.HideDisplayTexts();
        }
    }

    private void OnMouseExit()
    {
        if (canvas == null)
        {
            return;
        }

        canvas.displayTextManager.HideDisplayTexts();
    }

    /// <summary>
    /// 开门方法，用于控制门的打开动作。
    /// 只有当placed为true时才允许开门
    /// </summary>
    public void Open()
    {
        // Because Open, Close and Animation_DoorClosed all check this, a Door_Open message
        // received before OnBlockPlaced leaves the door shut.
        if (!placed)
        {
            return;
        }

        open = true;
        animator.SetBool("Open", open);
        RuntimeManager.PlayOneShotAttached(eventRef_Open, gameObject);
    }

    private void Close()
    {
        if (!placed)
        {
            return;
        }

        open = false;
        animator.SetBool("Open", open);
        // Only the squeal plays here; the closing sound is left to Animation_DoorClosed.
        RuntimeManager.PlayOneShotAttached(eventRef_CloseSqueal, gameObject);
    }

    public void Animation_DoorClosed()
    {
        if (!placed)
        {
            return;
        }

        RuntimeManager.PlayOneShotAttached(eventRef_Close, gameObject);
    }

    public override RGD Serialize_Save()
    {
        return new RGD_Door(RGDType.Block_Door, GetComponent<Block>(), open);
    }

    public override void Serialize_Create()
    {
        // A closed door sends nothing, since a new Door starts with open false.
        if (open)
        {
            AddMessage(new Message_NetworkBehaviour(Messages.Door_Open, this));
        }
    }

    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        switch (msg.type)
        {
            case Messages.Door_Open:
                {
                    Open();
                    return true;
                }
            case Messages.Door_Close:
                {
                    Close();
                    return true;
                }
            default:
                break;
        }

        // Message types other than open and close are not handled.
        return false;
    }
}
