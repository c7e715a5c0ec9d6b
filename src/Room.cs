/*
 * Runs one room of the level. At start it finds its NPCs, lights, waypoints, barriers and key by
 * component or by child name, hides the NPCs and key, drops the barriers and darkens the lights.
 * Entering its trigger raises the room camera, activates the room and announces its Id through
 * EventAggregator. Leaving a room that is complete and active lowers the camera and deactivates
 * it. An incomplete room raises barriers and wakes its NPCs, and CompleteRoom lowers the barriers
 * once the NPC list is empty.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.NPC;
using Cinemachine;
using UnityEngine;

public class Room : MonoBehaviour
{
    public int Id;
    public string Name;
    [HideInInspector] public bool HasKey;
    [HideInInspector] public GameObject KeyToDrop;
    [HideInInspector] public List<NpcController> NPCs;
    [HideInInspector] public List<Light> Lights;
    [HideInInspector] public List<Transform> Waypoints;
    [HideInInspector] public List<GameObject> Barriers;
    [HideInInspector] public List<BoxCollider2D> RoomColliders;
    [HideInInspector] public bool IsComplete;
    public CinemachineVirtualCamera RoomCamera;
    [HideInInspector] public bool IsActive = false;
    public bool CompleteOveride = false;

    private void Start()
    {
        // An overridden room counts as done from the start, so entering it never raises barriers
        // or wakes NPCs.
        if (CompleteOveride)
        {
            IsComplete = true;
        }

        NPCs = GetComponentsInChildren<NpcController>().ToList();
        Lights = GetComponentsInChildren<Light>().ToList();
        // Matching is a case-insensitive substring test, so children named "RoomBounds" and
        // "bigroom" both count.
        RoomColliders = GetComponentsInChildren<BoxCollider2D>().Where(x => x.transform.name.ToLower().Contains("room")).ToList();
        Waypoints = GetComponentsInChildren<Transform>().Where(x => x.name.ToLower().Contains("waypoint")).ToList();

        // Only direct children are checked for barriers and keys; if several names contain "key",
        // the last one becomes KeyToDrop.
        foreach (Transform child in transform)
        {
            if (child.name.ToLower().Contains("barrier"))
            {
                Barriers.Add(child.gameObject);
            }
            if (child.name.ToLower().Contains("key"))
            {
                HasKey = true;
                KeyToDrop = child.gameObject;
                KeyToDrop.SetActive(false);
            }
        }

        // NPCs start hidden and are woken by InitNpcs when the room is entered.
        DisableNpc();
        ToggleBarriers(false);

        foreach (Light roomLight in Lights)
        {
            roomLight.intensity = 0f;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // IsActive keeps a second entry from activating the room again.
        if (!IsActive)
        {
            // Priority 2 outranks the player camera, which RoomManager sets to 1 on the same
            // InitRoomById event.
            RoomCamera.Priority = 2;
            ActivateRoom();
            EventAggregator.TriggerIntEvent("InitRoomById", Id);
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        // Leaving is ignored until the room is complete, so the room camera and state stay in
        // place during a fight.
        if (IsComplete && IsActive)
        {
            RoomCamera.Priority = 1;
            EventAggregator.TriggerEvent("DeactivateRoom");
            DeactivateRoom();
        }
    }

    private void ToggleBarriers(bool toggle)
    {
        foreach (GameObject barrier in Barriers)
        {
            barrier.SetActive(toggle);
        }
    }

    public void ActivateRoom()
    {
        IsActive = true;
        InitLights(IsActive);

        // Only the first NPC flagged as a boss gets the health bar, which is set to its hp over
        // maxhp.
        var boss = NPCs.FirstOrDefault(x => x.Model.bossEnemy);
        if (boss != null)
        {
            boss.UpdateHealthFrame = true;
            GameManager.instance.UI.bossHPPanel.SetActive(true);
            GameManager.instance.UI.enemyhp.value = boss.hp / boss.maxhp;
        }

        if (!IsComplete)
        {
            InitNpcs();
            ToggleBarriers(IsActive);
        }
    }

    public bool CompleteRoom()
    {
        // The list shrinks as RoomManager removes NPCs by id, and an empty list completes the
        // room.
        if (NPCs.Count <= 0)
        {
            IsComplete = true;
            ToggleBarriers(false);
            return true;
        }

        return false;
    }

    public void DeactivateRoom()
    {
        IsActive = false;
        InitLights(IsActive);

        if (!IsComplete)
        {
            DisableNpc();
        }
    }

    public void InitNpcs()
    {
        foreach (NpcController npc in NPCs)
        {
            npc.gameObject.SetActive(true);
            // Marks the FSM as attached, which RangedAttack checks before attacking.
            npc.FSMAttached = AttachedStatus.Attached;
            npc.WayPoints = Waypoints;
        }
    }

    public void SetCollidersToTrigger(bool isTrigger)
    {
        foreach (BoxCollider2D roomCollider in RoomColliders)
        {
            roomCollider.isTrigger = isTrigger;
        }
    }

    public void DisableNpc()
    {
        foreach (NpcController npc in NPCs)
        {
            npc.gameObject.SetActive(false);
        }
    }

    public void InitLights(bool fadeIn)
    {
        // Fades still running stop here, so each light has one fade at a time.
        StopAllCoroutines();
        foreach (Light roomLight in Lights)
        {
            float min = 0f;
            float max = 3f;

            // A light caught mid-fade continues from its current level. For example, at 1.2 a
            // fade-in runs from 1.2 to 3 and a fade-out runs from 1.2 to 0.
            if (roomLight.intensity != 0f)
            {
                if (fadeIn)
                {
                    min = roomLight.intensity;
                }
                else
                {
                    max = roomLight.intensity;
                }
            }

            StartCoroutine(fadeInAndOut(roomLight, fadeIn, 2f, min, max));
        }
    }

    private IEnumerator fadeInAndOut(Light lightToFade, bool fadeIn, float duration, float min, float max)
    {
        float counter = 0f;
        float a;
        float b;

        if (fadeIn)
        {
            a = min;
            b = max;
        }
        else
        {
            a = max;
            b = min;
        }

        // If IsActive flips during a fade, InitLights restarts every light toward the new state
        // and this fade ends.
        bool wasActive = IsActive;

        while (counter < duration)
        {
            counter += Time.deltaTime;
            // counter / duration climbs from 0 to 1 over two seconds; Lerp clamps any overshoot,
            // so the last frame lands exactly on the end value.
            lightToFade.intensity = Mathf.Lerp(a, b, counter / duration);

            if (wasActive != IsActive)
            {
                InitLights(IsActive);
                yield break;
            }

            yield return null;
        }
    }

    public void EnterRoom()
    {
    }
}
