using UnityEngine;

/// <summary>
/// A straight rope between two ends. An end set to a transform follows it; an end set to a point
/// stays there. The rope object is stretched from end 0 to end 1 every frame.
/// </summary>
public class Rope : MonoBehaviour
{
    private readonly Transform[] followedEnds = new Transform[2];
    private readonly Vector3[] ends = new Vector3[2];

    public void SetPosition(int index, Transform end)
    {
        followedEnds[index] = end;
        ends[index] = end.position;
    }

    public void SetPosition(int index, Vector3 position)
    {
        followedEnds[index] = null;
        ends[index] = position;
    }

    /// <summary>
    /// Lets go of the transforms the ends follow; the ends stay where they are.
    /// </summary>
    public void ResetParent()
    {
        followedEnds[0] = followedEnds[1] = null;
    }

    private void LateUpdate()
    {
        for (int i = 0; i < 2; i++)
        {
            if (followedEnds[i] != null)
                ends[i] = followedEnds[i].position;
        }

        Vector3 direction = ends[1] - ends[0];
        transform.position = ends[0];
        if (direction != Vector3.zero)
            transform.rotation = Quaternion.LookRotation(direction);
        Vector3 scale = transform.localScale;
        scale.z = direction.magnitude;
        transform.localScale = scale;
    }
}
