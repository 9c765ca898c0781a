using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Helper copies of the range and line-of-sight checks, usable by other scripts without storing
/// state.
/// </summary>
public class InteractorFuncs : MonoBehaviour
{
    public bool Interact(Transform objTransform, Transform playerTransform, float interactRange)
    {
        float _distance = Vector2.Distance(objTransform.position, playerTransform.position);
        // Returns true only on the frame F is pressed, and only when strictly inside the range.
        if (Input.GetKeyDown(KeyCode.F) && _distance < interactRange)
        {
            return true;
        }
        else { return false; }
    }
    public bool CheckLOS(Transform origin, Transform target, LayerMask colliderLayerMask)
    {
        Vector2 direction = (target.position - origin.position).normalized;
        float distance = Vector2.Distance(origin.position, target.position);
        RaycastHit2D hit = Physics2D.Raycast(origin.position, direction, distance, colliderLayerMask);
        // A null collider, or the target's own, means the ray met nothing else in the mask over the
        // full distance.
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
