/*
 * When the hurt animation state exits, clears the Character's hurt and attack flags so it can act
 * again.
 */
using UnityEngine;
[RequireComponent(typeof(Data), typeof(Character))]
public class DamageFinish : StateMachineBehaviour
{
    private Character _character;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        _character = animator.GetComponent<Character>();
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        _character.isHurt = false;
        _character.isAttack = false;
    }
}
