/*
 * Plays one randomly chosen attack while holding the enemy still. OnEnter marks the enemy as
 * attacking and heavy, fires slash, stand or jab and raises the (1,4) effect. LogicUpdate returns
 * to idle once isAttack clears or the box cast loses the player, goes to hurt when hit, and evades
 * when the player attacks during a non-heavy attack. OnExit clears the attack and player-attack
 * flags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyAttackState : BaseState
{
    System.Random rand = new System.Random();
    public override void OnEnter(Enemy enemy)
    {
        currentEnemy = enemy;
        currentEnemy.currentSpeed = 0;
        currentEnemy.rb.velocity = Vector2.zero;
        currentEnemy.isAttack = true;
        currentEnemy.anim.SetBool("isAttack", currentEnemy.isAttack);
        // With no target, or while dead or evading, only the attacking flags are set: no trigger
        // fires and isHeavyAttack stays false.
        if (currentEnemy.target == null|| currentEnemy.isDead || currentEnemy.isEvade)
        {
            return;
        }


        currentEnemy.isHeavyAttack = true;
        // Next(1,4) returns 1, 2 or 3 because the upper bound is exclusive; slash and stand also
        // start the collider-offset coroutine.
        switch (rand.Next(1,4))
        {
            case 1:
                currentEnemy.anim.SetTrigger("slash");
                currentEnemy.StartCoroutine(WaitChangeColl());
                currentEnemy.multiAttackEffect?.Invoke(1,4);
                break;
            case 2:
                currentEnemy.anim.SetTrigger("stand");
                currentEnemy.multiAttackEffect?.Invoke(1,4);
                currentEnemy.StartCoroutine(WaitChangeColl());
                break;
            case 3:
                currentEnemy.anim.SetTrigger("jab");
                currentEnemy.multiAttackEffect?.Invoke(1, 4);
                break;
        }

    }

    IEnumerator WaitChangeColl()
    {
        // Real-time wait, so the offset changes 0.3 s after the attack starts whatever the time
        // scale.
        yield return new WaitForSecondsRealtime(0.3f);
        currentEnemy.boxColl.offset = new Vector2(-1, 35);
    }

    public override void LogicUpdate()
    {
        currentEnemy.anim.SetBool("isGround", currentEnemy.physicsCheck.isGround);
        // Velocity is zeroed every frame, so outside impulses do not move the enemy while it stays
        // in this state.
        currentEnemy.rb.velocity = Vector2.zero;
        if (!currentEnemy.isAttack || !currentEnemy.FoundPlayer())
        {
            currentEnemy.SwitchState(NPCstate.idle);
        }else if (currentEnemy.isHurt)
        {
            currentEnemy.SwitchState(NPCstate.hurt);
        }else if (currentEnemy.isPlayerAttack&&!currentEnemy.isHeavyAttack)
        {
            currentEnemy.SwitchState(NPCstate.evade);
        }
    }


    public override void PhysicsUpdate()
    {
    }

    public override void OnExit()
    {
        currentEnemy.anim.SetBool("isAttack",false);
        currentEnemy.isAttack = false;
        currentEnemy.isHeavyAttack = false;
        currentEnemy.isPlayerAttack = false;
    }
}
