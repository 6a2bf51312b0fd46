/*
 * Animator state hooks for a player attack: entering marks the Character as attacking, each update
 * ends the attack near the clip's end or on interruption, and exit resets the attack flags and the
 * box collider offset.
 */
using UnityEngine;
[RequireComponent(typeof(Character))]
public class AttackFinish : StateMachineBehaviour
{
    private Character _character;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        _character = animator.GetComponent<Character>();

        _character.isAttack = true;
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Modulo 1 keeps only the progress within the current loop, so a looping clip at 2.96
        // reads as 0.96; a clip that does not loop keeps its time past 1.
        float normalizedTime = stateInfo.loop ? stateInfo.normalizedTime % 1 : stateInfo.normalizedTime;

        // A light attack ends at 95% progress, or early if the character is hurt, evading or dead.
        if (_character.isHeavyAttack == false)
        {
            if (normalizedTime >= 0.95f || _character.isHurt || _character.isEvade || _character.isDead)
            {
                animator.SetBool("isAttack", false);
                _character.isAttack = false;
                _character.reading.Invoke(99,4);
            }
        }
        // A heavy attack can only be cut short by death. The light branch above leaves
        // isHeavyAttack false, so at most one branch runs per update.
        if (_character.isHeavyAttack == true)
        {
            if (normalizedTime >= 0.95f || _character.isDead)
            {
                _character.isHeavyAttack = false;
                _character.isAttack = false;
                animator.SetBool("isAttack", false);
                _character.reading.Invoke(99,4);
            }
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool("isAttack", false);
        _character.isHurt = false;
        _character.isHeavyAttack = false;
        // Puts the box collider back at its resting offset whatever the attack moved it to.
        _character.boxColl.offset = new Vector2(-1f, 0);
    }
}
