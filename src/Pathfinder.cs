/*
 * Moves a 2D object along a path toward the current player, or toward WayPoint when it is nonzero.
 * RefreshPath runs every 0.25 seconds while NpcController.IsPathfinding holds. Each time, it
 * requests a path from Pathfinding.RequestPath and restarts FollowPath by name. FollowPath steps
 * the transform toward each path point once per frame, flips the x scale to face the heading and
 * sets the animator's IsMoving flag. Both coroutines end once IsPathfinding is false.
 */
using Assets.Scripts.NPC;
using System.Collections;
using UnityEngine;

public class Pathfinder : MonoBehaviour
{
    public Transform target;
    public Vector3 WayPoint = Vector3.zero;
    [HideInInspector]
    public Rigidbody2D RigidBody;
    [HideInInspector]
    public bool IsWithinStoppingDistance = false;
    [HideInInspector]
    public NpcController Controller;
    [HideInInspector]
    public Animator Animator;
    public float speed = 20;
    Vector2[] path;
    int targetIndex;
    void Start()
    {
        RigidBody = GetComponent<Rigidbody2D>();
        Controller = GetComponent<NpcController>();
        Animator = GetComponent<Animator>();
        target = GameManager.instance.currentPlayer.transform;
    }

    void Update()
    {
        // A destroyed player compares equal to null in Unity, so the target is fetched again from
        // GameManager.
        if (target == null)
        {
            target = GameManager.instance.currentPlayer.transform;
        }
    }

    public void BeginPathfinding()
    {
        StartCoroutine(RefreshPath());
    }

    public void StopPathFinding()
    {
    }

    public IEnumerator RefreshPath()
    {
        Vector2 targetPositionOld = Vector2.zero;
        Vector2 targetPosition = Vector2.zero;
        while (true)
        {
            if (!Controller.IsPathfinding)
            {
                yield break;
            }
            else
            {
                // A zero WayPoint means no waypoint is set, so the player's position is chased.
                if(WayPoint == Vector3.zero)
                {
                    targetPosition = target.position;
                    // The old position is set one unit above the new one, so the check below
                    // passes on every pass and a fresh path is requested every 0.25 seconds.
                    targetPositionOld = (Vector2)target.position + Vector2.up;
                }
                else
                {
                    targetPosition = WayPoint;
                    targetPositionOld = WayPoint + Vector3.up;
                }
                if (targetPositionOld != targetPosition)
                {
                    targetPositionOld = targetPosition;
                    path = Pathfinding.RequestPath(transform.position, targetPosition);
                    // Unity's string overload only stops coroutines started by the same string,
                    // which is why FollowPath is started by name below.
                    StopCoroutine("FollowPath");
                    StartCoroutine("FollowPath");
                }
                yield return new WaitForSeconds(0.25f);
            }
        }
    }

    public IEnumerator FollowPath()
    {
        // An empty path ends the coroutine at once without moving.
        if (path.Length > 0)
        {
            targetIndex = 0;
            Vector2 currentWaypoint = path[0];            while (true)
            {
                if (!Controller.IsPathfinding)
                {
                    yield break;
                }
                // Exact equality works because MoveTowards lands exactly on the point once the
                // step covers the rest. For example, 0.3 units left with a step of 5 × 0.1 = 0.5
                // puts the position on the point.
                if ((Vector2)transform.position == currentWaypoint)
                {
                    targetIndex++;
                    if (targetIndex >= path.Length)
                    {
                        yield break;
                    }
                    currentWaypoint = path[targetIndex];
                }
                Vector3 heading = (Vector3)currentWaypoint - transform.position;
                // A heading with x of zero, straight up or down, takes the else branch and faces
                // the negative scale.
                if(heading.normalized.x > 0)
                {
                    if(transform.localScale.x != Controller.Model.LocalScale)
                    {
                        Flip();
                    }
                }
                else
                {
                    if (transform.localScale.x != -Controller.Model.LocalScale)
                    {
                        Flip();
                    }
                }
                // While IsWithinStoppingDistance is true the loop keeps running without moving, so
                // movement resumes when it is cleared.
                if (!IsWithinStoppingDistance && Controller.IsPathfinding)
                {
                    if(Animator != null)
                    {
                        Animator.SetBool("IsMoving", true);
                    }
                    // Heading to a set waypoint uses MoveSpeed, and chasing the target uses
                    // PursueSpeed.
                    float moveSpeed = WayPoint != Vector3.zero ? Controller.Model.MoveSpeed : Controller.Model.PursueSpeed;
                    transform.position = Vector2.MoveTowards(
                        transform.position, currentWaypoint, moveSpeed * Time.deltaTime);
                } else
                {
                    if (Animator != null)
                    {
                        Animator.SetBool("IsMoving", false);
                    }
                }
                yield return null;
            }
        }
    }

    public void Flip()
    {
        Vector3 newScale = transform.localScale;
        newScale.x *= -1;
        transform.localScale = newScale;
    }

    public void OnDrawGizmos()
    {
        if (path != null)
        {
            // Only the unreached points from targetIndex onward are drawn. The first line runs
            // from the object to the current point, and each later line joins consecutive points.
            for (int i = targetIndex; i < path.Length; i++)
            {
                Gizmos.DrawCube(path[i], Vector3.one * .5f);
                if (i == targetIndex)
                {
                    Gizmos.DrawLine(transform.position, path[i]);
                }
                else
                {
                    Gizmos.DrawLine(path[i - 1], path[i]);
                }
            }
        }
    }
}
