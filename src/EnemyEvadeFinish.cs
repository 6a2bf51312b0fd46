/*
 * Clears the Enemy's hurt flag when its evade starts; on exit, clears the evade flag and bool and
 * puts the box collider back at its resting offset.
 */
using UnityEngine;
[RequireComponent(typeof(Enemy))]
public class EnemyEvadeFinish : StateMachineBehaviour
{
    private Enemy _enemy;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        _enemy=animator.GetComponent<Enemy>();

        _enemy.isHurt=false;
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool("isEvade", false);
        _enemy.isEvade=false;
        _enemy.boxColl.offset = new Vector2(-1f, 0);
    }
}
