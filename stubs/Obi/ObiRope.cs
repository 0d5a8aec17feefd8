// Stand-in for Obi Rope: ObiRope holding its rest length, ObiRopeCursor changing it.
using UnityEngine;

namespace Obi
{
	public class ObiRope : MonoBehaviour
	{
		public float RestLength { get; internal set; }
	}

	public class ObiRopeCursor : MonoBehaviour
	{
		public void ChangeLength(float newLength)
		{
			ObiRope rope = GetComponent<ObiRope>();
			if (rope != null) rope.RestLength = Mathf.Max(0f, newLength);
		}
	}
}
