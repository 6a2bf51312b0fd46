/*
 * Treats the enemy parry as an attack while it plays. On exit, it clears the hurt, heavy-attack
 * and attack flags and the animator bool, and turns the box collider back on.
 */
using UnityEngine;
[RequireComponent(typeof(Enemy))]
public class EnemyParryFinish : StateMachineBehaviour
{
    private Enemy _enemy;
    private Data _data;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
         _enemy=animator.GetComponent<Enemy>();
         _data=animator.GetComponent<Data>();
         _enemy.isAttack=true;

    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        _enemy.isHurt=false;
        _enemy.isHeavyAttack=false;
        _enemy.isAttack=false;
        animator.SetBool("isAttack",false);
        _enemy.boxColl.enabled=true;
    }
}
