/*
 * Plays one randomly chosen guard move. Entry stops the enemy, marks it as attacking and clears
 * pending attack and evade triggers so they do not fire over the guard. It then picks one of six
 * guard animations, applies an impulse along the facing direction or schedules a collider change,
 * and raises the (6,1) effect. LogicUpdate goes to hurt when hit and to idle once isAttack clears;
 * OnExit clears isPlayerAttack.
 */
using System.Collections;
using UnityEngine;

public class EnemyParryState : BaseState
{
    System.Random rand = new System.Random();
    public override void OnEnter(Enemy enemy)
    {
        currentEnemy = enemy;
        Debug.Log("进入parry状态");
        currentEnemy.currentSpeed = 0;
        currentEnemy.rb.velocity = Vector2.zero;
        currentEnemy.isAttack = true;
        currentEnemy.anim.SetBool("isAttack", true);
        // Forward and back follow faceDir, not the target's position: faceDir 1 gives forward
        // (1,0) and back (-1,0).
        Vector2 forwardVector = new Vector2(currentEnemy.faceDir,0);
        Vector2 backVector = new Vector2(-currentEnemy.faceDir,0);
        currentEnemy.anim.ResetTrigger("slash");
        currentEnemy.anim.ResetTrigger("stand");
        currentEnemy.anim.ResetTrigger("jab");
        currentEnemy.anim.ResetTrigger("normalSlash");
        currentEnemy.anim.ResetTrigger("evadeFront");
        currentEnemy.anim.ResetTrigger("evadeBack");
        // Next(0,6) yields 0 to 5. jabGuard2 is reachable through both 2 (pushed forward) and 5
        // (pushed back), and case 3 moves the collider instead of applying force.
        switch (rand.Next(0, 6))
        {
            //slashGuard1 backVector
            case 0:
                currentEnemy.anim.SetTrigger("slashGuard1");
                // Case 0 uses hurtForce; the other pushes use appelForce.
                currentEnemy.rb.AddForce(backVector * currentEnemy.hurtForce, ForceMode2D.Impulse);
                currentEnemy.multiAttackEffect?.Invoke(6,1);
                break;
            case 1:
                currentEnemy.anim.SetTrigger("standGuard1");
                currentEnemy.rb.AddForce(forwardVector * currentEnemy.appelForce, ForceMode2D.Impulse);
                currentEnemy.multiAttackEffect?.Invoke(6,1);
                break;
            case 2:
                currentEnemy.anim.SetTrigger("jabGuard2");
                currentEnemy.rb.AddForce(forwardVector * currentEnemy.appelForce, ForceMode2D.Impulse);
                currentEnemy.multiAttackEffect?.Invoke(6,1);
                break;
            case 3:
                currentEnemy.anim.SetTrigger("slashGuard2");
                currentEnemy.StartCoroutine(WaitChangeColl());
                currentEnemy.multiAttackEffect?.Invoke(6,1);
                break;
            case 4:
                currentEnemy.anim.SetTrigger("standGuard2");
                currentEnemy.rb.AddForce(backVector * currentEnemy.appelForce, ForceMode2D.Impulse);
                currentEnemy.multiAttackEffect?.Invoke(6,1);
                break;
            case 5:
                currentEnemy.anim.SetTrigger("jabGuard2");
                currentEnemy.rb.AddForce(backVector * currentEnemy.appelForce, ForceMode2D.Impulse);
                currentEnemy.multiAttackEffect?.Invoke(6,1);
                break;
        }
    }

    public override void LogicUpdate()
    {
        currentEnemy.anim.SetBool("isGround", currentEnemy.physicsCheck.isGround);
        if (currentEnemy.isHurt)
        {
            currentEnemy.SwitchState(NPCstate.hurt);
        }else if (!currentEnemy.isAttack)
        {
            currentEnemy.SwitchState(NPCstate.idle);
        }
    }

    IEnumerator WaitChangeColl()
    {
        // Real-time wait of 0.1 s, shorter than the attack state's 0.3 s for the same offset
        // change.
        yield return new WaitForSecondsRealtime(0.1f);
        currentEnemy.boxColl.offset = new Vector2(-1, 35);
    }

    public override void PhysicsUpdate()
    {
    }

    public override void OnExit()
    {
        currentEnemy.isPlayerAttack = false;
    }
}
