/*
 * Shows or hides its GameObject by whether the camera is fully submerged; when reverse is set, the
 * result is inverted. It subscribes to PersonController's camera submersion event on JoinGame and
 * unsubscribes on LeaveGame. Each event stores the latest state and reapplies it, and OnEnable
 * reapplies the stored state as well.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class ActivateUnderWater : MonoBehaviour, SceneEventInterface
{
    [TitleAttribute("If reverse, gameobject will be disabled under water")]
    public bool reverse;

    private UltimateWater.SubmersionState submersionState;

    public bool activeScript = true;
    
    public void OnSceneEvent(SceneEvent sceneEvent)
    {
        switch (sceneEvent)
        {
            case SceneEvent.JoinGame:
            PersonController.CameraSubmersionAction += PersonController_CameraSubmersionStateEvent;
            break;
            case SceneEvent.LeaveGame:
            PersonController.CameraSubmersionAction -= PersonController_CameraSubmersionStateEvent;
            break;
        }
    }

    private void OnEnable() { SetActiveState(); }

    private void PersonController_CameraSubmersionStateEvent(UltimateWater.SubmersionState state)
    {
        this.submersionState = state;
        SetActiveState();
    }

    private void SetActiveState()
    {
        // With activeScript off, the object keeps whatever active state it has.
        if ( !activeScript || gameObject == null) { return; }
        // Only full submersion counts; partial submersion is treated like being above water.
        bool isActive = submersionState == UltimateWater.SubmersionState.Full;

        if (reverse) { isActive = !isActive; }
        // Calls SetActive only on a real change, to avoid redundant enable and disable work.
        if (gameObject.activeSelf != isActive) { gameObject.SetActive(isActive); }
    }
}
