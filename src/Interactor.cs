using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


/// <summary>
/// Loads the next scene in build order when F is pressed within interactRange and the ray to the
/// player is clear.
/// </summary>
public class Interactor : MonoBehaviour
{
    public float interactRange;
    private float _distance;
    private GameObject player;
    private Transform objTransform;
    // Start is called before the first frame update
    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player");
        objTransform = GetComponent<Transform>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Interact(objTransform, player.transform, interactRange) && CheckLOS(objTransform, player.transform, LayerMask.GetMask("Player")))
        {
            // On the last scene in build order the next index does not exist and the load fails.
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
        }
    }
    public bool Interact(Transform objTransform, Transform playerTransform, float interactRange)
    {
        _distance = Vector2.Distance(objTransform.position, playerTransform.position);
        if (Input.GetKeyDown(KeyCode.F) && _distance < interactRange)
        {
            return true;
        }
        else { return false; }
    }
    /// <summary>
    /// The ray uses only the Player mask, so it returns true when no player-layer collider but the
    /// target's own lies on the line between the two points.
    /// </summary>
    public bool CheckLOS(Transform origin, Transform target, LayerMask colliderLayerMask)
    {
        Vector2 direction = (target.position - origin.position).normalized;
        float distance = Vector2.Distance(origin.position, target.position);
        RaycastHit2D hit = Physics2D.Raycast(origin.position, direction, distance, colliderLayerMask);
        // A hit on any collider in the mask but the target's own counts as blocked.
        if (hit.collider != null && hit.collider.transform != target) //check wwhats in the collider mask, is it the player or not.
        {
            return false;
        }
        else
        {
            return true;

        }

    }
}
