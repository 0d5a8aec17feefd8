using System.Collections.Generic;
using System.Reflection;
using Steamworks;
using UnityEngine;

/// <summary>
/// Shared game helpers: texts, queries from the local player's view, math and network shortcuts.
/// </summary>
public static class Helper
{
    private static Network_Player localPlayer;

    private static Network_Player LocalPlayer
    {
        get
        {
            if (localPlayer == null)
                localPlayer = ComponentManager<Network_Player>.Value;
            return localPlayer;
        }
    }

    #region Game manager calls
    public static void Start()
    {
        localPlayer = ComponentManager<Network_Player>.Value;
    }

    public static void Update()
    {
        // A client's local player only exists once the world has arrived.
        if (localPlayer == null)
            localPlayer = ComponentManager<Network_Player>.Value;
    }

    public static void OnLeaveGame()
    {
        localPlayer = null;
    }
    #endregion

    #region Texts
    /// <summary>
    /// The translation of term; with useParameters the {[name]} parameters in it get the values of
    /// LocalizationParameters.
    /// </summary>
    public static string GetTerm(string term, bool useParameters = true)
    {
        string text = I2.Loc.LocalizationManager.GetTranslation(term);
        if (string.IsNullOrEmpty(text))
            text = term;

        if (useParameters)
        {
            text = text.Replace("{[itemX]}", LocalizationParameters.itemX)
                .Replace("{[itemCount]}", LocalizationParameters.itemCount.ToString())
                .Replace("{[remoteSteamID]}", SteamFriends.GetFriendPersonaName(LocalizationParameters.remoteSteamID));
        }

        return text;
    }

    public static void LogBuild(string text)
    {
        // Always in a build; in the editor only when the game manager asks for it.
        if (!Application.isEditor || (SingletonGeneric<GameManager>.Singleton != null && SingletonGeneric<GameManager>.Singleton.LogBuildToEditor))
            Debug.Log(text);
    }
    #endregion

    #region Local player
    /// <summary>
    /// Casts from the local player's camera straight ahead, where the locked cursor sits.
    /// </summary>
    public static bool HitAtCursor(out RaycastHit hit, float distance, LayerMask mask)
    {
        hit = default(RaycastHit);
        if (LocalPlayer == null || LocalPlayer.Camera == null)
            return false;

        Transform cameraTransform = LocalPlayer.CameraTransform;
        return Physics.Raycast(cameraTransform.position, cameraTransform.forward, out hit, distance, mask);
    }

    public static bool LocalPlayerIsWithinDistance(Vector3 position, float distance)
    {
        return LocalPlayer != null && LocalPlayer.transform.position.WithinDistance(position, distance);
    }

    public static void SetCursorVisibleAndLockState(bool visible, CursorLockMode lockMode)
    {
        Cursor.visible = visible;
        Cursor.lockState = lockMode;
    }

    /// <summary>
    /// Drops an item into the world through the host, which gives the drop its object index.
    /// </summary>
    public static void DropItem(ItemInstance item, Vector3 position, Vector3 direction, bool onRaft)
    {
        if (item == null)
            return;

        Dravelin_Network network = ComponentManager<Dravelin_Network>.Value;
        Message_DropItem msg = new Message_DropItem(Messages.DropItem, ComponentManager<PickupObjectManager>.Value, item, position, direction, 0, onRaft);

        if (Dravelin_Network.IsHost)
        {
            msg.dropObjectIndex = SaveAndLoad.GetUniqueObjectIndex();
            network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            PickupObjectManager.DropItem(msg.rgdInstance.GetRealInstance(), position, direction, msg.dropObjectIndex, onRaft);
        }
        else
        {
            network.SendP2P(network.HostID, msg, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
    }
    #endregion

    #region Scene
    /// <summary>
    /// Hands the event to every SceneEventInterface under the active root objects, inactive children
    /// included.
    /// </summary>
    public static void BroadCastToScene(SceneEvent sceneEvent)
    {
        HashSet<Transform> roots = new HashSet<Transform>();
        foreach (GameObject obj in Object.FindObjectsOfType<GameObject>())
            roots.Add(obj.transform.root);

        foreach (Transform root in roots)
        {
            foreach (SceneEventInterface receiver in root.GetComponentsInChildren<SceneEventInterface>(true))
                receiver.OnSceneEvent(sceneEvent);
        }
    }
    #endregion

    #region Physics
    public static bool ObjectIsOnLayer(GameObject obj, LayerMask mask)
    {
        return (mask.value & (1 << obj.layer)) != 0;
    }

    public static bool IsColliding(BoxCollider box, LayerMask mask, float sizeMultiplier)
    {
        return IsColliding(box, mask, null, out Collider hit, sizeMultiplier, QueryTriggerInteraction.UseGlobal);
    }

    public static bool IsColliding(BoxCollider box, LayerMask mask, BoxCollider[] ignore, out Collider hit, float sizeMultiplier, QueryTriggerInteraction triggerInteraction)
    {
        Collider[] collisions = GetCollisions(box, mask, ignore, sizeMultiplier, triggerInteraction);
        hit = collisions.Length > 0 ? collisions[0] : null;
        return collisions.Length > 0;
    }

    public static Collider[] GetCollisions(BoxCollider box, LayerMask mask, BoxCollider[] ignore, float sizeMultiplier)
    {
        return GetCollisions(box, mask, ignore, sizeMultiplier, QueryTriggerInteraction.UseGlobal);
    }

    /// <summary>
    /// The colliders overlapping the box scaled by sizeMultiplier, leaving out the box itself and
    /// the colliders in ignore.
    /// </summary>
    private static Collider[] GetCollisions(BoxCollider box, LayerMask mask, BoxCollider[] ignore, float sizeMultiplier, QueryTriggerInteraction triggerInteraction)
    {
        Transform t = box.transform;
        Vector3 halfExtents = Vector3.Scale(box.size, t.lossyScale) * (0.5f * sizeMultiplier);
        List<Collider> collisions = new List<Collider>();

        foreach (Collider other in Physics.OverlapBox(t.TransformPoint(box.center), halfExtents, t.rotation, mask, triggerInteraction))
        {
            if (other != box && (ignore == null || System.Array.IndexOf(ignore, other) < 0))
                collisions.Add(other);
        }

        return collisions.ToArray();
    }

    /// <summary>
    /// True when nothing on mask lies between from and to, looking no further than distance.
    /// </summary>
    public static bool HasClearVision(Vector3 from, Vector3 to, LayerMask mask, float distance)
    {
        Vector3 direction = to - from;
        return !Physics.Raycast(from, direction.normalized, Mathf.Min(distance, direction.magnitude), mask, QueryTriggerInteraction.Ignore);
    }

    public static bool HasClearVisionAndWithinRange(Vector3 from, Vector3 to, LayerMask mask, float range, float distance)
    {
        return from.WithinDistance(to, range) && HasClearVision(from, to, mask, distance);
    }
    #endregion

    #region Math
    /// <summary>
    /// A point on the horizontal ring between minRadius and maxRadius around origin.
    /// </summary>
    public static Vector3 GetRandomPointAroundOrigin(Vector3 origin, float minRadius, float maxRadius)
    {
        float angle = Random.Range(0f, 2f * Mathf.PI);
        float radius = Random.Range(minRadius, maxRadius);
        return origin + new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * radius;
    }

    public static float NormalizeValue(float value, float min, float max)
    {
        return (value - min) / (max - min);
    }

    public static float MapValue(float inMin, float inMax, float value, float outMin, float outMax)
    {
        return outMin + (value - inMin) * (outMax - outMin) / (inMax - inMin);
    }

    /// <summary>
    /// Moves current towards target independent of frame rate: smoothing is the share of the gap
    /// left after one second.
    /// </summary>
    public static float Damp(float current, float target, float smoothing, float deltaTime)
    {
        return Mathf.Lerp(current, target, 1f - Mathf.Pow(smoothing, deltaTime));
    }

    public static int RandomOneMinus()
    {
        return Random.value < 0.5f ? -1 : 1;
    }

    /// <summary>
    /// The position of t in root's local space.
    /// </summary>
    public static Vector3 GetLocalPositionComparedToRoot(Transform root, Transform t)
    {
        return root.InverseTransformPoint(t.position);
    }
    #endregion

    /// <summary>
    /// Copies the field fieldName of source into the field of the same name on target.
    /// </summary>
    public static void SetReflectionValue(object source, Object target, string fieldName)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        FieldInfo sourceField = source.GetType().GetField(fieldName, flags);
        FieldInfo targetField = target.GetType().GetField(fieldName, flags);
        targetField.SetValue(target, sourceField.GetValue(source));
    }
}
