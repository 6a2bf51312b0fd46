/*
 * Drives one enemy through a state machine. The BaseState fields hold one state object per
 * NPCstate. currentState receives OnEnter, LogicUpdate, PhysicsUpdate and OnExit from Unity's
 * OnEnable, Update, FixedUpdate and OnDisable, and the states call SwitchState to hand over
 * control. The public flags (isHurt, isAttack, isEvade, isHeavyAttack, isSpell, isPlayerAttack)
 * are state shared by the states, the coroutines here and public methods such as AttackFinish.
 * Hits arrive through OnTakeDamage or BeKnockOut, which force the hurt state and raise effect and
 * camera events unless a heavy attack is in progress (for OnTakeDamage, also an evade or a
 * freeze).
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;


public class Enemy : MonoBehaviour
{
    #region 组件引用

    /// <summary>
    /// Filled in Awake from components on the same GameObject; any of them stays null if its
    /// component is absent.
    /// </summary>
    [HideInInspector] public Rigidbody2D rb;
    [HideInInspector] public Data data;
    [HideInInspector] public Animator anim;
    [HideInInspector] public PhysicsCheck physicsCheck;
    [HideInInspector] public BoxCollider2D boxColl;
    [HideInInspector] public EnemyAudio enemyAudio;

    [Header("目标玩家")]
    public Transform target;
    /// <summary>
    /// Read only in OnTakeDamage to tell whether the hit was a heavy one; a null player counts as a
    /// normal hit.
    /// </summary>
    public Character player;

    #endregion

    #region 变量引用
    [Header("基本参数")]
    public float walkSpeed;
    public float runSpeed;
    /// <summary>
    /// Written by the states: walkSpeed when entering move, 0 when entering attack, evade, parry or
    /// spell; move's PhysicsUpdate multiplies it by the direction.
    /// </summary>
    public float currentSpeed;
    /// <summary>
    /// Refreshed from the truncated localScale.x each Update, so it is 1 or -1 only while the x
    /// scale is exactly ±1 (a scale of 0.5 would give 0); FoundPlayer and the parry state use it as
    /// the facing direction.
    /// </summary>
    public int faceDir;
    public float hurtForce;
    public float evadeForce;
    public float appelForce;
    public float jumpForce;
    public int combo;


    private Transform attacker;

    [Header("状态")]
    public bool front;
    public bool back;
    public bool isHurt;
    public bool isDead;
    public bool isAttack;
    public bool isHeavyAttack;
    /// <summary>
    /// Overwritten from data.isFrozen at the start of every Update, so any other write lasts at
    /// most one frame.
    /// </summary>
    public bool isFrozen;
    public bool isEvade;
    public bool isSpell;
    /// <summary>
    /// Cleared by IsPlayerAttack (at once for index 99, otherwise after a real-time delay) and by
    /// OnExit of the attack, evade and parry states; the attack state evades while it is set during
    /// a non-heavy attack.
    /// </summary>
    public bool isPlayerAttack;
    public bool trainingMode;

    [Header("检测")]
    public Vector2 centerOffset;
    public Vector2 checkSize;
    public float checkDistance;
    public LayerMask attackLayer;

    [Header("事件")]
    public UnityEvent<int,int> multiAttackEffect;
    /// <summary>
    /// Receives 1 from CameraZoomIn and 2 from CameraZoomOut.
    /// </summary>
    public UnityEvent<int> cameraSizeChange;
    [Header("事件监听")]
    public VoidEvent cameraShakeEvent;

    #endregion

    #region 状态机

    [HideInInspector] protected BaseState moveState;
    [HideInInspector] protected BaseState comboState;
    [HideInInspector] protected BaseState attackState;
    [HideInInspector] protected BaseState evadeState;
    [HideInInspector] protected BaseState runState;
    [HideInInspector] protected BaseState hurtState;
    [HideInInspector] protected BaseState idleState;
    [HideInInspector] protected BaseState parryState;
    [HideInInspector] protected BaseState spellState;

    /// <summary>
    /// The active state; every lifecycle method and SwitchState call into it without a null check,
    /// so it must be set from OnEnable on.
    /// </summary>
    private BaseState currentState;

    #endregion
    /// <summary>
    /// The state fields are not assigned in this class, and Unity runs Awake before OnEnable, so
    /// idleState has to be set by the time OnEnable reads it, for example in an override of this
    /// method.
    /// </summary>
    protected virtual void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();
        physicsCheck = GetComponent<PhysicsCheck>();
        data = GetComponent<Data>();
        boxColl = GetComponent<BoxCollider2D>();
        enemyAudio = GetComponent<EnemyAudio>();
    }

    private void OnEnable()
    {
        // Runs again on every re-enable, so the enemy restarts in idle each time.
        currentState = idleState;
        currentState.OnEnter(this);
    }

    private void Update()
    {
        faceDir = (int)transform.localScale.x;
        //检测受击
        isFrozen = data.isFrozen;
        // On each frame that this holds, the action flags are cleared and a new OnHurt coroutine
        // starts; the first of them clears isHurt 0.6 s later, which stops the repetition.
        if (!isFrozen&&isHurt)
        {
            isSpell = false;
            isEvade = false;
            isAttack = false;
            isHeavyAttack = false;
            StartCoroutine(OnHurt());
        }
        // Runs after the hurt check, so the state sees the cleared action flags in the same frame.
        currentState.LogicUpdate();
    }

    private void FixedUpdate()
    {
        currentState.PhysicsUpdate();
    }

    private void OnDisable()
    {
        // Pairs with OnEnable so that the state's exit cleanup runs when the component is
        // disabled.
        currentState.OnExit();
    }

    /// <summary>
    /// 敌对进行转身 
    /// </summary>
    /// <param name="target">攻击目标</param>
    public void FlipTo(Transform target)
    {
        //判断攻击目标方位 ，进行反转 
        if (target != null && (isHurt == false && !isDead))
        {
            // Reached only with a target while not hurt and not dead; an equal x falls through
            // both branches and keeps the current facing.
            if (target.position.x > transform.position.x)
            {
                faceDir = 1;
                transform.localScale = new Vector3(1, 1, 1);
            }
            else if (target.position.x < transform.position.x)
            {
                faceDir = -1;
                transform.localScale = new Vector3(-1, 1, 1);
            }
        }
    }

    /// <summary>
    /// 检测是否目标物体
    /// </summary>
    /// <returns>
    /// true:有目标物体，false:没有目标物体
    /// </returns>
    public bool FoundPlayer()
    {
        // Casts a checkSize box from centerOffset in the facing direction, up to checkDistance, and
        // hits only attackLayer.
        return Physics2D.BoxCast(transform.position + (Vector3)centerOffset, checkSize, 0, new Vector2(faceDir, 0), checkDistance, attackLayer);
    }

    /// <summary>
    /// 切换状态
    /// </summary>
    public void SwitchState(NPCstate state)
    {
        // Maps the enum to its state object; a value not listed yields null.
        var newState = state switch
        {
            NPCstate.move => moveState,
            NPCstate.combo => comboState,
            NPCstate.attack=>attackState,
            NPCstate.evade=>evadeState,
            NPCstate.run=>runState,
            NPCstate.hurt=>hurtState,
            NPCstate.idle=>idleState,
            NPCstate.parry=>parryState,
            NPCstate.spell=>spellState,
            _ => null
        };
        // Exit comes before enter so the old state clears its flags before the new one reads them;
        // for example, attack's OnExit clears isHeavyAttack before hurt's OnEnter tests it.
        currentState.OnExit();
        currentState = newState;
        currentState.OnEnter(this);
    }

    /// <summary>
    /// 怪物受到攻击
    /// </summary>
    /// <param name="attackTrans"></param>
    public void OnTakeDamage(Transform attackTrans)
    {
        attacker = attackTrans;

        // Turns to face the attacker even when the hit is then ignored; an attacker at the same x
        // leaves the facing as it is.
        if (attackTrans.position.x - transform.position.x > 0)
        {
            transform.localScale = new Vector3(1, 1, 1);
        }

        if (attackTrans.position.x - transform.position.x < 0)
        {
            transform.localScale = new Vector3(-1, 1, 1);
        }

        //重攻击 闪避 无法被击中进行弹开
        if (isHeavyAttack || isEvade)
        {
            // Heavy attacks and evades shrug the hit off: motion stops, and no flag, state or
            // event changes.
            rb.velocity = Vector2.zero;
            return;
        }

        // While frozen nothing further happens; isFrozen is the value copied in the last Update.
        if (!isFrozen)
        {
            isHurt = true;
            //切换状态 如果仍然是同一个状态的话，会出现状态内攻击效果重复触发，出现防御效果。
            multiAttackEffect.Invoke(99,5);
            // With no player assigned, the hit counts as not heavy.
            if (player != null && player.isHeavyAttack)
            {
                cameraShakeEvent.HeavyAttackRaisedEvent();
            }
            // Exactly one camera reaction runs: a shake for a heavy player hit, a zoom out
            // otherwise.
            if (player == null || !player.isHeavyAttack)
            {
                CameraZoomOut();
            }
            // Resets the Animator before the hurt state fires its trigger, so the hurt animation
            // does not blend from the interrupted one.
            anim.Rebind();
            // Switches by hand with the same exit-then-enter order as SwitchState; isHeavyAttack
            // is already false here, so hurt's OnEnter does not return early.
            currentState.OnExit();
            currentState = hurtState;
            currentState.OnEnter(this);
            // Knockback along x only, away from the attacker: attacker at x=10 and enemy at x=4
            // give dir (-1,0), an impulse of -hurtForce; an equal x gives a zero vector and no
            // push.
            Vector2 dir = new Vector2(transform.position.x - attackTrans.position.x, 0).normalized;
            rb.AddForce(dir * hurtForce, ForceMode2D.Impulse);
            StartCoroutine(OnHurt());
        }
    }

    public void IsPlayerAttack(int index, int ballCount)
    {
        // Index 99 clears the flag at once; otherwise it clears after 1.2 s when ballCount is 2 or
        // more and after 0.2 s when it is less, so (1,4) waits 1.2 s and (6,1) waits 0.2 s.
        if (index == 99)
        {
            isPlayerAttack = false;
        }
        else if (ballCount >= 2)
        {
            StartCoroutine(WaitPlayerAttack(1.2f));
        }
        else
        {
            StartCoroutine(WaitPlayerAttack(0.2f));
        }
    }

    /// <summary>
    /// NPC等待被判定攻击
    /// </summary>
    /// <param name="waitAttackSec">等待时间</param>
    /// <returns></returns>
    IEnumerator WaitPlayerAttack(float waitAttackSec)
    {
        // Real-time wait, so it runs out on schedule even while Time.timeScale is slowed or 0.
        yield return new WaitForSecondsRealtime(waitAttackSec);
        isPlayerAttack = false;
    }


    /// <summary>
    /// NPC被开摄像机镜头
    /// </summary>
    public void CameraZoomIn()
    {
        cameraSizeChange.Invoke(1);
    }

    /// <summary>
    /// NPC 关闭镜头
    /// </summary>
    public void CameraZoomOut()
    {
        cameraSizeChange.Invoke(2);
    }

    /// <summary>
    /// NPC被击飞
    /// </summary>
    public void BeKnockOut()
    {
        // Only a heavy attack blocks a knock-out; unlike OnTakeDamage, evading or being frozen
        // does not, and no force or camera event is applied.
        if (isHeavyAttack)
        {
            return;
        }
        multiAttackEffect.Invoke(99, 5);
        anim.Rebind();
        currentState.OnExit();
        currentState = hurtState;
        currentState.OnEnter(this);
    }

    /// <summary>
    /// NPC被攻击等待函数
    /// </summary>
    /// <returns></returns>
    IEnumerator OnHurt()
    {
        // Scaled time, unlike WaitPlayerAttack, so slow motion lengthens the hurt window.
        yield return new WaitForSeconds(0.6f);
        isHurt = false;
    }

    /// <summary>
    /// 怪物死亡
    /// </summary>
    public void OnDie()
    {
        // The current state is exited but not replaced, so Update and FixedUpdate keep calling
        // that state's methods afterwards.
        currentState.OnExit();
        anim.Rebind();
        anim.Play("death", 0, 0f);
        isDead = true;
        // With simulation off the Rigidbody2D neither moves nor collides.
        rb.simulated = false;
    }

    /// <summary>
    /// 玩家死亡 NPC看血条死亡
    /// </summary>
    public void PlayerDie()
    {
        // Only raises isDead; this stops FlipTo from turning and makes a running combo end,
        // without playing the death animation.
        isDead = true;
    }

    /// <summary>
    /// 怪物死亡删除动画
    /// </summary>
    public void DestroyAfterAnimation()
    {
        Destroy(this.gameObject);
    }

    /// <summary>
    ///NPC攻击动画结束，调用停止动画播放
    /// </summary>
    public void AttackFinish()
    {
        // Clearing isAttack is what lets the attack and parry states return to idle and the combo
        // coroutine move to its next step.
        isAttack = false;
    }

    private void OnDrawGizmosSelected()
    {
        // Draws a unit-radius sphere at the far end of the cast: the start offset plus
        // checkDistance along localScale.x, where FoundPlayer uses faceDir.
        Gizmos.DrawWireSphere(transform.position + (Vector3)centerOffset + new Vector3(checkDistance * transform.localScale.x, 0), 1);
    }
}
