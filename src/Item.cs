/*
 * A data asset for a pickup. Pickup applies its amount to the player according to its type, and
 * Drop spawns its prefab and points the spawned ItemObject back at this asset.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ItemAsset", menuName = "Items/Generic")]
public class Item : ScriptableObject
{
    public enum ItemType
    {
        health,
        Mana,
        Powerup
    }

    public GameObject itemPrefab;
    public float amount;
    public ItemType type;

    public void Pickup(PlayerController pc)
    {

        // Powerup matches neither case, so picking one up changes nothing here.
        switch (type)
        {
            case ItemType.health:

                pc.Heal(amount);

                break;

            case ItemType.Mana:

                pc.ManaUp(amount);

                break;
        }

    }

    public void Drop(Vector3 pos)
    {
        GameObject item = Instantiate(itemPrefab, pos, Quaternion.identity);

        item.GetComponent<ItemObject>().model = this;
    }
}
