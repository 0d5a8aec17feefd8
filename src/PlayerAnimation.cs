/// <summary>
/// The name is parsed by PlayerAnimator: "Index_<n>_<name>" switches the held item to n,
/// "Trigger_<name>" fires that trigger.
/// </summary>
public enum PlayerAnimation
{
	None,
	Index_0_Idle,
	Index_2_Hook,
	Index_7_CarryPlayer,
	Trigger_GrabItem,
	Trigger_ItemHitTrigger,
	Trigger_Jump,
	Trigger_Plant,
	Trigger_PointPlace
}
