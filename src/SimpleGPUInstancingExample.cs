/*
 * Spawns 1000 prefab copies at random positions, giving each a random color through a property
 * block on an instancing-enabled material.
 */
using UnityEngine;

public class SimpleGPUInstancingExample : MonoBehaviour {
	
	
	public Transform Prefab;	                          
	public Material InstancedMaterial;

	void Awake () {

		InstancedMaterial.enableInstancing = true;

		int arrayDimensions = 5;
		for (int i = 0; i < 1000; ++i) {
			// Integer Random.Range excludes its max: x and z fall in -5..4, y in 0..9.
			Transform Obj = Instantiate(Prefab, new Vector3(Random.Range(-arrayDimensions,arrayDimensions),arrayDimensions + Random.Range(-arrayDimensions,arrayDimensions),Random.Range(-arrayDimensions,arrayDimensions)), Quaternion.identity);
			MaterialPropertyBlock props = new MaterialPropertyBlock();
			props.SetColor("_Color", new Color(Random.Range(0f,1f),Random.Range(0f,1f),Random.Range(0f,1f)));
			Obj.GetComponent<MeshRenderer>().SetPropertyBlock(props);
		}
        }
		
		
	

}
