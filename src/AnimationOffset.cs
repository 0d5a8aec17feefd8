/*
 * Starts the Animator's current base-layer state at a random normalized time so copies of the
 * object don't animate in step.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class AnimationOffset : MonoBehaviour
{
    Animator anim;

    void Start()
    {
        anim = GetComponent<Animator>();
        // We save all animates state informations.
        AnimatorStateInfo stateInfo = anim.GetCurrentAnimatorStateInfo(0);

        anim.Play(stateInfo.fullPathHash, -1, Random.Range(0f, 1f));
    }
}
