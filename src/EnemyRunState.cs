/*
 * Chase state for an Enemy. On entry it sets run speed and the forward run animation. Then, every
 * 0.3 s of game time, it turns toward the target and drops to the move state once within 100
 * units. Losing sight of the player returns it to idle at once, and being hurt switches to hurt.
 * PhysicsUpdate drives horizontal velocity toward or away from the target.
 */
using System;
using UnityEngine;

public class EnemyRunState : BaseState
{
    private float decisionTimer;
    private float decisionInterval = 0.3f; // 每0.3秒决策一次
    private System.Random rand = new System.Random();
    public override void OnEnter(Enemy enemy)
    {
        currentEnemy = enemy;

        currentEnemy.rb.velocity = Vector2.zero;
        currentEnemy.currentSpeed = currentEnemy.runSpeed;

        // front true with back false selects the toward-target branch in PhysicsUpdate.
        currentEnemy.front = true;
        currentEnemy.back = false;

        currentEnemy.anim.SetBool("walkFront", true);
        currentEnemy.anim.SetBool("walkBack", false);
        currentEnemy.anim.SetBool("runFront", true);
        currentEnemy.anim.SetBool("runBack", false);

        decisionTimer = decisionInterval;

        // 敌人死亡时执行
        if (currentEnemy.isDead)
        {
            // This only sets the animator's isDead flag; the state keeps running normally
            // afterwards.
            currentEnemy.anim.SetBool("isDead", true);
        }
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

        if (currentEnemy.FoundPlayer())
        {
            if (currentEnemy.isFrozen)
            {
                return;
            }

            if (currentEnemy.target == null)
            {
                return;
            }

            float distance = Vector2.Distance(currentEnemy.transform.position, currentEnemy.target.transform.position);
            decisionTimer -= Time.deltaTime;
            // The first check comes 0.3 s after entry. At distance 100 or less the enemy switches
            // to move; farther away it keeps running.
            if (decisionTimer <= 0)
            {
                decisionTimer = decisionInterval;

                currentEnemy.FlipTo(currentEnemy.target);

                
                // 智能决策：根据距离和概率切换行为
                if (distance <= 100f )
                    currentEnemy.SwitchState(NPCstate.move);

                // 墙体判断冲刺走
                if (currentEnemy.physicsCheck.touchLeftWall)
                {
                    // A wall contact forces the facing scale after the decision: x = 1 at a left
                    // wall, x = -1 at a right wall.
                    currentEnemy.transform.localScale = new Vector3(1, 1, 1f);
                    return;
                }
                else if (currentEnemy.physicsCheck.touchRightWall)
                {
                    currentEnemy.transform.localScale = new Vector3(-1, 1, 1f);
                }
            }
        }
        else
        {
            // 未发现玩家
            currentEnemy.SwitchState(NPCstate.idle);
        }
    }

    public override void PhysicsUpdate()
    {
        // 确保目标存在
        if (currentEnemy.target == null)
            return;

        // 计算朝向目标的归一化方向向量
        Vector2 direction = (currentEnemy.target.transform.position - currentEnemy.transform.position).normalized;

        if (CanMove())
        {
            // 检查是否找到玩家
            if (currentEnemy.FoundPlayer())
            {
                // 当敌人面向前但不是背对时，朝前方追踪玩家
                if (currentEnemy.front && !currentEnemy.back)
                {
                    // direction is normalised over both axes, so only its x share sets speed. With
                    // the target 45 degrees off, direction.x ≈ 0.707 and the enemy runs at about
                    // 71% of currentSpeed. Vertical velocity is kept as it is.
                    currentEnemy.rb.velocity = new Vector2(currentEnemy.currentSpeed * direction.x, currentEnemy.rb.velocity.y);
                }
                // 当敌人背对但不是面向时，反向移动（远离玩家）
                else if (!currentEnemy.front && currentEnemy.back)
                {
                    // Negating the speed moves the enemy away from the target at the same rate.
                    currentEnemy.rb.velocity = new Vector2(-currentEnemy.currentSpeed * direction.x, currentEnemy.rb.velocity.y);
                }
            }
        }
    }

    public override void OnExit() 
    {
        
    }
    private bool CanMove()
    {
        // While any of these flags is set, PhysicsUpdate writes no velocity, so the body keeps
        // whatever velocity it already has.
        return !currentEnemy.isHurt &&
               !currentEnemy.isEvade &&
               !currentEnemy.isDead &&
               !currentEnemy.isAttack &&
               !currentEnemy.isHeavyAttack &&
               !currentEnemy.isFrozen &&
               !currentEnemy.isSpell;
    }
}
