/*
 * Rotates the hands toward the mouse cursor, using screen-space positions, but only while the
 * parent player is attacking.
 */
using UnityEngine;

public class HandsPointAtMouse : MonoBehaviour
{
    Vector3 _mousePosition;
    PlayerController _controller;

    private void Start()
    {
        _controller = GetComponentInParent<PlayerController>();
    }

    private void Update()
    {
        PointAtMouse();
    }

    public void PointAtMouse()
    {
        Vector3 diff = Input.mousePosition;
        Vector3 screenPos = Camera.main.WorldToScreenPoint(transform.position);
        diff.x = diff.x - screenPos.x;
        diff.y = diff.y - screenPos.y;
        float angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
        if(!_controller.FacingRight)
        {
            // When the player faces left, both offsets are negated to match the flipped sprite. A
            // cursor straight above gives 90 degrees facing right and -90 degrees facing left.
            angle = Mathf.Atan2(diff.y * -1, diff.x * -1) * Mathf.Rad2Deg;
        }
        if (!_controller.IsAttacking)
        {
            // Hands rest level when the player is not attacking.
            angle = 0f;
        }
        transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, angle));
    }
}
