/*
 * Plays the hurt or death reaction. Unless a heavy attack is in progress, entry stops motion,
 * clears the action flags and pending attack and evade triggers, and fires hurt or death. The
 * state then waits until isHurt is cleared by the OnHurt timer that Enemy starts and returns to
 * idle; OnExit clears isHurt as well.
 */
using UnityEngine;

public class EnemyHurtState : BaseState
{
    private float waitHurtTimer;
    private float waitHurtInterval = 2f;

    public override void OnEnter(Enemy enemy)
    {
        currentEnemy = enemy;
        currentEnemy.rb.velocity = Vector2.zero;
        // During a heavy attack only velocity is reset; isHurt is not set here, so LogicUpdate
        // returns to idle on the next frame unless isHurt was already true.
        if (currentEnemy.isHeavyAttack)
        {
            return;
        }
        currentEnemy.isHurt = true;
        currentEnemy.isAttack = false;
        currentEnemy.isEvade = false;
        currentEnemy.isSpell = false;
        currentEnemy.anim.SetBool("isAttack", false);
        currentEnemy.anim.ResetTrigger("slash");
        currentEnemy.anim.ResetTrigger("stand");
        currentEnemy.anim.ResetTrigger("jab");
        currentEnemy.anim.ResetTrigger("normalSlash");
        currentEnemy.anim.ResetTrigger("evadeFront");
        currentEnemy.anim.ResetTrigger("evadeBack");
        // The death trigger replaces hurt only when isDead is already set on entry.
        if (currentEnemy.isDead)
            currentEnemy.anim.SetTrigger("death");
        else
            currentEnemy.anim.SetTrigger("hurt");
    }

    public override void LogicUpdate()
    {
        currentEnemy.anim.SetBool("isGround", currentEnemy.physicsCheck.isGround);

        // 受伤时间计时
        waitHurtTimer -= Time.deltaTime;
        if (!currentEnemy.isHurt)
        {
            waitHurtTimer = waitHurtInterval;
            currentEnemy.SwitchState(NPCstate.idle);
        }
    }

    public override void PhysicsUpdate()
    {
    }

    public override void OnExit()
    {
        currentEnemy.isHurt = false;
    }
}
