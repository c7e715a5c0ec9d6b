/*
 * Pairs a spell with its weight for RangedAttack's weighted pick.
 */
using UnityEngine;

[System.Serializable]
public class SpellWeight
{
    public Spell Spell;
    [Tooltip("% chance NPC will cast ability")]
    [Range(1, 100)] public int Weight;
}
