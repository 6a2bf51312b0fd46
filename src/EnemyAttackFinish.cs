/*
 * Marks the Enemy as attacking while its attack state plays; on exit, clears the attack flags and
 * the animator bool and puts the box collider back at its resting offset.
 */
using UnityEngine;
[RequireComponent(typeof(Enemy))]
public class EnemyAttackFinish : StateMachineBehaviour
{
    private Enemy _enemy;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        _enemy=animator.GetComponent<Enemy>();
        
        _enemy.isAttack=true;

    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        _enemy.boxColl.offset=new Vector2(-1f,0);
        _enemy.isHeavyAttack=false;
        _enemy.isAttack=false;
        animator.SetBool("isAttack",false);
    }
}
