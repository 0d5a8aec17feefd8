/*
 * Returns the water height at an x,z position, plus a per-component offset. The Water is looked up
 * lazily into a static cache that every instance shares. A scene load event clears that cache, so
 * the next call finds the new scene's water.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class WaterPointGetter : MonoBehaviour, SceneEventInterface
{
	public float offset;

	private static UltimateWater.Water water;

	void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
	{
		if (sceneEvent == SceneEvent.LOAD)
		{
			water = null;
		}
	}

	private void Start()
	{
		if (water == null)
		{
			water = Object.FindObjectOfType<UltimateWater.Water>();
		}
	}

	public float GetWaterPoint(Vector3 origin)
	{
		if (water == null)
		{
			water = Object.FindObjectOfType<UltimateWater.Water>();
		}
		// The height is read at the water's current time; the origin's y is ignored.
		float heightAt = water.GetHeightAt(origin.x, origin.z, water.Time);
		heightAt += offset;
		// A NaN height stays NaN after the offset, so the fallback still applies and callers get
		// 0.
		if (float.IsNaN(heightAt))
		{
			return 0f;
		}
		return heightAt;
	}
}
