/*
 * Holds one character's health, invulnerability, freeze and parry state, and turns hits, freezes,
 * parries and deaths into UnityEvents for other components. Attack calls TakeDamage and Parry.
 * Update counts the invulnerability, freeze and parry timers down in real time. KnockOut and Parry
 * briefly slow global time through coroutines, and a new-game event refills health.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class Data : MonoBehaviour
{
    [Header("事件监听")]
    public VoidEvent newGameEvent;

    [Header("基本属性")]
    public float maxHealth;
    public float currentHealth;

    [Header("受伤无敌")]
    public float invulnerableDuration;
    public float invulnerableCounter;
    public bool invulnerable;

    [Header("法术")]
    public float frozeDuration;
    public float frozeCounter;
    public bool isFrozen;

    [Header("格挡")]
    public bool isParry;
    public float globelParryCounter;
    public float globelParryTime;

    [HideInInspector]
    public Animator anim;
    [HideInInspector]
    public Rigidbody2D rb;
    [HideInInspector]
    public AlphaController alphaController;

    public UnityEvent<Data> OnHealthChange;
    public UnityEvent OnKnockOut;
    public UnityEvent<Transform> OnFrozen;
    public UnityEvent BreakFrozen;
    public UnityEvent<bool> OnParry;
    public UnityEvent<Transform> OnPerfectDodge;
    public UnityEvent<Transform> OnTakeDamage;
    public UnityEvent OnDie;

    private void Awake()
    {
        anim = GetComponent<Animator>();
        rb = GetComponent<Rigidbody2D>();
        alphaController = GetComponent<AlphaController>();
    }

    private void OnEnable()
    {
        // newGameEvent is dereferenced on enable, so it needs to be assigned before the object
        // becomes active.
        newGameEvent.OnEventRaised += NewGame;
    }

    private void NewGame()
    {
        currentHealth = maxHealth;
        // Refills the freeze timer but leaves isFrozen as it is.
        frozeCounter = frozeDuration;
        OnHealthChange?.Invoke(this);
    }

    private void OnDisable()
    {
        newGameEvent.OnEventRaised -= NewGame;
    }

    private void Update()
    {
        if(invulnerable)
        {
            // Unscaled deltas keep these timers at normal speed while Time.timeScale is slowed to
            // 0.1.
            invulnerableCounter -= Time.unscaledDeltaTime;
            if(invulnerableCounter <= 0)
            {
                invulnerable = false;
            }
        }

        if(isFrozen)
        {
            // Velocity is zeroed on every frame of the freeze, which pins the body in place.
            rb.velocity = Vector3.zero;
            frozeCounter -= Time.unscaledDeltaTime;

            isParry = false;   //冻结状态不允许弹反
            OnParry.Invoke(isParry);

            // When the freeze expires, the animator resumes and the body stops being kinematic.
            // Then BreakFrozen and OnKnockOut are raised, in that order.
            if(frozeCounter <= 0)
            {
                isFrozen = false;
                anim.speed = 1;
                rb.isKinematic = false;
                BreakFrozen.Invoke();
                OnKnockOut.Invoke();  //击飞
            }
        }

        if(isParry)
        {
            globelParryCounter -= Time.unscaledDeltaTime;
            if (globelParryCounter <= 0)
            {
                isParry = false;
                OnParry.Invoke(isParry);
            }
        }
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        // This runs on every physics step while the object overlaps an Outside trigger, so OnDie
        // and the health update repeat until it leaves or is disabled.
        if(other.CompareTag("Outside"))
        {
            OnDie.Invoke();
            currentHealth = 0;
            OnHealthChange?.Invoke(this);
        }
    }

    public void Frozen()
    {
        // A freeze never restarts a running freeze timer, and an invulnerable character cannot be
        // frozen.
        if (invulnerable || isFrozen) return;
        if(!isFrozen)
        {
            OnFrozen.Invoke(transform);
            isFrozen = true;
            frozeCounter = frozeDuration;
        }
        anim.speed = 0;
    }

    public void KnockOut()
    {
        rb.velocity = Vector2.zero;
        // The push goes against the facing sign: with localScale.x = 1 the direction is (-1, 0)
        // and the impulse is (-15, 0).
        Vector2 dir = new Vector2(-1f * transform.localScale.x, 0).normalized;
        rb.AddForce(dir * 15f,ForceMode2D.Impulse);

        TriggerInvulnerable();
        StartCoroutine(KnockTimeScaleChange());
    }

    IEnumerator KnockTimeScaleChange()
    {
        Time.timeScale = 0.1f;
        // fixedDeltaTime is scaled together with timeScale so physics still steps every 0.02 real
        // seconds (0.02 × 0.1 = 0.002 game seconds).
        Time.fixedDeltaTime = 0.02f * Time.timeScale;

        // Waiting in real time makes the slow motion last 0.5 wall-clock seconds, whatever
        // timeScale is.
        yield return new WaitForSecondsRealtime(0.5f);
        Time.timeScale = 1f;
        Time.fixedDeltaTime = 0.02f;

        OnKnockOut?.Invoke();
    }

    public void Parry()
    {
        if(isFrozen) return;
        
        TriggerInvulnerable();
        alphaController.canFade = true;
        // This event carries the previous isParry value. TriggerParryTime then sets it to true and
        // raises the event again.
        OnParry.Invoke(isParry);
        // Parry slow motion lasts 0.3 real seconds, after which ParryFinish restores normal time
        // and the normal physics step.
        StartCoroutine(ParryTimeChange());
        TriggerParryTime();
    }

    public void ParryFinish()
    {
        Time.timeScale = 1f;
        Time.fixedDeltaTime = 0.02f;
        OnParry.Invoke(isParry);
    }

    IEnumerator ParryTimeChange()
    {
        Time.timeScale = 0.1f;
        Time.fixedDeltaTime = 0.02f * Time.timeScale;

        yield return new WaitForSecondsRealtime(0.3f);
        this.ParryFinish();
    }

    public void PerfectDodge()
    {
        Debug.Log("完美闪避");
        anim.Play("perfect-dodge", 0, 0f);
        OnPerfectDodge.Invoke(transform);
    }

    //这个是在动画里调用的
    public void BackToNormal()
    {
        // Resets the hitbox offset of the Enemy or Character component on this object to (-1, 0).
        // Objects with neither tag are left unchanged.
        if (gameObject.CompareTag("Enemy"))
        {
            gameObject.GetComponent<Enemy>().boxColl.offset = new Vector2(-1, 0);
        }
        else if(gameObject.CompareTag("Player"))
        {
            gameObject.GetComponent<Character>().boxColl.offset = new Vector2(-1, 0);
        }
    }

    public void TakeDamage(Attack attacker)
    {
        // Hits are ignored while invulnerable or early in a parry window. For example, with
        // globelParryTime 5 the counter starts at 5, and hits are blocked until it drops below
        // 4.5, about 0.5 real seconds.
        if(invulnerable || globelParryCounter >= 4.5f) return;

        // 根据剩余血量判断是受伤还是死亡
        if(currentHealth - attacker.Damage > 0)
        {
            // The health check above is strict: with 30 health, a 20-damage hit leaves 10 and
            // lands in this branch, while a 30-damage hit leaves 0 and goes to death. A hit of 20
            // or more also ends a freeze at once.
            if (attacker.Damage >= 20 && isFrozen)
            {
                //被强重击打直接解冻
                    anim.speed = 1;
                    isFrozen = false;
                    frozeCounter = 0f;
                    BreakFrozen.Invoke();
            }

            currentHealth -= attacker.Damage;

            isParry = false;   //受伤强制弹反结束
            OnParry.Invoke(isParry);
            globelParryCounter = 0f;

            // A hit only starts invulnerability if none is running, so it never extends an
            // existing window.
            TriggerInvulnerable();
            OnTakeDamage.Invoke(attacker.transform);
        }
        else
        {
            anim.speed = 1;
            isFrozen = false;
            frozeCounter = 0f;
            // Death clears any freeze and sets health to exactly 0 rather than a negative value.
            currentHealth = 0;

            //触发死亡
            OnDie?.Invoke();
        }

        OnHealthChange?.Invoke(this);
    }

    private void TriggerInvulnerable()
    {
        // Calling this during an active window leaves the counter untouched.
        if(!invulnerable)
        {
            invulnerableCounter = invulnerableDuration;
            invulnerable = true;
        }
    }

    private void TriggerParryTime()
    {
        // Every parry restarts its window at full length, unlike invulnerability.
        globelParryCounter = globelParryTime;
        isParry = true;
        OnParry.Invoke(isParry);
    }
}
