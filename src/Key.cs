using UnityEngine;

public class Key : MonoBehaviour
{
    public int DoorID;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        var PlayerController = collision.gameObject.GetComponent<PlayerController>();

        // Only a collider carrying PlayerController counts. The key is used up by its first touch.
        if(PlayerController != null) 
        { 
            GameManager.instance.GetComponent<DoorManaer>().UnlockDoor(DoorID); 
            Destroy(gameObject);
        }
    }
}
