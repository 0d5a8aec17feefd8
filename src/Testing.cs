/*
 * Moves this object along its local axes with W, A, S and D, and lengthens or shortens the rope
 * through its cursor with U and J, all at speed units per second.
 */
using UnityEngine;
using Obi;

public class Testing : MonoBehaviour
{
    public ObiRope rope;
    public ObiRopeCursor cursor;
    public float speed = 2.5f;

    void Update ()
    {
        if (Input.GetKey(KeyCode.A))
        {
            transform.position += transform.right * Time.deltaTime * speed;
        }
        if (Input.GetKey(KeyCode.D))
        {
            transform.position -= transform.right * Time.deltaTime * speed;
        }
        if (Input.GetKey(KeyCode.W))
        {
            transform.position += transform.forward * Time.deltaTime * speed;
        }
        if (Input.GetKey(KeyCode.S))
        {
            transform.position -= transform.forward * Time.deltaTime * speed;
        }
        if (Input.GetKey(KeyCode.U))
        {
            // The new length is the current rest length plus speed times frame time, e.g. 2.5 ×
            // 0.02 = 0.05 per frame.
            cursor.ChangeLength(rope.RestLength + speed * Time.deltaTime);
        }
        if (Input.GetKey(KeyCode.J))
        {
            cursor.ChangeLength(rope.RestLength - speed * Time.deltaTime);
        }
    }
}
