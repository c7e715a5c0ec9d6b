using UnityEngine;

public class CheckpointManager : MonoBehaviour
{
    public GameObject CurrentCheckpoint;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public bool Reset()
    {
        // Returns false if the player has not yet touched a checkpoint.
        if (CurrentCheckpoint != null)
        {
            Debug.Log("reset attempt");
            CurrentCheckpoint.GetComponent<Checkpoint>().Reset();
            return true;
        }

        return false;
    }

}
