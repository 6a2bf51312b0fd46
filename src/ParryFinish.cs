/*
 * Treats the player parry as an attack while it plays. Each update can end it through one of two
 * exits, and exit clears the hurt and heavy-attack flags.
 */
using UnityEngine;
[RequireComponent(typeof(Data), typeof(Character))]
public class ParryFinish : StateMachineBehaviour
{
    private Character _character;
    private Data _data;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        _character = animator.GetComponent<Character>();
        _data = animator.GetComponent<Data>();

        _character.isAttack = true;
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        float normalizedTime = stateInfo.normalizedTime % 1;
        // This check runs first: at 95% progress, or on hurt, evade or death, the parry ends along
        // with the reading call.
        if (normalizedTime >= 0.95f || _character.isHurt || _character.isEvade || _character.isDead)
        {
            animator.SetBool("isAttack", false);
            _character.isAttack = false;
            _character.reading.Invoke(99,4);
            return;
        }
        // A parry that lands (Data.isParry) releases the attack at 70% progress, without the
        // reading call.
        if (normalizedTime >= 0.7f && _data.isParry)
        {
            animator.SetBool("isAttack", false);
            _character.isAttack = false;
            return;
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        _character.isHurt = false;
        _character.isHeavyAttack = false;
    }
}
