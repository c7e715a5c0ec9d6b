/*
 * Damaging projectile whose velocity is set from outside. It shakes the camera when spawned and on
 * contact, and the first trigger it enters on one of ContactLayers destroys it.
 */
using Cinemachine;
using UnityEngine;

public class Projectile : MonoBehaviour
{
    public float damage;

    public LayerMask ContactLayers;

    [Range(0,1)]
    public float CollisionCameraShake = 0f;
    private CinemachineImpulseSource ImpulseSource;

    void Awake()
    {
        ImpulseSource = GetComponent<CinemachineImpulseSource>();

        if (ImpulseSource != null)
        {
            // The gain must be set before Start fires the spawn impulse.
            ImpulseSource.m_ImpulseDefinition.m_AmplitudeGain = CollisionCameraShake;
        }

    }

    void Start()
    {
        if (ImpulseSource != null)
        {
            ImpulseSource.GenerateImpulse();
        }
    }

    public void SetSpeed(Vector2 velocity)
    {
        GetComponent<Rigidbody2D>().velocity = velocity;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Tests the layer's bit in the mask: layer 8 is 1 << 8 = 256. Triggers on other layers
        // pass through.
        if (((1 << collision.gameObject.layer) & ContactLayers) != 0)
        {
            if (ImpulseSource != null)
            {
                ImpulseSource.GenerateImpulse();
            }
            // Only the Player and Enemy layers take damage. Other contact layers just destroy it.
            if (collision.gameObject.layer == LayerMask.NameToLayer("Player") || collision.gameObject.layer == LayerMask.NameToLayer("Enemy"))
                collision.GetComponent<Controller>().Damage(damage);

            Destroy(this.gameObject);
        }
    }
}
