using UnityEngine;

/// <summary>
/// Runs in the editor too, so the effect shows without Play mode.
/// </summary>
[ExecuteInEditMode ]
public class PostProcessExample : MonoBehaviour {
	
	public Material PostProcessMat;


	/// <summary>
	/// The check runs only once, so a material assigned later does not re-enable this.
	/// </summary>
	void Awake () {
	
		//This component will just disable it's self if no material found so stuff dosent break.

		if(PostProcessMat == null)
		{
			enabled = false;
		}

	}
	

	void OnRenderImage (RenderTexture src, RenderTexture dest) {
	
		//just blits the source texture onto the destination texture applying the custom shader 
		Graphics.Blit (src, dest, PostProcessMat);

	}
}
