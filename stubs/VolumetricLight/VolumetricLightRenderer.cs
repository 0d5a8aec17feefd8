// Stand-in for the Volumetric Lights package's VolumetricLightRenderer: a camera component holding its resolution.
using UnityEngine;

public class VolumetricLightRenderer : MonoBehaviour
{
	public enum VolumtericResolution { Full, Half }

	public VolumtericResolution Resolution = VolumtericResolution.Half;
}
