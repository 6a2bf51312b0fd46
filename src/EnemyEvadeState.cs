/*
 * Holds the enemy in place for an evade. Entry stops movement and the walk and run animations and
 * sets isEvade. With a target, it also starts the evade animation and refreshes the
 * invulnerability counter in Data. LogicUpdate leaves for hurt if hit, or turns to the target and
 * returns to idle once isEvade clears. OnExit clears the evade and player-attack flags.
 */
using UnityEngine;

public class EnemyEvadeState : BaseState
{
    private System.Random rand = new System.Random();
    public override void OnEnter(Enemy enemy)
    {
        currentEnemy = enemy;
        // Entering while hurt switches straight on to idle from inside OnEnter.
        if (currentEnemy.isHurt)
        {
            currentEnemy.SwitchState(NPCstate.idle);
        }
        else
        {
            currentEnemy.isEvade = true;
            currentEnemy.currentSpeed = 0;
            currentEnemy.rb.velocity = Vector2.zero;
            currentEnemy.anim.SetBool("walkFront", false);
            currentEnemy.anim.SetBool("walkBack", false);
            currentEnemy.anim.SetBool("runFront", false);
            currentEnemy.anim.SetBool("runBack", false);
            currentEnemy.anim.SetBool("isAttack",false);

            if (currentEnemy.target == null|| currentEnemy.isHurt)
                return;
            // 根据玩家位置决定闪避动画
            currentEnemy.anim.SetBool("isEvade", true);

            // 设置无敌状态
            currentEnemy.data.invulnerableCounter = currentEnemy.data.invulnerableDuration;
            // Setting the counter to the full duration restarts the invulnerability window on each
            // evade.
            currentEnemy.data.invulnerable = true;
        }
    }

    public override void LogicUpdate()
    {
        currentEnemy.anim.SetBool("isGround", currentEnemy.physicsCheck.isGround);
        if (currentEnemy.isHurt)
        {
            currentEnemy.SwitchState(NPCstate.hurt);
            return;
        }

        if (!currentEnemy.isEvade)
        {
            currentEnemy.anim.SetBool("isEvade",false);
            // Faces the target before leaving, so idle starts turned toward it.
            currentEnemy.FlipTo(currentEnemy.target);
            currentEnemy.SwitchState(NPCstate.idle);
        }
    }

    public override void PhysicsUpdate()
    {
    }
    

    public override void OnExit()
    {
        currentEnemy.rb.velocity = Vector2.zero;
        currentEnemy.isEvade = false;
        currentEnemy.isPlayerAttack = false;
    }

}
