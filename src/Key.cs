using UnityEngine;

public class Key : MonoBehaviour
{
    public int DoorID;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        var PlayerController = collision.gameObject.GetComponent<PlayerController>();

        // Only a collider carrying PlayerController counts. Each new trigger entry uses up another
        // key needed by that door.
        if(PlayerController != null) 
        { 
            GameManager.instance.GetComponent<DoorManaer>().UnlockDoor(DoorID); 
        }
    }
}
