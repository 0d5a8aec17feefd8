/*
 * Provides per-frame movement and turning steps for an AI transform, kept as a configurable asset
 * that state scripts call from their update. Each step scales by Time.deltaTime, so it is meant to
 * run once per frame. MoveLook pairs forward motion with a smoothed turn toward a point.
 * MoveLookObstruction wraps MoveLook with a forward box cast and two angled raycasts against
 * obstructionLayer, so the AI can steer around what is ahead.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "AI/Action/Move")]
public class AI_Action_Move : AI_Action
{
    /// <summary>
    /// Layers that the three obstruction probes in MoveLookObstruction test against.
    /// </summary>
    public LayerMask obstructionLayer;
    public bool debug;

    public void Move(Transform self, Vector3 position, float movementSpeed)
    {
        if (self == null) { return; }
        // MoveTowards never overshoots the target; the step is deltaTime times speed, for example
        // 0.02 s at speed 2 moves at most 0.04 units.
        self.position = Vector3.MoveTowards(self.position, position, Time.deltaTime * movementSpeed);
    }

    public void MoveForward(Transform self, float movementSpeed)
    {
        if (self == null) { return; }
        // Moves along the current facing whatever the target is, so the direction only changes
        // through Look or Rotate.
        self.position += self.forward * Time.deltaTime * movementSpeed;
    }

    public void MoveLook(Transform self, Vector3 position, float movementSpeed, float rotateSpeed)
    {
        if (self == null) { return; }
        MoveForward(self, movementSpeed);
        Look(self, position, rotateSpeed);
    }

    public void MoveLookObstruction(Transform self, Vector3 position, float movementSpeed, float rotationSpeed, float rayLength)
    {
        if (self == null) { return; }

        RaycastHit hit;
        Vector3 boxSize = new Vector3(0.1f, 0.1f, 0.1f);
        // Points one unit ahead and half a unit to each side, so the side rays point about 27
        // degrees off forward (atan 0.5).
        Vector3 leftPoint = self.position + self.forward - self.right * 0.5f;
        Vector3 rightPoint = self.position + self.forward + self.right * 0.5f;

        // All three probes share one hit variable; only their boolean results are used.
        bool middle = Physics.BoxCast(self.transform.position, boxSize, self.forward, out hit, Quaternion.identity, rayLength, obstructionLayer);
        bool left = Physics.Raycast(self.transform.position, (leftPoint - self.position), out hit, rayLength, obstructionLayer);
        bool right = Physics.Raycast(self.transform.position, (rightPoint - self.position), out hit, rayLength, obstructionLayer);
        
        if (debug) { Debug.DrawRay(self.transform.position, (leftPoint - self.position), left?Color.red:Color.green, 1f); }
        if (debug) { Debug.DrawRay(self.transform.position, (rightPoint - self.position), right?Color.red:Color.green, 1f); }

        // Clear ahead and on both sides steers toward the target; a blocked side keeps the AI
        // going straight without turning; a blocked middle turns the AI at ten times
        // rotationSpeed, yawing right when the left ray hits and left otherwise, while it keeps
        // moving.
        if (!middle)
        {
            if (!right && !left)
            {
                MoveLook(self, position, movementSpeed, rotationSpeed);
            }
            else
            {
                MoveForward(self, movementSpeed);
            }
        }
        else
        {
            if (left)
            {
                self.Rotate(Vector3.up, Time.deltaTime * rotationSpeed * 10f);
            }
            else
            {
                self.Rotate(Vector3.up, -Time.deltaTime * rotationSpeed * 10f);
            }
            MoveForward(self, movementSpeed);
        }
    }

    public void Look(Transform self, Vector3 position, float rotateSpeed)
    {
        if (self == null) { return; }
        Vector3 direction = (position - self.position).normalized;
        // Slerp with t = deltaTime * rotateSpeed eases the turn more slowly as the facing nears
        // the target; Unity clamps t above 1, so a large speed snaps straight to the target
        // facing.
        self.rotation = Quaternion.Slerp(self.rotation, Quaternion.LookRotation(direction), Time.deltaTime * rotateSpeed);
    }
}
