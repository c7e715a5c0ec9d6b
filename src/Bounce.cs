using UnityEngine;

public class Bounce : MonoBehaviour
{
    public float force;

    public void OnTriggerStay2D(Collider2D collision)
    {
        // Reacts to objects on the same layer or on the Enviroment layer, pushing this object away by
        // force per physics step.
        if (collision.gameObject.layer == gameObject.layer || collision.gameObject.layer == LayerMask.NameToLayer("Enviroment"))
        {
            Vector2 diff = collision.ClosestPoint(transform.position) - (Vector2)transform.position;

            transform.position += -(Vector3)diff.normalized * force;
        }
    }

}
