/*
 * Adds an animator and a timer: Show raises the Show bool and schedules Hide after timeOnScreen
 * seconds, and Hide lowers it and marks the notification done.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class Notification_Animated : Notification
{
    [SerializeField][Title("Animator needs a bool called 'Show'")] Animator animator;

    [SerializeField] float timeOnScreen = 1;

    public override void Show()
    {
        base.Show();
        animator.SetBool("Show", true);
        Invoke("Hide", timeOnScreen);
    }

    public override void Hide()
    {
        base.Hide();
        animator.SetBool("Show", false);
    }
}
