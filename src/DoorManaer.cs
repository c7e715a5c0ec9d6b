/*
 * Gathers every Door in the scene at start, then counts a door's keys down each time one is
 * unlocked, clearing its lock once the count falls below one.
 */
using System.Linq;
using UnityEngine;

public class DoorManaer : MonoBehaviour
{
    public Door[] Doors;

    private void Start()
    {
        Doors = FindObjectsOfType<Door>();
    }

    public void UnlockDoor(int doorID)
    {
        var door = Doors.FirstOrDefault(Door => Door.ID == doorID);
        door.keysneeded --;

        if(door.keysneeded < 1)
        { 
            door.locked = false; 
        }
    }
}
