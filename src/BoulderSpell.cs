using UnityEngine;

[CreateAssetMenu(fileName = "SpellAsset", menuName = "Spells/Boulder")]
public class BoulderSpell : Spell
{
    /// <summary>
    /// Drops a boulder on the target's cell. It falls for timer seconds, then deals Damage and its
    /// effect to a Player under it.
    /// </summary>
    public override void Cast(Vector3 pos, Vector3 tarpos, GameObject go)
    {
        var boulder = Instantiate(spellPrefab, tarpos, Quaternion.identity).GetComponent<Boulder>();

        boulder.Set(tarpos, timer);
        boulder.dmg = Damage;
        boulder.hitEffect = effect;
    }
}
