using UnityEngine;

/// <summary>
/// Base for held spells: ChannelCast spawns the object, UpdateCast drives it each frame.
/// </summary>
public class ChanneledSpell : Spell
{

    public virtual void UpdateCast(Vector3 pos, GameObject go)
    {

    }

    public virtual GameObject ChannelCast(Vector3 pos)
    {
        return null;
    }
}
