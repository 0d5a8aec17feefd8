// Engine host hook (no engine counterpart): the physics step the frame loop runs after each FixedUpdate round.
namespace UnityEngine
{
    public static partial class Physics
    {
        static partial void StepWorld(float dt);
        internal static void Step(float dt) => StepWorld(dt);
    }
}
