/*
 * Holds an AI's current movement and rotation speeds, which states ease toward their own target
 * values frame by frame.
 */
using UnityEngine;

public class AI_Settings_Movement : MonoBehaviour
{
    public float movementSpeed = 2f;
    public float rotationSpeed = 2f;

    public void ChangeMovementSpeedTowards(float target, float speed)
    {
        movementSpeed = Mathf.MoveTowards(movementSpeed, target, Time.deltaTime * speed);
    }
}
