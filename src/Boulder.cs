/*
 * Drops a boulder on a spot. Set snaps it to a grid cell and starts a timer, and Update grows its
 * scale from 0 to 1 over the fall time. On landing it damages and applies hitEffect to each
 * overlapping player, spawns the landed boulder object and removes itself.
 */
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;

public class Boulder : MonoBehaviour
{
    private float hitTime;
    private float fallTime;

    public float dmg = 0;

    public GameObject boulderGO;

    public GameObject SmokeCloud;

    public SpellEffect hitEffect;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // This is the fraction of the fall that has elapsed: with fallTime 2 and hitTime one
        // second away, (2 - 1) / 2 = 0.5, so the scale is half.
        float progress = (fallTime - (hitTime - Time.time)) / fallTime;

        if (progress >= 1)
        {
            List<Collider2D> overlaps = new();

            ContactFilter2D filter;
            filter = new ContactFilter2D();
            filter.SetLayerMask(
                    LayerMask.GetMask("Player", "Enviroment")
                );

            // Only colliders on the Player or Enviroment layers are collected.
            var overlapCount = this.GetComponent<Collider2D>().OverlapCollider(
                filter,
                overlaps
            );


            foreach(var col in overlaps)
            {
                if (col.gameObject.GetComponent<PlayerController>())
                {
                    // One landed boulder is spawned for each overlapping player collider. It is
                    // set as a trigger, so it does not collide with the player under it.
                    var boul = Instantiate(boulderGO, transform.position, Quaternion.identity);
                    boul.GetComponent<Collider2D>().isTrigger = true;
                    col.gameObject.GetComponent<PlayerController>().Damage(dmg);
                    hitEffect.Effect(col.gameObject.GetComponent<PlayerController>(), transform.position);
                }
                else if (col.gameObject.layer == LayerMask.NameToLayer("Enviroment"))
                {

                }
            }

            // With nothing overlapping, the landed boulder is spawned solid and shakes the camera.
            // Overlapping only Enviroment spawns nothing.
            if (overlapCount == 0)
            {
                var boul = Instantiate(boulderGO, transform.position, Quaternion.identity);
                boul.GetComponent<CinemachineImpulseSource>().GenerateImpulse();
            }

            Destroy(gameObject);
        }
        else
            transform.localScale = new Vector3(progress, progress, 1);


    }

    public void Set(Vector3 pos, float falltime)
    {
        // WorldToCell gives integer cell coordinates, and these are used directly as the position.
        this.transform.position = GameManager.instance.grid.WorldToCell(pos);
        
        hitTime = Time.time + falltime;
        fallTime = falltime;
        transform.localScale = new Vector3(0, 0, 1);
    }
}
