/*
 * Marks the radio tower as reached when a player-tagged collider enters its trigger. It also turns
 * a tower light on while a player stays inside and off when one leaves.
 */
using UnityEngine;

public class RadarLandmark : MonoBehaviour
{
    [SerializeField]
    private GameObject radioTowerLight;

    void OnTriggerEnter(Collider other)
    {
        if (other.transform.tag == "Player")
        {
            RadarSpawner.RadioTowerReached = true;

            // The achievement is skipped in Creative mode, but the reached flag is still set.
            if (GameManager.GameMode != GameMode.Creative)
            {
                AchievementHandler.UnlockAchievement(AchievementType.ach_radiotower );
            }    
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (other.transform.tag == "Player")
        {
            // Checking activeSelf first avoids calling SetActive on every physics step while the
            // player stays inside.
            if (radioTowerLight != null && !radioTowerLight.activeSelf)
            {
                radioTowerLight.SetActive(true);
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.transform.tag == "Player")
        {
            if (radioTowerLight != null && radioTowerLight.activeSelf)
            {
                radioTowerLight.SetActive(false);
            }
        }
    }
}
