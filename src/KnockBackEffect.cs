/*
 * Pushes a hit target directly away from the source position by force units, with the push divided
 * by an NPC's model scale.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SpellEffect", menuName = "Effects/KnockBack")]
public class KnockBackEffect : SpellEffect
{
    public float force = 0;

    public override void Effect(Controller targetcontroller, Vector3 pos)
    {
        var toPos = (Vector2)pos - (Vector2)targetcontroller.transform.position;

        //dependning on localscale of gameobject
        float distanceScale = 1;
        if (targetcontroller.gameObject.GetComponent<Assets.Scripts.NPC.NpcController>() != null)
        {
            // With LocalScale 2 the push is halved.
            distanceScale = 1 / targetcontroller.gameObject.GetComponent<Assets.Scripts.NPC.NpcController>().Model.LocalScale;
        }
        targetcontroller.transform.position += -(Vector3)toPos.normalized * force * distanceScale;

    }
}
