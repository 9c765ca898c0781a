/*
 * Turns this object every frame so that its local right axis points at the object tagged Player,
 * letting a child hitbox face the player. Setting unLockRotater to false freezes the current
 * angle.
 */
using UnityEngine;

public class EnemyHitParent : MonoBehaviour
{
    public Vector2 dir;
    public Transform transformParent;
    public bool unLockRotater = true;
    public Animator hurtAnim;
    public Transform target;
    // Start is called before the first frame update
    void Start()
    {
        transformParent = GetComponent<Transform>();
        target = GameObject.FindGameObjectWithTag("Player").transform;

    }

    // Update is called once per frame
    void Update()
    {
        
        if (unLockRotater)
        {
            rotateHitBox();
        }
    }
    public void rotateHitBox()
    {
        Vector2 dir = target.position - transform.position;
        // Atan2 gives the heading in degrees from -180 to 180; a player straight above gives 90,
        // which turns +x to face up.
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        Quaternion rotation = Quaternion.AngleAxis(angle, Vector3.forward);


        transform.rotation = rotation;

    }
}
