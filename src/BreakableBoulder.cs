using UnityEngine;

public class BreakableBoulder : MonoBehaviour
{
    public LayerMask contactlayers;

    [HideInInspector]
    public Animator Animator;

    // Start is called before the first frame update
    void Start()
    {
        Animator = GetComponent<Animator>();
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Only an Enemy-layer collision breaks it: the death animation plays and the object is
        // removed 2 s later.
        if (collision.gameObject.layer == LayerMask.NameToLayer("Enemy"))
        {
            Animator.SetBool("IsDead", true);
            Invoke("BreakSelf", 2f);
        }
    }

    public void BreakSelf()
    {
        Destroy(this.gameObject);
    }
}
