/*
 * Resets the Character's isHurt flag when the animator exits the attached state.
 */
using UnityEngine;

public class HurtAnimation : StateMachineBehaviour
{
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.GetComponent<Character>().isHurt = false;//在exit方法覆盖受伤动画无敌状态   
    }
}
