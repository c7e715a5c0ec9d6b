/*
 * ScriptableObject data assets holding base stats for characters. The player variant adds spells,
 * dodge settings and mana charging, and is created from the asset menu.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class Model : ScriptableObject
{

    public LayerMask collisionMask;
    public float HP = 100;
    public float maxHP = 100;
    public float moveSpeed = 1;

    public float Mana = 0;
    public float MaxMana = 0;
    public float ManaRegenperSecond = 0;
}

[CreateAssetMenu(fileName = "PlayerData", menuName = "Player")]
public class PlayerModel : Model
{
    public List<Spell> Spells;

    public float DodgeTime = 1;
    public float dodgeDistance = 1;
    public float dodgeManaCost = 5;

    public float ManaChargeMultiplyer = 2;
}
