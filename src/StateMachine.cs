/*
 * Watches the melee and ranged weapon animators and raises isAttacking while either one plays the
 * Corvo_Attack state; this class only ever sets the flag to true.
 */
using UnityEngine;

public class StateMachine : MonoBehaviour
{
    [SerializeField] private Animator animatorRanged;
    [SerializeField] private Animator animatorMelee;
    public bool isRanged;
    public bool isMelee = true;
    public bool isAttacking;
    public bool isDashing;
    // Update is called once per frame
    void Update()
    {
        if(animatorMelee.GetCurrentAnimatorStateInfo(0).IsName("Corvo_Attack") || animatorRanged.GetCurrentAnimatorStateInfo(0).IsName("Corvo_Attack")) 
        {
            isAttacking = true;
        }
    }
}
