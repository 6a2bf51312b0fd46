/*
 * When the enemy spell state exits, clears the spell flag and animator bool and turns the box
 * collider back on.
 */
using UnityEngine;

public class EnemySpellFinish : StateMachineBehaviour
{
    private Enemy _enemy;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        _enemy=animator.GetComponent<Enemy>();
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool("isSpell",false);
        _enemy.isSpell = false;
        _enemy.boxColl.enabled=true;
    }
}
