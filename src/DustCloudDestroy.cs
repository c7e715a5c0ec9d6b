using UnityEngine;

public class DustCloudDestroy : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Removes the cloud 0.75 s after spawning. The string must match the method name.
        Invoke("DestorySelf", 0.75f);
    }

    void DestorySelf()
    {
        Destroy(gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
