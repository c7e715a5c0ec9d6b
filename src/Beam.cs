using UnityEngine;

public class Beam : MonoBehaviour
{
    LineRenderer LR;
    public Vector3 target;
    public Vector3 origan;
    // Start is called before the first frame update
    void Start()
    {
        LR = GetComponent<LineRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        // The Vector2 cast drops the origin's z; the target keeps its own.
        LR.SetPositions(new [] { (Vector3)(Vector2)origan, target, });
        transform.position = origan;
    }

    
}
