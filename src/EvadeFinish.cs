/*
 * Keeps the player invulnerable for the whole evade state; on exit, lifts invulnerability, clears
 * isEvade and stops all movement.
 */
using UnityEngine;
[RequireComponent(typeof(Data), typeof(Character))]
public class EvadeFinish : StateMachineBehaviour
{
    private Data _data;
    private Character _character;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        _data = animator.GetComponent<Data>();
        _character = animator.GetComponent<Character>();

        _data.invulnerable = true;
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        _character.isEvade = false;
        _data.invulnerable = false;
        _character.rb.velocity = Vector2.zero;
    }
}
