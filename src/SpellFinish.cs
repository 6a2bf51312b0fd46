/*
 * When the player's spell state exits, clears isSpell, turns the box collider back on and calls
 * the character's reading event.
 */
using UnityEngine;

public class SpellFinish : StateMachineBehaviour
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.GetComponent<Character>().isSpell = false;
        animator.GetComponent<Character>().boxColl.enabled = true;

        animator.GetComponent<Character>().reading.Invoke(99, 4);
    }
}
