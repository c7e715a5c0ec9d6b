/*
 * Defines a Unity ScriptableObject asset, made from the Data/Entities/NPC asset menu, that holds
 * per-NPC tuning values: identity, health, speeds, ranges, durations, collision layers and item
 * drop settings.
 */
using UnityEngine;

namespace Assets.Scripts.Data.Model
{
    
    [CreateAssetMenu(menuName = "Data/Entities/NPC")]
    public class NpcModel : ScriptableObject
    {
        public int Id;
        public string Name;
        public float Health;
        public float MoveSpeed;
        public float PursueSpeed;
        public float AttackSpeed;
        public float LookRange;
        public float VisionDropDuration;
        public float SearchDuration;
        public float PursueStoppingDistance;
        public float WanderStoppingDistance;
        public LayerMask collisionMask;
        public bool SpawnItem;
        public Item[] items;
        /// <summary>
        /// New assets start with these initializer values; fields without initializers start at
        /// zero, false or null.
        /// </summary>
        public bool bossEnemy = false;
        public float LocalScale = 1;
        public float dropchance = 1f;
    }
}
