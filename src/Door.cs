/*
 * A door that removes itself on any collision once it has been unlocked.
 */
using UnityEngine;

public class Door : MonoBehaviour
{
    public int ID = 0;
    public int keysneeded = 1;
    public bool locked = true;

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (!locked)
        {
            Destroy(gameObject);
        }
    }
}
