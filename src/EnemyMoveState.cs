/*
 * Walks the enemy relative to the target. Every 0.3 s LogicUpdate turns toward the target and
 * chooses by distance: back off within 50 units, go idle between 50 and 80, walk forward between
 * 80 and 100, and switch to run beyond 100. The choice is stored in the front and back flags,
 * which PhysicsUpdate turns into horizontal velocity on each physics step. A hit, losing the box
 * cast or a freeze switches state.
 */
using UnityEngine;

public class EnemyMoveState : BaseState
{
    System.Random rand = new System.Random();

    /// <summary>
    /// 决策间隔
    /// </summary>
    float decisionInterval = 0.3f;

    /// <summary>
    /// 决策器
    /// </summary>
    float decisionTimer;

    /// <summary>
    /// Resets the decision timer to the full interval, so the first turn and distance decision
    /// comes 0.3 s after entry.
    /// </summary>
    public override void OnEnter(Enemy enemy)
    {
        currentEnemy = enemy;
        currentEnemy.rb.velocity = Vector2.zero;
        // Entry keeps the previous front/back choice and only refreshes the animator bools for it;
        // with both or neither set, the bools stay as they were.
        currentEnemy.currentSpeed = currentEnemy.walkSpeed;

        //两个bool标记面向攻击目标
        //朝前走
        if (currentEnemy.front && !currentEnemy.back)
        {
            currentEnemy.front = true;
            currentEnemy.back = false;
            currentEnemy.anim.SetBool("walkFront", true);
            currentEnemy.anim.SetBool("walkBack", false);
            currentEnemy.anim.SetBool("runFront", false);
            currentEnemy.anim.SetBool("runBack", false);
        } //朝后走
        else if (!currentEnemy.front && currentEnemy.back)
        {
            currentEnemy.front = false;
            currentEnemy.back = true;
            currentEnemy.anim.SetBool("walkBack", true);
            currentEnemy.anim.SetBool("walkFront", false);
            currentEnemy.anim.SetBool("runFront", false);
            currentEnemy.anim.SetBool("runBack", false);
        }

        // 初始化决策计时器
        decisionTimer = decisionInterval;

        // Only sets the animator's isDead bool; the flag itself is already true.
        if (currentEnemy.isDead)
        {
            currentEnemy.isDead = true;
            currentEnemy.anim.SetBool("isDead", true);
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



        // Being frozen counts as not seeing the player, so a frozen enemy goes to idle.
        if (currentEnemy.FoundPlayer() && currentEnemy.isFrozen == false)
        {
            if (currentEnemy.target == null)
                return;

            // While casting a spell the state neither decides nor turns, and the timer pauses.
            if (currentEnemy.isSpell)
            {
                return;
            }
            // Vector2.Distance uses only x and y, because the Vector3 positions are converted by
            // dropping z.
            float playerEnemyDistance = Vector2.Distance(currentEnemy.transform.position, currentEnemy.target.transform.position);

            // 决策计时器
            decisionTimer -= Time.deltaTime;
            // At 60 fps, with frames of about 0.0167 s, a decision comes roughly every 18 frames.
            if (decisionTimer <= 0f)
            {
                decisionTimer = decisionInterval; // 重置计时器

                // 转向玩家
                currentEnemy.FlipTo(currentEnemy.target);


                // The ranges meet without gaps: exactly 50 backs off, exactly 80 goes idle and
                // exactly 100 walks forward.
                if (playerEnemyDistance <= 50 && playerEnemyDistance >= 0) // 过近，后退
                {
                    currentEnemy.front = false;
                    currentEnemy.back = true;
                    currentEnemy.anim.SetBool("walkBack", true);
                    currentEnemy.anim.SetBool("walkFront", false);
                    currentEnemy.anim.SetBool("runFront", false);
                    currentEnemy.anim.SetBool("runBack", false);
                }
                else if (playerEnemyDistance <= 80 && playerEnemyDistance >50) // 适中，尝试攻击
                {
                    // SwitchState runs idle's OnEnter at once, but the wall check below still runs
                    // in this call.
                    currentEnemy.SwitchState(NPCstate.idle);
                }
                else if (playerEnemyDistance <= 100&&playerEnemyDistance>80) // 较远，前进
                {
                    currentEnemy.front = true;
                    currentEnemy.back = false;
                    currentEnemy.anim.SetBool("walkFront", true);
                    currentEnemy.anim.SetBool("walkBack", false);
                    currentEnemy.anim.SetBool("runFront", false);
                    currentEnemy.anim.SetBool("runBack", false);
                }
                else if (playerEnemyDistance >100)
                {
                    currentEnemy.SwitchState(NPCstate.run);
                }

                // 撞墙检测
                if (currentEnemy.physicsCheck.touchLeftWall)
                {
                    currentEnemy.transform.localScale = new Vector3(1, 1, 1);
                }else if (currentEnemy.physicsCheck.touchRightWall)
                {
                    currentEnemy.transform.localScale = new Vector3(-1, 1, 1);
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
        if (currentEnemy.target == null)
            return;

        //用于判断 具体来说 Cinemachine 会在物理更新后立即应用相机的变换。因此，如果你在 MonoBehaviour.Update 中查找玩家的位置，你会得到与物理更新时玩家位置不一致的坐标，
        //这会导致玩家角色的运动看起来比较颠簸。
        //正常 ,玩家定位位置信息
        Vector2 playerPos = (currentEnemy.target.transform.position - currentEnemy.transform.position).normalized;

        // playerPos.x is the x part of the unit offset, so speed drops as the target gets higher
        // or lower: an offset of (30,40) gives 0.6 × currentSpeed toward it when walking front.
        if (CanMove())
        {
            if (currentEnemy.FoundPlayer())
            {
                if (currentEnemy.front && !currentEnemy.back)
                {
                    currentEnemy.rb.velocity = new Vector2(currentEnemy.currentSpeed * playerPos.x, currentEnemy.rb.velocity.y);
                }else if (!currentEnemy.front && currentEnemy.back)
                {
                    // Backing off negates the same term, moving away from the target; y velocity
                    // is kept so vertical motion from gravity or jumps continues.
                    currentEnemy.rb.velocity = new Vector2(-currentEnemy.currentSpeed * playerPos.x, currentEnemy.rb.velocity.y);
                }
            }
        }
    }

    public override void OnExit()
    {
    }

    private bool CanMove()
    {
        // When this is false, velocity is left as it is rather than zeroed.
        return !currentEnemy.isHurt && !currentEnemy.isDead && !currentEnemy.isAttack&&!currentEnemy.isFrozen;
    }
}
