/*
 * Moves this object forward along world Z at a fixed speed while the follow transform eases toward
 * it each frame.
 */
using UnityEngine;

public class Testing3 : MonoBehaviour
{
    public Transform followTransform;
    public float speed = 3f;
    public float lerpSpeed = 10f;

    void Update()
    {
        transform.position += Vector3.forward * Time.deltaTime * speed;

        followTransform.position = Vector3.Lerp(followTransform.position, transform.position, Time.deltaTime * lerpSpeed);
    }
}
