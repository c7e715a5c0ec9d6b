/*
 * Whether an NPC's state machine runs; NpcController starts it Detached.
 */
namespace Assets.Scripts.NPC
{
    public enum AttachedStatus
    {
        Attached = 0,
        Detached = 1,
    }
}
