/*
 * Armor block that, once placed, finds the foundation it sits on through a small physics box
 * overlap. It raises that block's max and current health to maxArmorHealth, syncs the health over
 * the network and plays a reinforce sound.
 */
using FMODUnity;
using UnityEngine;

public class FoundationArmor : Block
{
    [SerializeField][EventRef] string eventRef_reinforce;

    [SerializeField] int maxArmorHealth = 400;

    public override void OnFinishedPlacement()
    {
        base.OnFinishedPlacement();

        // Box with half extents 0.1 by 0.25 by 0.1 around the armor; only the first collider
        // tagged Foundation is changed, and then the method returns.
        Collider[] colliders = Physics.OverlapBox(transform.position, new Vector3(0.1f, 0.25f, 0.1f), transform.rotation);
        if (colliders != null && colliders.Length > 0)
        {
            for(int j = 0; j < colliders.Length; j++)
            {
                //寻找下方的地基，也就是护甲所放置在上面的那个方块
                if (colliders[j].CompareTag("Foundation"))
                {
                    Block foundation = colliders[j].transform.GetComponent<Block>();
                    if (foundation == null)
                    {
                        Debug.LogError("Could not find block component when placing armor");
                        return;
                    }

                    foundation.MaxHealth = maxArmorHealth; //添加护甲之后，将地基的血量设置为护甲的血量
                    foundation.SetHealth(maxArmorHealth);
                    BlockCreator.UpdateHealthNetwork(foundation);  //同步血量到网络
                    RuntimeManager.PlayOneShotAttached(eventRef_reinforce, gameObject);
                    return;

                }
            }
        }
        else
        {
            Debug.LogError("No foundations where found when placing armor");
        }
    }
}
