using UnityEngine;

/// <summary>
/// Base effect with empty overloads. Unity does not call Start or Update on a ScriptableObject.
/// </summary>
public class SpellEffect : ScriptableObject
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public virtual void Effect(Controller targetcontroller)
    {
    }

    public virtual void Effect(Controller targetcontroller, Vector3 pos)
    {

    }
}
