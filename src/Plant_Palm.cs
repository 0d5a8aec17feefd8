using UnityEngine;

public class Plant_Palm : Plant
{
	[Header("Palm settings")]
	[SerializeField] Tree tree;

	public override void Start()
	{
		base.Start();

		tree.OnTreeHarvestEvent += OnTreeHarvest; //Subscribe when a trunk has been harvested
	}

	public override void Complete()
	{
		base.Complete();

		// Until growth completes, Tree.Harvest refuses the trunk because the pickup cannot be
		// picked up.
		tree.PickupItem.canBePickedUp = true;
	}

	void OnTreeHarvest()
	{
		// Roots go only once the last yield entry has been taken.
		if (tree.Depleted)
		{
			PullRoots();

			PickupObjectManager.RemovePickupItem(pickupComponent.networkID); //Remove pickup (which basically is just the plant)
		}
	}
}
