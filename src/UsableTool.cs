/*
 * Base for a held tool that can be selected. The public select, deselect, use and reset-use calls
 * forward to empty virtual hooks that subclasses override. Selecting first makes sure the owning
 * player and its animator are cached.
 */
using UnityEngine;

public class UsableTool : MonoBehaviour
{
	protected virtual void Start()
	{
		this.playerNetwork = base.GetComponentInParent<Network_Player>();
		this.playerAnimator = this.playerNetwork.Animator;
	}

	public void OnSelect()
	{
		// Fills the references if OnSelect runs before Start has.
		if (this.playerNetwork == null)
		{
			this.playerNetwork = base.GetComponentInParent<Network_Player>();
		}
		if (this.playerAnimator == null)
		{
			this.playerAnimator = this.playerNetwork.Animator;
		}
		this.OnToolSelect();
	}

	public void OnDeSelect()
	{
		this.OnToolDeSelect();
	}

	public void OnUse()
	{
		this.OnToolUse();
	}

	public void OnResetUse()
	{
		this.OnToolResetUse();
	}

	protected virtual void OnToolSelect()
	{
	}

	protected virtual void OnToolDeSelect()
	{
	}

	protected virtual void OnToolUse()
	{
	}

	protected virtual void OnToolResetUse()
	{
	}

	protected Network_Player playerNetwork;

	protected PlayerAnimator playerAnimator;
}
