/*
 * Casts a held beam. ChannelCast raycasts from the caster toward the mouse and spawns the beam
 * object on a hit. UpdateCast is then called each frame to re-aim the beam, hurt any enemy under
 * it and destroy it once the ray finds nothing.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SpellAsset", menuName = "Spells/Beam")]
public class BeamSpell : ChanneledSpell
{
    public override GameObject ChannelCast(Vector3 pos)
    {
        // Only x and y of the mouse's world point are kept. The ray reaches 100 units and stops at
        // the first Enviroment or Enemy collider.
        Vector2 local = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Vector3 dir = ((Vector3)local - pos).normalized;
        var layerMask = LayerMask.GetMask("Enviroment", "Enemy");
        RaycastHit2D hit;
        hit = Physics2D.Raycast(pos, dir, 100, layerMask);

        if (hit.collider != null)
        {
            GameObject currbullet = Instantiate(spellPrefab, pos, Quaternion.identity);
            currbullet.GetComponent<Beam>().origan = pos;
            currbullet.GetComponent<Beam>().target = hit.point;
            
            return currbullet;


        }
        else
        {
            Debug.Log(this.name + " hit nothing");
            // A miss returns null, so the caster holds no beam and tries again later.
            return null;
        }
    }

    public override void UpdateCast(Vector3 pos, GameObject go)
    {
        Vector2 local = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Vector3 dir = ((Vector3)local - pos).normalized;
                
        var layerMask = LayerMask.GetMask("Enviroment", "Enemy");
        RaycastHit2D hit;
        hit = Physics2D.Raycast(pos, dir, 100, layerMask);

        
        if (hit.collider != null)
        {
            
            go.GetComponent<Beam>().origan = pos;
            go.GetComponent<Beam>().target = hit.point;
            if (hit.transform.gameObject.layer == LayerMask.NameToLayer("Enemy"))
            {
                // Damage is scaled by frame time, which makes it a per-second rate: Damage 20 at
                // 0.02 s frames deals 0.4 per frame.
                hit.collider.GetComponent<Controller>().Damage(Damage * Time.deltaTime);

                effect.Effect(hit.collider.GetComponent<Controller>(), pos);
            }
        }
        else
        {
            Debug.Log(this.name + " hit nothing");
            Destroy(go);
        }
        
    }

    
}
