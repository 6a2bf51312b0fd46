/*
 * Runs a WuKong2 combo: wuKong2.SkillIndex returns an array of step numbers, and a coroutine on
 * the enemy plays one step at a time. Each step sets action flags, animation triggers and
 * sometimes an impulse along playerDir. The coroutine waits until every action flag is false
 * again, turns toward the target and moves on, switching to idle after the last step. LogicUpdate
 * and ShouldInterruptCombo end the combo on death, a lost target, a hit or a freeze, and CleanUp
 * clears the combo data, flags and movement bools.
 */
using System.Collections;
using UnityEngine;

public class EnemyComboState : BaseState
{
    private int[] combo;       // 当前执行的连招序列
    private int currentStep;   // 当前执行到第几步
    private Coroutine comboCoroutine; // 协程引用
    private bool isComboInterrupted;  // 连招是否被打断

    System.Random rand = new System.Random();

    public override void OnEnter(Enemy enemy)
    {
        currentEnemy = enemy;
        // Enemies that are not WuKong2, and dead ones, get no combo and no coroutine; currentEnemy
        // is still set so that LogicUpdate can run.
        if (currentEnemy is not WuKong2 wuKong2||currentEnemy.isDead)
        {
            return;
        }
        // 重置状态
        combo = wuKong2.SkillIndex(rand.Next(0, 14));
        currentStep = 0;
        isComboInterrupted = false;
        // Stops a coroutine left from an earlier entry before starting a new one, so two runs
        // never share currentStep.
        if (comboCoroutine != null){currentEnemy.StopCoroutine(comboCoroutine);}
        // playerDir is taken once here, so every impulse in the combo uses the direction at combo
        // start.
        InitializeComboLogic(currentEnemy);
        comboCoroutine = currentEnemy.StartCoroutine(ExecuteCombo());
    }

    public override void LogicUpdate()
    {
        if (currentEnemy == null) return;

        // 检查是否需要中断连招
        if (currentEnemy.target == null || currentEnemy.isDead || !currentEnemy.FoundPlayer())
        {
            currentEnemy.SwitchState(NPCstate.idle);
            return;
        }

        // Because ShouldInterruptCombo includes isFrozen, a freeze also leads to the hurt state;
        // isComboInterrupted keeps the switch from happening twice.
        if (currentEnemy.isHurt || ShouldInterruptCombo())
        {
            if (!isComboInterrupted)
            {
                isComboInterrupted = true;
                currentEnemy.SwitchState(NPCstate.hurt);  // 打断后切换到受伤状态
            }
        }
    }

    public override void OnExit()
    {
        // Stopping the coroutine here ends the combo whenever LogicUpdate switches state, even
        // while the coroutine is waiting.
        if (comboCoroutine != null)
        {
            currentEnemy.StopCoroutine(comboCoroutine);
        }
        CleanUp();
    }

    /// <summary>
    /// 核心协程 ：执行连招步骤
    /// </summary>
    private IEnumerator ExecuteCombo()
    {
        // combo is set in OnEnter before this coroutine starts; after CleanUp nulls it, yield
        // break exits before the loop reads it again.
        while (currentStep < combo.Length)
        {
            // 检查连招是否被打断
            if (ShouldInterruptCombo())
            {
                CleanUp();
                yield break;
            }

            ExecuteComboStep(combo[currentStep]); // 执行当前步骤

            // 等待动作完成（根据动画状态或时间）
            yield return new WaitUntil(()=>AllBoolFalse()||isComboInterrupted);
            // 处理动作完成后的播放
            if (isComboInterrupted)
            {
                CleanUp();
                yield break;
            }

            currentStep++; // 进入下一步
            // Turning happens only between steps, after the previous action's flags have all
            // cleared.
            currentEnemy.FlipTo(currentEnemy.target);
        }
        // 所有步骤完成
        currentEnemy.SwitchState(NPCstate.idle);
    }

    /// <summary>
    /// 所有可以用到的变量
    /// </summary>
    private Vector2 playerDir;
    
    /// <summary>
    /// 攻击方法
    /// </summary>
    /// <param name="step"></param>
    private void ExecuteComboStep(int step)
    {
        // Steps 1 to 4 and 15 are attacks that raise the (1,4) effect, and 1, 4 and 15 are also
        // heavy; step 5 is the spell; steps 6 to 11 are guard moves that raise (6,1); steps 12 to
        // 14 are evades. Any other number only logs a warning and sets no flag, so the wait that
        // follows ends as soon as no other action flag is set.
        switch (step)
        {
            case 1: // 攻击动作
                ProcessAttackCommon();
                // isHeavyAttack makes OnTakeDamage ignore hits during this step.
                currentEnemy.isHeavyAttack = true;
                currentEnemy.anim.SetTrigger("slash");
                break;
            case 2: // 攻击动作
                ProcessAttackCommon();
                currentEnemy.anim.SetTrigger("stand");
                break;
            case 3: // 攻击动作
                ProcessAttackCommon();
                currentEnemy.anim.SetTrigger("jab");
                break;
            case 4: // 攻击动作
                ProcessAttackCommon();
                currentEnemy.isHeavyAttack = true;
                currentEnemy.anim.SetTrigger("heavyAttack2");
                break;
            // 施法状态
            case 5: 
                // No attack flag is set here, so the wait lasts until isSpell goes false again.
                currentEnemy.isSpell = true;
                currentEnemy.anim.SetBool("isSpell", true);
                currentEnemy.anim.SetTrigger("solidStone");
                break;
            //格挡处理
            case 6:
                ProcessParryAttackCommon();
                currentEnemy.anim.SetTrigger("slashGuard1");
                // The sign picks the direction: -playerDir moves away from the target and
                // +playerDir toward it; steps 8, 10, 11 and 13 close in, while 6, 12 and 14 back
                // off.
                currentEnemy.rb.AddForce(-playerDir * currentEnemy.hurtForce, ForceMode2D.Impulse);
                break;
            case 7:
                ProcessParryAttackCommon();
                currentEnemy.anim.SetTrigger("standGuard1");
                break;
            case 8:
                ProcessParryAttackCommon();
                currentEnemy.anim.SetTrigger("jabGuard2");
                currentEnemy.rb.AddForce(playerDir * currentEnemy.appelForce, ForceMode2D.Impulse);
                break;
            case 9:
                ProcessParryAttackCommon();
                currentEnemy.anim.SetTrigger("slashGuard2");
                break;
            case 10:
                ProcessParryAttackCommon();
                currentEnemy.anim.SetTrigger("standGuard2");
                currentEnemy.rb.AddForce(playerDir * currentEnemy.appelForce, ForceMode2D.Impulse);
                break;
            case 11:
                ProcessParryAttackCommon();
                currentEnemy.anim.SetTrigger("normalSlash");
                currentEnemy.rb.AddForce(playerDir * currentEnemy.hurtForce, ForceMode2D.Impulse);
                break;
            //应对
            case 12:
                // isEvade likewise makes OnTakeDamage ignore hits until it clears.
                currentEnemy.isEvade = true;
                currentEnemy.enemyAudio.PlayAppelAudio();
                currentEnemy.anim.SetBool("isEvade",true);
                currentEnemy.anim.SetTrigger("appel");
                currentEnemy.rb.AddForce(-playerDir * currentEnemy.appelForce, ForceMode2D.Impulse);
                break;
            case 13:
                currentEnemy.isEvade = true;
                currentEnemy.enemyAudio.PlayDodgeAudio();
                currentEnemy.anim.SetBool("isEvade",true);
                currentEnemy.anim.SetTrigger("evadeFront");
                currentEnemy.rb.AddForce(playerDir * currentEnemy.evadeForce, ForceMode2D.Impulse);
                break;
            case 14:
                currentEnemy.isEvade = true;
                currentEnemy.enemyAudio.PlayDodgeAudio();
                currentEnemy.anim.SetBool("isEvade",true);
                currentEnemy.anim.SetTrigger("evadeBack");
                currentEnemy.rb.AddForce(-playerDir * currentEnemy.evadeForce, ForceMode2D.Impulse);
                break;
            //重击
            case 15:
                ProcessAttackCommon();
                currentEnemy.isHeavyAttack = true;
                currentEnemy.anim.SetTrigger("heavyAttack3");
                break;
            default:
                Debug.LogWarning($"未知的连招步骤: {step}");
                break;
        }
    }
    
    /// <summary>
    /// 连招打断条件
    /// </summary>
    /// <returns></returns>
    private bool ShouldInterruptCombo()
    {
        // Because FoundPlayer is included, losing the cast hit ends the combo as well as
        // getting hurt.
        return currentEnemy.isDead || currentEnemy.isHurt || !currentEnemy.FoundPlayer()||currentEnemy.isFrozen;
    }

    private void CleanUp()
    {
        // Nulling combo and zeroing currentStep leaves nothing for a later run to resume.
        // ResetAllBools leaves isHurt alone, so the hurt path still sees it.
        combo = null;
        currentStep = 0;
        ResetAllBools();
        ResetAnimatorStates();
    }
        
    private void InitializeComboLogic(Enemy enemy)
    {
        // Without a target, playerDir keeps its value from the previous combo, or zero on the
        // first.
        if (enemy.target == null) return;
        // Normalized 3D difference. Including z changes the direction slightly when the z values
        // differ.
        playerDir = (enemy.target.transform.position - enemy.transform.position).normalized;
    }

    private void ProcessAttackCommon()
    {
        // Sets the flag that the WaitUntil in ExecuteCombo waits on; the step lasts until isAttack
        // is cleared again, for example by AttackFinish.
        currentEnemy.isAttack = true;
        currentEnemy.anim.SetBool("isAttack", true);
        //多重效果事件
        currentEnemy.multiAttackEffect?.Invoke(1,4);
    }

    private void ProcessParryAttackCommon()
    {
        // Same as ProcessAttackCommon, but raises the (6,1) effect that the guard moves use.
        currentEnemy.isAttack = true;
        currentEnemy.anim.SetBool("isAttack", true);
        //多重效果事件
        currentEnemy.multiAttackEffect?.Invoke(6,1);
    }

    private bool AllBoolFalse()
    {
        // Serves as the WaitUntil predicate, so it is checked every frame. isHurt and isFrozen
        // also hold the wait. On success it also clears the attack, spell and evade animator bools
        // before the next step sets them again.
        bool state = !currentEnemy.isEvade && !currentEnemy.isSpell && !currentEnemy.isAttack && !currentEnemy.isHeavyAttack
                     && !currentEnemy.isFrozen && !currentEnemy.isHurt;
        if (state)
        {
            currentEnemy.anim.SetBool("isAttack",false);
            currentEnemy.anim.SetBool("isSpell",false);
            currentEnemy.anim.SetBool("isEvade",false);
        }
        return state;

    }
    /// <summary>
    /// 重置状态
    /// </summary>
    private void ResetAllBools()
    {
        currentEnemy.isHeavyAttack = false;
        currentEnemy.isEvade = false;
        currentEnemy.isAttack = false;
        currentEnemy.isSpell = false;
    }

    private void ResetAnimatorStates()
    {
        // Clears the walk and run bools so movement animations do not carry over into the next
        // state.
        currentEnemy.anim.SetBool("walkFront", false);
        currentEnemy.anim.SetBool("walkBack", false);
        currentEnemy.anim.SetBool("runFront", false);
        currentEnemy.anim.SetBool("runBack", false);
    }

    public override void PhysicsUpdate() { }
}
