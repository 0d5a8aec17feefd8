using UnityEngine;

/// <summary>
/// A fluid surface that rises one step per filled slot and sinks back out of sight when empty.
/// </summary>
public class FluidComponent : MonoBehaviour
{
    [SerializeField] private Transform fluid;
    [SerializeField] private float stepHeight = 0.05f;
    [SerializeField] private float speed = 0.05f;

    private float emptyHeight;
    private float targetHeight;

    private void Awake()
    {
        emptyHeight = targetHeight = fluid.localPosition.y;
        fluid.gameObject.SetActive(false);
    }

    private void Update()
    {
        Vector3 position = fluid.localPosition;
        if (position.y == targetHeight)
            return;

        position.y = Mathf.MoveTowards(position.y, targetHeight, Time.deltaTime * speed);
        fluid.localPosition = position;
        if (position.y == emptyHeight)
            fluid.gameObject.SetActive(false);
    }

    public void SetStep(int step)
    {
        fluid.gameObject.SetActive(true);
        targetHeight = emptyHeight + step * stepHeight;
    }

    /// <summary>
    /// Without instant the fluid sinks first and is hidden when it reaches the bottom.
    /// </summary>
    public void HideFluid(bool instant)
    {
        targetHeight = emptyHeight;
        if (!instant)
            return;

        Vector3 position = fluid.localPosition;
        position.y = emptyHeight;
        fluid.localPosition = position;
        fluid.gameObject.SetActive(false);
    }
}
