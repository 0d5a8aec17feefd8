// Stand-in for Azure[Sky]'s AzureSkyFogScattering image effect: a camera component switched on or off.
using UnityEngine;

public class AzureSkyFogScattering : MonoBehaviour { }
