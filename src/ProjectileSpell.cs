using UnityEngine;

[CreateAssetMenu(fileName = "SpellAsset", menuName = "Spells/Projectile")]
public class ProjectileSpell : Spell
{
    /// <summary>
    /// Fires spellPrefab from pos toward tarpos at TravelSpeed, on the layer LayerName; its
    /// Projectile deals Damage to what it meets.
    /// </summary>
    public override void Cast(Vector3 pos, Vector3 tarpos)
    {
        GameObject currbullet = Instantiate(spellPrefab, pos, Quaternion.identity);
        currbullet.layer = LayerMask.NameToLayer(LayerName);

        var projectile = currbullet.GetComponent<Projectile>();
        projectile.damage = Damage;
        projectile.SetSpeed(((Vector2)tarpos - (Vector2)pos).normalized * TravelSpeed);
    }

    /// <summary>
    /// The NPCs' cast: the same shot, from the caster's cast point.
    /// </summary>
    public override void Cast(Vector3 pos, Vector3 tarpos, GameObject go)
    {
        Cast(pos, tarpos);
    }
}
