/*
 * Animator state hooks for the player dodge: invulnerability covers the whole state, movement
 * stops once 80% of the clip has played, and exit clears the evade, invulnerability and
 * perfect-dodge flags.
 */
using UnityEngine;
[RequireComponent(typeof(Data), typeof(Character))]
public class DodgeFinish : StateMachineBehaviour
{
    private Data _data;
    private Character _character;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        _data = animator.GetComponent<Data>();
        _character = animator.GetComponent<Character>();

        // Invulnerability covers the whole dodge state: Data.Update counts it down from the state's
        // length, and the exit lifts it.
        _data.invulnerableCounter = stateInfo.length;
        _data.invulnerable = true;
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        float normalizedTime = stateInfo.normalizedTime % 1;

        // From this point onward every update clears isEvade and zeroes velocity, ending the
        // dodge's movement before the animation finishes.
        if (normalizedTime >= 0.8f)
        {
            _character.isEvade = false;
            _character.rb.velocity = Vector2.zero;
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        _character.isEvade = false;
        _data.invulnerable = false;
        _character.isPerfectDodge=false;
    }
}
