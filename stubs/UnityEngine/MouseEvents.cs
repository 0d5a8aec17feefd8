// Stand-in for the engine's mouse messages (OnMouseEnter/Over/Exit): a ray from the main camera through the
// mouse (the screen centre while the cursor is locked) picks the object under the mouse.
namespace UnityEngine
{
    internal static class MouseEvents
    {
        static GameObject over;

        internal static void Send()
        {
            Camera cam = Camera.main;
            GameObject hitGo = null;
            if (cam != null)
            {
                Ray ray = Cursor.lockState == CursorLockMode.Locked ? cam.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0)) : cam.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(ray, out RaycastHit hit, cam.farClipPlane - cam.nearClipPlane, cam.cullingMask & ~Physics.IgnoreRaycastLayer, QueryTriggerInteraction.Collide))
                    hitGo = hit.rigidbody != null ? hit.rigidbody.gameObject : hit.collider.gameObject;
            }
            if (hitGo != over)
            {
                if (over) over.SendMessage("OnMouseExit", SendMessageOptions.DontRequireReceiver);
                over = hitGo;
                if (over) over.SendMessage("OnMouseEnter", SendMessageOptions.DontRequireReceiver);
            }
            if (over) over.SendMessage("OnMouseOver", SendMessageOptions.DontRequireReceiver);
        }

        internal static void Reset() => over = null;
    }
}
