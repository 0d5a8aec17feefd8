/*
 * Tilts a pivot transform to follow the heights of five sample points, and keeps those points
 * spread over the raft's bounds. When the bounds raise their update event, the points are moved in
 * x and z to the bounds' left, right, top, bottom and center. The pivot is then recentered under
 * the bounds while a second transform keeps its world pose. Each frame the tilt implied by the
 * points is blended onto the pivot, keeping its current yaw. Raft reads CenterPointY as its height
 * on non-host machines.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class Buoyancy : MonoBehaviour
{
    #region PRIVATE_MEMBERS

    [TitleAttribute("Which transform to grab Y rotation from", null, TitleAlignments.Left, true, true)] [SerializeField]
    private Transform rotateYTransform;
    
    

    [TitleAttribute("Reparent blocks settings")] [SerializeField]
    private Transform lockedPivot;

    [SerializeField] private Transform rotatePivot;


    [TitleAttribute("BuoyancyPoints")] [SerializeField]
    private Transform pointL;

    [SerializeField] private Transform pointR;
    [SerializeField] private Transform pointT;
    [SerializeField] private Transform pointB;
    [SerializeField] private Transform pointC;

    [TitleAttribute("Turns on or off the rotation and waterheight")]
    public bool active = true;

    [TitleAttribute("Lerp rotation speed")]
    [SerializeField] private float lerpSpeed = 3;


    #endregion

    #region FIELDS

    [MinValue(0)] [TitleAttribute("Centerpoint Surface offset")]
    public float surfaceOffset;

    #endregion

    [TitleAttribute("Raft bounds reference")] [SerializeField]
    private RaftBounds raftBounds;

    #region PROPERTIES

    /// <summary>
    /// Height of the center point plus a non-negative offset; Raft uses it as its y position on
    /// clients.
    /// </summary>
    public float CenterPointY => pointC.position.y + surfaceOffset;

    public Vector3 BuoyancyRotation
    {
        get
        {
            Vector3 forward = pointT.position - pointB.position;
            Vector3 sideways = pointR.position - pointL.position;

            // Forward (bottom to top) crossed with sideways (left to right) points upward in
            // Unity's left-handed space: level points B(0,0,-1), T(0,0,1), L(-1,0,0), R(1,0,0)
            // give forward (0,0,2), sideways (2,0,0) and up (0,4,0).
            Vector3 up = Vector3.Cross(forward, sideways);

            // If the points coincide or line up, the vectors are zero and LookRotation has no
            // valid basis, so no tilt is returned and the pivot keeps its yaw.
            if (forward != Vector3.zero && up != Vector3.zero)
            {
                Quaternion rotation = Quaternion.LookRotation(forward, up);
                Vector3 targetRotation = rotation.eulerAngles;
                // Only pitch and roll come from the points; yaw is copied from the pivot so this
                // rotation never changes its heading.
                targetRotation.y = rotatePivot.eulerAngles.y;
                return targetRotation;
            }

            return new Vector3(0f, rotatePivot.eulerAngles.y, 0f);
        }
    }

    #endregion

    #region MONOBEHAVIOUR

    #region AWAKE

    private void Awake()
    {
        // Without bounds the handler is never subscribed, so the points and pivot are never moved
        // and the handlers below can read raftBounds without a null check.
        if (raftBounds != null)
            raftBounds.OnBoundsUpdate += OnBoundsUpdate;
        else
            Debug.Log("There is no bounds attached to buoyancy script, buoyancy will not work correctly");
    }

    private void OnDestroy()
    {
        // Unsubscribing stops the bounds event from calling into a destroyed component.
        if (raftBounds != null)
            raftBounds.OnBoundsUpdate -= OnBoundsUpdate;
    }

    #endregion

    private void Update()
    {
        if (active)
        {
            Quaternion buoyancyRotation = Quaternion.Euler(BuoyancyRotation);

            // The lerp factor is a per-frame fraction: at 60 fps with lerpSpeed 3 the pivot covers
            // 5% of the remaining angle each frame, so it eases in rather than snapping.
            rotatePivot.rotation = Quaternion.Lerp(rotatePivot.rotation, buoyancyRotation, Time.deltaTime * lerpSpeed);
        }
    }

    #endregion

    private void RefreshChildrenToHolderPosition()
    {
        if (rotatePivot != null && lockedPivot != null)
        {
            // Detaching first keeps lockedPivot at its world pose while rotatePivot moves;
            // reparenting afterwards keeps that pose under new local coordinates.
            lockedPivot.SetParent(null);
            Vector3 newPosition = rotatePivot.position;
            newPosition.x = raftBounds.Center.x;
            newPosition.z = raftBounds.Center.z;
            rotatePivot.position = newPosition;
            lockedPivot.SetParent(rotatePivot);
        }
    }

    private void SetBuoyancyPointPosition(Transform point, Vector3 newPos)
    {
        // Only x and z are overwritten, so the point keeps its current height, which is what
        // BuoyancyRotation reads.
        Vector3 pointPosition = point.position;
        pointPosition.x = newPos.x;
        pointPosition.z = newPos.z;
        point.position = pointPosition;
    }

    private void RefreshPointsToBounds()
    {
        SetBuoyancyPointPosition(pointL, raftBounds.Left);
        SetBuoyancyPointPosition(pointR, raftBounds.Right);
        SetBuoyancyPointPosition(pointT, raftBounds.Top);
        SetBuoyancyPointPosition(pointB, raftBounds.Bottom);
        SetBuoyancyPointPosition(pointC, raftBounds.Center);
    }

    private void OnBoundsUpdate()
    {
        // Points are moved before the pivot is recentered; both read the same bounds.
        RefreshPointsToBounds();
        RefreshChildrenToHolderPosition();
    }
}
