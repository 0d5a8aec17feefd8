/*
 * Shows one antenna's placement state as a set of error markers and a single pass or fail icon.
 * RefreshUI with null switches to the not-connected view; otherwise each marker follows one flag
 * of the antenna. Either way, the panel is then switched off and on again.
 */
using UnityEngine;

public class AntennaPanel : MonoBehaviour
{
    [SerializeField] private GameObject error_CloseToReciever;
    [SerializeField] private GameObject error_FarAwayFromReciever;
    [SerializeField] private GameObject error_CloseToOtherAntenna;
    [SerializeField] private GameObject error_WrongAltitude;
    [SerializeField] private GameObject error_notConnected;
    [SerializeField] private GameObject errorImage;
    [SerializeField] private GameObject checkboxImage;

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void RefreshUI(Reciever_Antenna antenna)
    {
        if (antenna == null)
        {
            HideStandardErrors();
            error_notConnected.SetActive(true);
            checkboxImage.SetActive(false);
            errorImage.SetActive(true);
        }
        else
        {
            error_notConnected.SetActive(false);

            error_CloseToReciever.SetActive(antenna.toCloseToReciever);
            error_FarAwayFromReciever.SetActive(antenna.toFarAwayFromReciever);
            error_CloseToOtherAntenna.SetActive(antenna.toCloseToOtherAntenna);
            // The altitude marker is inverted: it shows when the antenna is not on the receiver's
            // altitude.
            error_WrongAltitude.SetActive(!antenna.onSameAltitudeAsReciever);

            checkboxImage.SetActive(antenna.HasValidConnection);
            // activeSelf already reflects the SetActive call just above, so the error icon is
            // always the opposite of the checkbox.
            errorImage.SetActive(!checkboxImage.activeSelf);
        }

        //Hard reset
        gameObject.SetActive(false);
        // Deactivating and then reactivating also makes the panel visible even after Hide, and
        // runs OnDisable and OnEnable again on it and its children.
        gameObject.SetActive(true);
    }

    private void HideStandardErrors()
    {
        error_CloseToReciever.SetActive(false);
        error_FarAwayFromReciever.SetActive(false);
        error_CloseToOtherAntenna.SetActive(false);
        error_WrongAltitude.SetActive(false);
    }
}
