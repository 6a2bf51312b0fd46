/*
 * Idle behaviour for an Enemy: it stands still. While it sees the player outside training mode, it
 * re-evaluates every 0.6 seconds of game time and picks run, move or combo based on distance to
 * the target. Being hurt overrides everything and switches to the hurt state.
 */
using System;
using UnityEngine;

public class EnemyIdleState : BaseState
{
    private float decisionTimer;
    private float decisionInterval = 0.6f; // 每0.6秒决策一次
    private System.Random rand = new System.Random();
    public override void OnEnter(Enemy enemy)
    {
        currentEnemy = enemy;
        currentEnemy.currentSpeed = 0;
        currentEnemy.rb.velocity = Vector2.zero;

        currentEnemy.anim.SetBool("walkFront", false);
        currentEnemy.anim.SetBool("walkBack", false);
        currentEnemy.anim.SetBool("runFront", false);
        currentEnemy.anim.SetBool("runBack", false);

        // The timer starts full on entry, so the first decision comes 0.6 s after entering idle.
        decisionTimer = decisionInterval;
    }
    public override void LogicUpdate()
    {
        currentEnemy.anim.SetBool("isGround", currentEnemy.physicsCheck.isGround);

        // 受伤则直接切换到受伤Hurt状态
        if (currentEnemy.isHurt)
        {
            currentEnemy.SwitchState(NPCstate.hurt);
            return; // 提前退出，防止后续逻辑执行
        }

        if (currentEnemy.FoundPlayer() && !currentEnemy.trainingMode)
        {
            if (currentEnemy.isFrozen)
            {
                return;
            }

            if (currentEnemy.target == null)
            {
                return;
            }

            if (currentEnemy.isEvade)
            {
                return;
            }

            float distance = Vector2.Distance(currentEnemy.transform.position, currentEnemy.target.transform.position);
            // The timer only counts down while the player is seen and the enemy is not frozen,
            // evading or without a target.
            decisionTimer -= Time.deltaTime;

            // During an attack the timer keeps falling but no decision is made, so a decision
            // fires on the first frame after the attack ends.
            if (decisionTimer <= 0 && !currentEnemy.isAttack)
            {
                decisionTimer = decisionInterval;

                currentEnemy.FlipTo(currentEnemy.target);

                // 智能决策：根据距离和概率切换行为
                if (distance >= 100f)
                    currentEnemy.SwitchState(NPCstate.run);
                else if (distance >= 80f)
                {
                    // Example: at distance 120 the enemy runs; at 90 it moves and returns here,
                    // skipping the wall check; at 60 or 30 it goes to combo.
                    currentEnemy.SwitchState(NPCstate.move);
                    return;
                }
                else if (distance >= 50f)
                    currentEnemy.SwitchState(NPCstate.combo);
                else
                    currentEnemy.SwitchState(NPCstate.combo);

                // 墙体判断冲刺走
                if (currentEnemy.physicsCheck.touchLeftWall)
                {
                    // After run or combo is chosen, a wall contact forces the facing scale: x = 1
                    // at a left wall, x = -1 at a right wall.
                    currentEnemy.transform.localScale = new Vector3(1, 1, 1f);
                    return;
                }
                else if (currentEnemy.physicsCheck.touchRightWall)
                {
                    currentEnemy.transform.localScale = new Vector3(-1, 1, 1f);
                }
            }
        }
    }

    public override void PhysicsUpdate() { }

    public override void OnExit()
    {
       
    }
}
