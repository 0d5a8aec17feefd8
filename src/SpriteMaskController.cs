using UnityEngine;
using UnityEngine.Sprites;




//NOTE SPRITE MASK MEANS SOMETHING ELSE HERE IT REFFERS TO THE TRANSPERENT MASKED AREAS IN SPRITES MASK+SPRITES
//AS WE HAVE TO COME UP WITH OUR OWN UV METHOD TO MAKE SPRITE SHEET SUPPORT WORK AS UNITY ONLY MASKS INDIVIDUAL SPRITES
//SO SPRITE SHEETS WITH THEIR OWN MASKED ATLAS WONT WORK BECAUSE THE UVS DONT LINE UP TO MASK


[ExecuteInEditMode ]
public class SpriteMaskController : MonoBehaviour {
	
	SpriteRenderer m_spriteRenderer;

	Vector4 m_uvs;

	void OnEnable () {
	
		m_spriteRenderer = GetComponent<SpriteRenderer>();

		// Inner UVs are read only on enable, so swapping the sprite afterwards keeps the old UVs.
		m_uvs = DataUtility.GetInnerUV(m_spriteRenderer.sprite);
		// This writes to the shared material, so every renderer using it gets the last enabled
		// sprite's UVs.
		m_spriteRenderer.sharedMaterial.SetVector("_CustomUVS",m_uvs);

	}
	
}
