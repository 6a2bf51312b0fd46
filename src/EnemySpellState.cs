/*
 * Holds the enemy still while it casts. Entry sets isSpell, the isSpell animator bool and the
 * solidStone trigger. LogicUpdate zeroes velocity every frame until isSpell is cleared, then
 * returns to idle.
 */
using UnityEngine;

public class EnemySpellState : BaseState
{
    public override void OnEnter(Enemy enemy)
    {
        currentEnemy = enemy;
        currentEnemy.currentSpeed = 0;
        currentEnemy.rb.velocity = Vector2.zero;
        currentEnemy.isSpell = true;
        currentEnemy.anim.SetBool("isSpell",true);
        currentEnemy.anim.SetTrigger("solidStone");
    }

    public override void LogicUpdate()
    {
        currentEnemy.anim.SetBool("isGround", currentEnemy.physicsCheck.isGround);
        if (!currentEnemy.isSpell)
        {
            currentEnemy.SwitchState(NPCstate.idle);
        }
        // Runs after the check, so velocity is also zeroed in the frame that switches to idle.
        currentEnemy.rb.velocity = Vector2.zero;
    }

    public override void PhysicsUpdate()
    {
    }

    public override void OnExit()
    {
    }
}
