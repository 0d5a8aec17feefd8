/*
 * Each frame copies the UI slider's value into the sky controller's timeline.
 */
using UnityEngine;
using UnityEngine.UI;

public class GISlider : MonoBehaviour
{
    public AzureSkyController Azure;
    public Slider timeSlider;
    void Start ()
    {

    }

    void Update ()
    {
        Azure.Azure_Timeline = timeSlider.value;
    }

}
