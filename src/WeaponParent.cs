/*
 * Aims the weapon pivot at the mouse each frame and triggers the active weapon's fire animation.
 * Player combat code calls PlayFireAnimations after an attack. The animator and sprite are looked
 * up again on use because switching weapons changes which child is active.
 */
using UnityEngine;

public class WeaponParent : MonoBehaviour
{
    public Vector2 dir;
    public Transform transformParent;
    public Animator weaponAnim;
    public SpriteRenderer childSprite;
    // Start is called before the first frame update
    void Start()
    {
        transformParent = GetComponent<Transform>();
        childSprite = GetComponentInChildren<SpriteRenderer>();
        weaponAnim = GetComponentInChildren<Animator>();

    }

    // Update is called once per frame
    void Update()
    {
        // Looked up again each frame because GetComponentInChildren skips inactive children, so
        // this follows the currently active weapon.
        childSprite = GetComponentInChildren<SpriteRenderer>();

        rotateWeapon();


    }

    public void PlayFireAnimations(int i)
    {
        // Refetched so the Fire trigger goes to the weapon that is active now, not the one found
        // in Start.
        weaponAnim = GetComponentInChildren<Animator>();
        weaponAnim.SetTrigger("Fire");
    }
    public void rotateWeapon()
    {
        // The mouse is converted to world space and measured from the pivot, so the angle is the
        // aim direction.
        Vector2 dir = Camera.main.ScreenToWorldPoint(Input.mousePosition) - transform.position;
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        Quaternion rotation = Quaternion.AngleAxis(angle, Vector3.forward);


        transform.rotation = rotation;

        // Past straight up or down the pivot faces left and the sprite would appear upside down;
        // flipping Y keeps it upright, so an angle of 135 flips it and an angle of 45 does not.
        if (angle <= -90 || angle >= 90)
        {
            childSprite.flipY = true;
        }
        else
        {
            childSprite.flipY = false;
        }
    }

}
