using UnityEngine;
using Sirenix.OdinInspector;
using System.Collections;
using Steamworks;

/// <summary>
/// Binoculars: while LMB is held the view fades to black, zooms in with a scope overlay and lower
/// mouse sensitivity, then fades back.
/// </summary>
public class Binoculars : UsableTool
{
    /// <summary>
    /// FOV settings
    /// </summary>
    [SerializeField] [Title("FOV settings")] private float activeFOV = 30f;

    /// <summary>
    /// Zoom settings
    /// </summary>
    [SerializeField] private float minFOV = 0f;
    [SerializeField] [Title("Zoom settings")] private float zoomAmount;
    [SerializeField] private float zoomSpeed;

    /// <summary>
    /// Black fade speed
    /// </summary>
    [SerializeField] [Title("Black fade speed")] private float fadeSpeed = 1f;

    /// <summary>
    /// Sensitivity multipier
    /// </summary>
    [SerializeField] [Title("Sensitivity multipier")] private float sensitivityMultiplier = 0.5f;

    /// <summary>
    /// Renderers to disable when using binoculars. Index 0 is reserved for arm mesh
    /// </summary>
    [SerializeField] [Title("Renderers to disable when using binoculars. Index 0 is reserved for arm mesh")] private Renderer[] renderers;

    /// <summary>
    /// References
    /// </summary>
    private CanvasHelper canvas;
    private Settings settings = null;

    /// <summary>
    /// Adjustments
    /// </summary>
    private float defaultFOV = 50f, maxFOV = 0f, targetFOV = 50f;
    private bool active = false;

    /// <summary>
    /// Runtime settings
    /// </summary>
    private float defaultMouseSensitivity = 0f;

    protected override void Start()
    {
        base.Start();

        /// Set references
        canvas = ComponentManager<CanvasHelper>.Value;
        settings = ComponentManager<Settings>.Value;

        /// Adjustments
        maxFOV = Mathf.Clamp(defaultFOV - 10f, minFOV, defaultFOV);

        // Sensitivity is captured once at start, so every reset goes back to this value.
        defaultMouseSensitivity = settings.controls.MouseSensitivity;
        /// Apply settings
        renderers[0] = playerNetwork.currentModel.armMesh;
    }
    private void Update()
    {
        if (playerNetwork.IsLocalPlayer)
        {
            /// Simple do not update 
            if (CanvasHelper.ActiveMenu != MenuType.None)
                return;

            if (MyInput.GetButtonDown("LMB"))
                SetState(true);
            else if (MyInput.GetButtonUp("LMB"))
                SetState(false);

            // Worked out from last frame's FOV, so sensitivity follows the zoom one frame late.
            float normalFov = Helper.NormalizeValue(activeFOV, minFOV, maxFOV);

            if (active)
            {
                float scrollAmount = Input.GetAxis("Mouse ScrollWheel");
                // Scrolling down widens the view (zoom out) and scrolling up narrows it; the step
                // is scaled by frame time.
                if (scrollAmount < 0)
                    targetFOV += zoomAmount * Time.deltaTime;
                else if (scrollAmount > 0)
                    targetFOV -= zoomAmount * Time.deltaTime;

                targetFOV = Mathf.Clamp(targetFOV, minFOV, maxFOV);
                activeFOV = Mathf.Lerp(activeFOV, targetFOV, Time.deltaTime * zoomSpeed);

                /// Change the settings only if we are using the binoclar, NOT the fade screen
                if (canvas.binocularImage.activeSelf)
                {
                    // Sensitivity goes from sensitivityMultiplier at full zoom to the unchanged
                    // value at the widest view; e.g. with 0.5, halfway zoom gives 0.75 of the
                    // default.
                    settings.controls.MouseSensitivity = defaultMouseSensitivity * Helper.MapValue(0f, 1f, normalFov, sensitivityMultiplier, 1f);
                    playerNetwork.Camera.fieldOfView = activeFOV;
                }
            }
        }
    }
    protected override void OnToolDeSelect()
    {
        if (!playerNetwork.IsLocalPlayer)
            return;

        base.OnToolDeSelect();
        // Any running fade is stopped first, so a half-finished coroutine cannot enable the
        // overlay after the reset.
        StopAllCoroutines();

        /// Reset the state instantly
        ResetBinoculars();
        canvas.genericBlackFade.SetAlpha(0f);
    }
    /// <summary>
    /// Every reference is null-checked because this can run on deselect before Start has set them.
    /// </summary>
    private void ResetBinoculars()
    {
        active = false;
        PlayerItemManager.IsBusy = false;
        if (playerAnimator != null)
            playerAnimator.anim.SetBool("ItemHit", false);

        /// Set renderes
        SetRenderState(true);

        /// Deactivate image
        if (canvas == null)
            canvas = ComponentManager<CanvasHelper>.Value;

        if (canvas != null && canvas.binocularImage != null)
            canvas.binocularImage.SetActive(false);

        if (playerNetwork != null && playerNetwork.Camera != null)
            playerNetwork.Camera.fieldOfView = defaultFOV;

        if (settings != null)
            settings.controls.MouseSensitivity = defaultMouseSensitivity;
    }
    private void SetState(bool state)
    {
        // Repeated presses are ignored, so the fade coroutines only restart on a real change of
        // state.
        if (active == state)
            return;

        active = state;
        PlayerItemManager.IsBusy = active;
        playerAnimator.anim.SetBool("ItemHit", active);

        StopAllCoroutines();
        if (active)
            StartCoroutine(Activate());
        else
            StartCoroutine(Deactivate());
    }
    private void SetRenderState(bool state)
    {
        if (renderers != null)
        {
            foreach (var render in renderers)
            {
                if (render != null)
                    render.enabled = state;
            }
        }
    }

    /// <summary>
    /// Utility
    /// </summary>
    private IEnumerator Activate()
    {
        // The screen goes fully black before renderers and the overlay change, so the swap is
        // never seen.
        yield return StartCoroutine(canvas.genericBlackFade.FadeToAlpha(1f, fadeSpeed));

        /// Disable renderes
        SetRenderState(false);

        /// Activate image
        canvas.binocularImage.SetActive(true);

        /// Update the settings in the middle of the transition when all objects are disabled
        playerNetwork.Camera.fieldOfView = targetFOV = activeFOV;
        settings.controls.MouseSensitivity = defaultMouseSensitivity * sensitivityMultiplier;

        yield return StartCoroutine(canvas.genericBlackFade.FadeToAlpha(0f, fadeSpeed));
    }
    private IEnumerator Deactivate()
    {
        /// Multiple the fade speed on deactivation
        yield return StartCoroutine(canvas.genericBlackFade.FadeToAlpha(1f, fadeSpeed * 2));

        /// Reset it here so that it happens when the screen is fully black
        ResetBinoculars();

        yield return StartCoroutine(canvas.genericBlackFade.FadeToAlpha(0f, fadeSpeed * 2));
    }
}
