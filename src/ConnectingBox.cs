using System.Collections;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown while a join request waits for the host's answer. It gives up after connectTimeout
/// seconds; closing it cancels the request.
/// </summary>
public class ConnectingBox : MenuBox
{
    [SerializeField] float connectTimeout = 15f;
    [SerializeField] Text text_status;

    void OnEnable()
    {
        Dravelin_Network.OnJoinResult += OnJoinResult;
    }

    void OnDisable()
    {
        Dravelin_Network.OnJoinResult -= OnJoinResult;
    }

    public override void Open()
    {
        base.Open();
        StartConnectTimeoutTimer();
    }

    public override void Close()
    {
        ComponentManager<Dravelin_Network>.Value.CancelTryingToConnect();
        base.Close();
    }

    public void Button_Cancel()
    {
        Close();
    }

    public void StartConnectTimeoutTimer()
    {
        StopAllCoroutines();
        text_status.text = Helper.GetTerm("Menu/Connecting");
        StartCoroutine(ConnectTimeout());
    }

    IEnumerator ConnectTimeout()
    {
        yield return new WaitForSeconds(connectTimeout);
        ComponentManager<Dravelin_Network>.Value.CancelTryingToConnect();
        text_status.text = Helper.GetTerm("Menu/ConnectionTimedOut");
    }

    void OnJoinResult(CSteamID remoteID, InitiateResult result)
    {
        StopAllCoroutines();
        // On success the game scene loads and replaces this box.
        if (result != InitiateResult.Success)
            text_status.text = Helper.GetTerm("Menu/" + result);
    }
}
