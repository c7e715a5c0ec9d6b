/*
 * Spell data asset holding the stats, prefab, effect, audio and camera shake that casters read.
 * Its virtual Cast overloads are empty, and each subclass overrides the one it needs.
 */
using UnityEngine;

public class Spell : ScriptableObject
{
    public int SpellID;

    //Unlocked?
    public bool Unlocked = false;

    //Base Stats
    public float Damage = 0;
    public float TravelSpeed = 0;
    /// <summary>
    /// For a channeled spell, this is also the per-second drain while held.
    /// </summary>
    public float ManaCost = 0;

    /// <summary>
    /// Seconds added to Time.time for the caster's shared cooldown.
    /// </summary>
    public float SpellCD = 0;
    /// <summary>
    /// When set, PlayerController sends the spell through its channel path.
    /// </summary>
    public bool Channled = false;

    //Weird sbuild prefabs
    public GameObject spellPrefab;
    public string LayerName;

    //Effect
    public SpellEffect effect;

    public bool wait = false;
    public float timer = 0f;

    public AudioClip SpellAudio;
    

    public string spellName = "Default";
    [Range(0,1)]
    public float CameraShake = 0f;

    public enum type{
        projectile,
        Instant
    }

    public virtual void Cast(Vector3 pos, Vector3 tarpos)
    {
    }


    public virtual void Cast(Vector3 pos, Vector3 tarpos, GameObject gameObject)
    {

    }

    public virtual void Cast(Vector3 pos, Vector3 tarpos, GameObject go, int pattern)
    {

    }

    public virtual void Cast(Vector3 pos, Vector3 tarpos, GameObject go, int pattern, bool wait)
    {

    }

    public virtual void Cast()
    {

    }

    
    
}
