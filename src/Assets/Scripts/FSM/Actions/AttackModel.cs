/*
 * Plain data asset describing an attack through its id, name, health modifier and description.
 */
using UnityEngine;

namespace Assets.Scripts.FSM.Actions
{
    [CreateAssetMenu(menuName = "Data/Actions/Attack")]
    public class AttackModel : ScriptableObject
    {
        public int Id;
        public string Name;
        public int HealthModifier;
        public string Description;
        
    }
}
