/*
 * Adapts a player's character model to whether it belongs to the local player. Start picks the
 * animator controller, the avatar and which mesh is shown, and records the starting local
 * positions of the camera holder and skeleton. Update then keeps the local camera's field of view
 * matched to the graphics settings slider and shifts the camera holder and skeleton along local z
 * from those recorded positions.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class CharacterModelModifications : MonoBehaviour
{
    [TitleAttribute("Character settings")]
    public VoiceType voiceType;

    [TitleAttribute("Animator components")]
    [LabelText("Third person controller")]
    public RuntimeAnimatorController controller;
    [SerializeField]
    private Avatar avatar;

    [TitleAttribute("Mesh renderers")]
    public SkinnedMeshRenderer fullBodyMesh;
    public SkinnedMeshRenderer armMesh;

    [TitleAttribute("Required references")]
    //Common bones
    public Transform skeletonBone;
    public Transform headBone;
    public Transform leftHandItemHolder;
    public Transform rightHandItemHolder;
    public Transform cameraHolder;
    public Transform ropeConnectTransform;
    public BoxCollider incapacitatedCollider;
    public BoxCollider[] entityColliders;

    // private vars
    private Vector3 originalSkeletonPos;
    private Vector3 originalCameraHolderPos;
    private Network_Player playerNetwork;
    private Settings settings;

    void Start()
    {
        settings = ComponentManager<Settings>.Value;
        playerNetwork = GetComponentInParent<Network_Player>();
        Animator playerAnimator = GetComponentInParent<Animator>();

        // Without both a Network_Player and an Animator among the parents, the model keeps its
        // default controller, avatar and mesh visibility.
        if (playerNetwork != null && playerAnimator != null)
        {
            // The local player keeps the controller already on its Animator; only remote copies
            // get this model's controller.
            if (!playerNetwork.IsLocalPlayer)
            {
                playerAnimator.runtimeAnimatorController = controller;
            }

            playerAnimator.avatar = avatar;

            // The local player sees only the arms, and remote players see only the full body.
            if (playerNetwork.IsLocalPlayer)
            {
                armMesh.gameObject.SetActive(true);
                fullBodyMesh.gameObject.SetActive(false);
            }
            else
            {
                fullBodyMesh.gameObject.SetActive(true);
                armMesh.gameObject.SetActive(false);
            }
        }

        originalCameraHolderPos = cameraHolder.localPosition;
        originalSkeletonPos = skeletonBone.localPosition;
    }

    void Update()
    {
        if (playerNetwork == null)
            playerNetwork = GetComponentInParent<Network_Player>();

        if (settings != null && playerNetwork != null && playerNetwork.IsLocalPlayer && cameraHolder != null && skeletonBone != null)
        {
            if (settings.graphicsBox.FOVSlider.value != playerNetwork.Camera.fieldOfView)
                playerNetwork.Camera.fieldOfView = settings.graphicsBox.FOVSlider.value;

            // The offset comes from the current field of view through Helper.MapValue with bounds
            // 50, 90, 0 and 0.25. The camera holder moves by +offset and the skeleton by -offset,
            // each from its Start position, so the shift never builds up across frames.
            float moveBy = Helper.MapValue(50, 90, playerNetwork.Camera.fieldOfView, 0, 0.25f);

            Vector3 localCamPos = cameraHolder.localPosition;
            localCamPos.z = originalCameraHolderPos.z + moveBy;
            cameraHolder.localPosition = localCamPos;

            Vector3 localSkeleton = skeletonBone.localPosition;
            localSkeleton.z = originalSkeletonPos.z - moveBy;
            skeletonBone.localPosition = localSkeleton;
        }
    }
}
