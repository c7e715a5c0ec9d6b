/*
 * Tracks which room is current and reacts to room events. It collects every Room at start and
 * subscribes to the names for entering, leaving, NPC removal and completion checks. Camera
 * priority swaps between the player camera and the room cameras. Once every room is complete it
 * shows the end panel, triggers ResetGame and starts the scene reload.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Cinemachine;

public class RoomManager : MonoBehaviour
{
    [HideInInspector] public List<Room> Rooms;
    public CinemachineVirtualCamera PlayerCamera; 

    private Room _currentRoom;
    private void Start()
    {
        Rooms = FindObjectsOfType<Room>().ToList();
        // Until a room is entered, the first room found counts as current.
        _currentRoom = Rooms.FirstOrDefault();

        EventAggregator.SubscribeToIntEvent("InitRoomById", InitRoomById);
        EventAggregator.SubscribeToIntEvent("RemoveNPC", RemoveNPCByID);
        EventAggregator.SubscribeToEvent("CheckRoomComplete", CheckRoomCondition);
        EventAggregator.SubscribeToEvent("DeactivateRoom", DeactivateRoom);
    }
    public void InitRoomById(int id)
    {
        PlayerCamera.Priority = 1;
        var room = Rooms.FirstOrDefault(x => x.Id == id);
        _currentRoom = room;
    }

    public void DeactivateRoom()
    {
        PlayerCamera.Priority = 2;
    }

    public void RemoveNPCByID(int id)
    {
        // Ids are Transform instance ids, so whoever publishes RemoveNPC must send the id of the
        // NPC's transform.
        var npc = _currentRoom.NPCs.FirstOrDefault(x => x.transform.GetInstanceID() == id);
        _currentRoom.NPCs.Remove(npc);
    }

    public void CheckRoomCondition()
    {
        // The key appears on any check that finds the room's NPC list empty.
        if(_currentRoom.CompleteRoom()) 
        {
            if(_currentRoom.HasKey) 
            { 
                _currentRoom.KeyToDrop.SetActive(true); 
            }
            // All also counts rooms never entered, so each one must be completed or overridden.
            if (Rooms.All(x => x.IsComplete))
            {
                //endgame
                GameManager.instance.UI.PanelChange(1);
                EventAggregator.TriggerEvent("ResetGame");
                GameManager.instance.ResetGame();
            }
        }
        
    }

    public bool IsRoomComplete()
    {
        return _currentRoom.IsComplete;
    }

    public GameObject GetRoomObject()
    {
        return _currentRoom.gameObject;
    }
}
