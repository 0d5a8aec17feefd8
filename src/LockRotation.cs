using UnityEngine;

public class LockRotation : MonoBehaviour
{
    public bool lockX, lockY, lockZ;

    [Space(10f)]
    //set the euler angles to lock the object to (2, 0, 180 will lock it to those values)
    public Vector3 lockrotation;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // With no axis locked the component switches itself off for good.
        if (!lockX && !lockY && !lockZ)
        {
            this.enabled = false;
            return;
        }

        // Axes that are not locked keep their current euler value, and the locked ones are
        // rewritten every frame.
        Vector3 rotation = transform.eulerAngles;

        if (lockX)
        {
            rotation.x = lockrotation.x;
        }
        if (lockY)
        {
            rotation.y = lockrotation.y;
        }
        if (lockZ)
        {
            rotation.z = lockrotation.z;
        }

        transform.eulerAngles = rotation;
    }
}
