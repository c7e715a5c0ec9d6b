using System.Collections.Generic;
using UnityEngine;

public class Checkpoint : MonoBehaviour
{
    /// <summary>
    /// Hidden copies made at Start record each reset object's starting position; index i here
    /// matches index i in resetObjects.
    /// </summary>
    private List<GameObject> GhostObjects = new List<GameObject>();
    public List<GameObject> resetObjects;
    private void Start()
    {
        foreach (GameObject resetObject in resetObjects)
        {
            // Parented to the checkpoint, then moved back to the source's world position, so the
            // copy keeps the original spot.
            GameObject ghost = Instantiate(resetObject, transform);
            ghost.transform.position = resetObject.transform.position;
            ghost.SetActive(false);
            GhostObjects.Add(ghost);
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Reset()
    {
        // Every reset object must carry an NpcController, or the GetComponent result is null and
        // the call throws. An object that was killed and destroyed stays gone.
        for (int i = 0; i < resetObjects.Count; i++)
        {
            if (resetObjects[i] == null) continue;
            resetObjects[i].transform.position = GhostObjects[i].transform.position;
            resetObjects[i].GetComponent<Assets.Scripts.NPC.NpcController>().resetHP();
        }

        foreach (GameObject resetObject in resetObjects)
        {
            if (resetObject != null) resetObject.SetActive(true);
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Touching the trigger makes this the checkpoint that CheckpointManager.Reset restores.
        GameManager.instance.GetComponent<CheckpointManager>().CurrentCheckpoint = gameObject;
    }
}
