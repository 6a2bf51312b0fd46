/*
 * Controls a 2D player character. Update turns keyboard or mobile-button movement into
 * inputDirection and a speed, and FixedUpdate applies these as Rigidbody velocity unless an action
 * flag blocks movement. Jump, evade, appel and skill actions arrive as Input System callbacks and
 * as public mobile methods with matching guards. Skill inputs only raise skillBall. AttackManager
 * receives an index and ball count, and calls an attack method that sets flags, stops or pushes
 * the body and fires a PlayerAnimation trigger. It then plays audio and raises reading.
 * PlayerAnimation mirrors the bool flags to the Animator, and HurtAnimation clears isHurt.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Events;

public class Character : MonoBehaviour
{
    [Header("基本组件")]
    public PlayerInputControl inputControl;
    /// <summary>
    /// Update overwrites this every frame, from the Move action or from mobileDirection. Its x
    /// component drives Move and Run, and it chooses the direction of evades, perfect dodges and
    /// some guard pushes.
    /// </summary>
    public Vector2 inputDirection;
    /// <summary>
    /// Only x is used here, as 1, -1 or 0. Any nonzero x makes Update skip the keyboard entirely.
    /// </summary>
    public Vector2 mobileDirection;
    public Rigidbody2D rb;
    public PhysicsCheck physicsCheck;
    public PlayerAnimation playerAnimation;
    public Data data;
    public BoxCollider2D boxColl;
    public Transform target;
    public Enemy enemy;
    [HideInInspector] public PlayerAudio playerAudio;
    [Header("多豆攻击判定")]
    private PlayerDamageMultiplier playerDamageMultiplier;
    [Header("基本参数")]
    public float walkSpeed;
    public float runSpeed;
    /// <summary>
    /// FixedUpdate compares this exactly against walkSpeed and runSpeed to choose Move or Run. Any
    /// other value applies no velocity that step, such as the 0 that CancelMove sets. If walkSpeed
    /// equals runSpeed, Move wins.
    /// </summary>
    public float currentSpeed;
    public float jumpForce;
    public float evadeForce;
    public float appelForce;
    public float hurtForce;
    /// <summary>
    /// This code sets it only to 1 or -1 and writes it into localScale.x, so it mirrors the object
    /// and its children. Backward pushes use -faceDir.
    /// </summary>
    public int faceDir = 1;
    [Header("状态判断")]
    public bool isRunning;
    /// <summary>
    /// GetHurt and BeKnockOut set this, and HurtAnimation clears it when the animator leaves the
    /// hurt state. While it is true, FixedUpdate applies no walk or run velocity.
    /// </summary>
    public bool isHurt;
    public bool isDead;
    public bool isAttack;
    public bool isHeavyAttack;
    public bool isEvade;
    public bool isSpell;
    /// <summary>
    /// PerfectDodge sets this. While it is true, movement, Evade and Appel are blocked, and Stand
    /// and Jab pick their instant variants.
    /// </summary>
    public bool isPerfectDodge;
    [Header("事件")]
    public UnityEvent<int,bool> skillBall;
    /// <summary>
    /// AttackManager raises this with (index, ballCount), and Evade raises it with a fixed pair.
    /// </summary>
    public UnityEvent<int,int> reading;
    public UnityEvent<int> cameraSizeChange;
    /// <summary>
    /// Unity runs Awake before OnEnable, so inputControl already exists when OnEnable enables it.
    /// </summary>
    private void Awake()
    {
        inputControl = new PlayerInputControl();
        playerAudio = GetComponent<PlayerAudio>();
        playerDamageMultiplier = GetComponent<PlayerDamageMultiplier>();

        inputControl.PlayerInput.Jump.started += Jump;
        inputControl.PlayerInput.Evade.started += Evade;
        inputControl.PlayerInput.Appel.started +=Appel;
        inputControl.PlayerInput.One.started += One;
        inputControl.PlayerInput.Two.started += Two;
        inputControl.PlayerInput.Three.started += Three;
        // Unlike the other actions, this one is bound to performed rather than started. It
        // therefore fires only once the action's interaction completes.
        inputControl.PlayerInput.Flower.performed += FlowerFront;
        inputControl.PlayerInput.Four.started += Four;
        inputControl.PlayerInput.Five.started += Five;
        inputControl.PlayerInput.Six.started += Six;
        inputControl.PlayerInput.Seven.started += Seven;
        inputControl.PlayerInput.Eight.started += Eight;
        inputControl.PlayerInput.Nine.started += Nine;
        inputControl.PlayerInput.Ten.started += Ten;
    }

    private void OnEnable()
    {
        inputControl.Enable();
    }

    private void OnDisable()
    {
        inputControl.Disable();
    }

    private void Update()
    {
        // A held mobile move or run button stands in for the keyboard's direction and keeps the
        // speed it set.
        if (mobileDirection.x != 0) { inputDirection = mobileDirection; return; }
        inputDirection = inputControl.PlayerInput.Move.ReadValue<Vector2>();
        // Run needs both the Run axis above 0.1 and some horizontal input. For example, Run held
        // at 1.0 with x = 0 gives isRunning false and walkSpeed.
        isRunning = inputControl.PlayerInput.Run.ReadValue<float>() > 0.1f && inputDirection.x != 0;
        currentSpeed = isRunning ? runSpeed : walkSpeed;
    }
    private void FixedUpdate()
    {       

        // Both branches need the same five flags clear, and the only difference is which speed
        // currentSpeed equals. Hurt, attack, evade, spell or perfect-dodge states leave the
        // Rigidbody to impulses and animation.
        if(!isHurt&&!isAttack&&!isEvade&&!isSpell&&currentSpeed == walkSpeed&&!isPerfectDodge)
        {Move();}
        else if(!isHurt&&!isAttack&&!isEvade&&!isSpell&&currentSpeed == runSpeed&&!isPerfectDodge)
        {Run();}
    }
    
    public void DestroyAfterAnimation()
    {
        Destroy(this.gameObject);
    }

    /// <summary>
    /// It faces the target but moves by input. With no target it returns before touching velocity.
    /// Example: target x = 10 and player x = 4 give direction 6 and faceDir 1. With input x = -1
    /// the player then walks left while still facing right.
    /// </summary>
    public void Move()//自动对准目标且移动
    {
        if(target==null){return;}        
        float direction = target.transform.position.x - transform.position.x;
        // Uses inputDirection, which Update takes from the keyboard or from mobileDirection.
        rb.velocity = new Vector2(currentSpeed * inputDirection.x, rb.velocity.y);

        if(direction >0){faceDir = 1;}
        if(direction <0){faceDir = -1;}

        transform.localScale = new Vector3(faceDir,1,1);
    }
    /// <summary>
    /// Unlike Move, facing follows the input sign. Zero input leaves faceDir unchanged.
    /// </summary>
    public void Run()//朝输入方向跑动
    {
        rb.velocity = new Vector2(currentSpeed * inputDirection.x, rb.velocity.y);
        if(inputDirection.x >0){faceDir = 1;}
        if(inputDirection.x <0){faceDir = -1;}
        transform.localScale = new Vector3(faceDir,1,1);
    }
    
    /// <summary>
    /// Mobile buttons set mobileDirection and speed; Update keeps them while a button is held.
    /// </summary>
    public void Move_Right()//移动端右移控制
    {
        mobileDirection.x = 1;
        currentSpeed = walkSpeed;
    }
    public void Move_Left()//移动端左移控制
    {
        mobileDirection.x = -1;
        currentSpeed = walkSpeed;
    }

    /// <summary>
    /// Turns back toward the target, then clears speed and mobileDirection so Update reads the
    /// keyboard again next frame.
    /// </summary>
    public void CancelMove()//移动端松键后取消
    {
        if(target==null){return;}        
        float direction = target.transform.position.x - transform.position.x;
        if(direction >0){faceDir = 1;}
        if(direction <0){faceDir = -1;}

        transform.localScale = new Vector3(faceDir,1,1);

        // Skipped while evading so that the evade impulse is not cancelled by releasing the
        // button.
        if(!isEvade)
        {
            rb.velocity =  Vector2.zero;
        }       
        currentSpeed = 0;
        mobileDirection.x = 0;
        isRunning = false;
    }

    /// <summary>
    /// isRunning is set here because Update returns early while mobileDirection.x is nonzero and
    /// never computes it.
    /// </summary>
    public void Run_Right()//移动端右跑控制
    {
        isRunning = true;
        mobileDirection.x = 1;
        currentSpeed = runSpeed;

    }
    public void Run_Left()//移动端左跑控制
    {
        isRunning = true;
        mobileDirection.x = -1;

        currentSpeed = runSpeed;
    }    
    /// <summary>
    /// Jump requires ground contact and no attack or evade. The impulse is added to the existing
    /// velocity along the object's up axis.
    /// </summary>
    private void Jump(InputAction.CallbackContext context)//键盘跳跃控制
    {
        if(physicsCheck.isGround&&!isAttack&&!isEvade)
        {
            rb.AddForce(transform.up * jumpForce, ForceMode2D.Impulse);
            playerAudio.PlayJumpUpAudio();      
        }
    }
    private void Evade(InputAction.CallbackContext context)//键盘闪避控制
    {       
        // The !data.invulnerable check stops a new evade from restarting the invulnerability
        // window that an evade or SolidStone started.
        if(physicsCheck.isGround&&!isEvade&&!data.invulnerable&&!isHeavyAttack&&!isSpell&&!isPerfectDodge)
        {
            isAttack = false;

            isEvade = true;
            isPerfectDodge = false;

            // Evade goes toward the held direction, otherwise away from facing. Example: faceDir 1
            // and no input gives (-1, 0). An analog x of 0.5 halves the impulse.
            Vector2 dir = inputDirection.x != 0?new Vector2(inputDirection.x,0):new Vector2(-faceDir,0);

            rb.AddForce(dir * evadeForce , ForceMode2D.Impulse);
            playerAnimation.Evade();
            reading.Invoke(99,4);
            // The counter is loaded before invulnerable is raised. While isEvade stays true,
            // FixedUpdate drives no movement and Jump, Evade, Appel and all skill inputs are
            // refused.
            data.invulnerableCounter = data.invulnerableDuration;
            data.invulnerable = true;           
        }       
    }  
    private void Appel(InputAction.CallbackContext context)//键盘识破控制
    {
        // Uses the same guard as Evade, but grants no invulnerability. Instead it switches off the
        // body's box collider.
        if(physicsCheck.isGround&&!isEvade&&!data.invulnerable&&!isHeavyAttack&&!isSpell&&!isPerfectDodge)
        {
            boxColl.enabled = false;

            isAttack = false;
            // Velocity is zeroed first so the backward push is exactly appelForce, whatever the
            // current motion.
            rb.velocity = Vector2.zero;

            isEvade = true;

            playerAudio.PlayAppelAudio();

            Vector2 dir = new Vector2(-faceDir,0);

            rb.AddForce(dir * appelForce , ForceMode2D.Impulse);

            playerAnimation.Appel();
        }
    }
    /// <summary>
    /// Mobile twin of the keyboard Jump, with an identical guard and effect.
    /// </summary>
    public void Jump()//移动端跳跃控制
    {
        if(physicsCheck.isGround&&!isAttack&&!isEvade)
        {
            rb.AddForce(transform.up * jumpForce, ForceMode2D.Impulse);
            playerAudio.PlayJumpUpAudio();
        }
    }


    /// <summary>
    /// Mobile twin of the keyboard Evade, including the reading event and the invulnerability
    /// window.
    /// </summary>
    public void Evade()//移动端闪避控制
    {
        if(physicsCheck.isGround&&!isEvade&&!data.invulnerable&&!isHeavyAttack&&!isSpell&&!isPerfectDodge)
        {
            isAttack = false;

            isEvade = true;
            isPerfectDodge = false;
            Vector2 dir = inputDirection.x != 0?new Vector2(inputDirection.x,0):new Vector2(-faceDir,0);

            rb.AddForce(dir * evadeForce , ForceMode2D.Impulse);
            playerAnimation.Evade();
            
            reading.Invoke(99,4);

            data.invulnerableCounter = data.invulnerableDuration;
            data.invulnerable = true;           
        }       
    }  
    /// <summary>
    /// Mobile twin of the keyboard Appel, pushing backward by appelForce with the box collider off.
    /// </summary>
    public void Appel()//移动端识破控制
    {
        if(physicsCheck.isGround&&!isEvade&&!data.invulnerable&&!isHeavyAttack&&!isSpell&&!isPerfectDodge)
        {
            boxColl.enabled = false;

            isAttack = false;
            rb.velocity = Vector2.zero;

            isEvade = true;

            playerAudio.PlayAppelAudio();
            
            Vector2 dir = new Vector2(-faceDir,0);

            rb.AddForce(dir * appelForce , ForceMode2D.Impulse);

            playerAnimation.Appel();
        }
    }

    
    /// <summary>
    /// Both branches share the same guard and differ only in data.isParry, so skillBall receives
    /// (1, data.isParry). The guard tests isAttack, not isHeavyAttack, so no skill is raised during
    /// any attack, evade or spell. Two_Mobile through Ten_Mobile follow the same pattern with their
    /// own index.
    /// </summary>
    public void One_Mobile()
    {
        if(physicsCheck.isGround && !isEvade&&!data.invulnerable&&!isAttack&&!isSpell&&!data.isParry)
        {
            skillBall.Invoke(1,false);
        }
        else if(physicsCheck.isGround && !isEvade&&!data.invulnerable&&!isAttack&&!isSpell&&data.isParry)
        {
            skillBall.Invoke(1,true);
        }

    }
    public void Two_Mobile()
    {
        if(physicsCheck.isGround && !isEvade&&!data.invulnerable&&!isAttack&&!isSpell&&!data.isParry)
        {
            skillBall.Invoke(2,false);
        }
        else if(physicsCheck.isGround && !isEvade&&!data.invulnerable&&!isAttack&&!isSpell&&data.isParry)
        {
            skillBall.Invoke(2,true);
        }
    }
    public void Three_Mobile()
    {
        if(physicsCheck.isGround && !isEvade&&!data.invulnerable&&!isAttack&&!isSpell&&!data.isParry)
        {
            skillBall.Invoke(3,false);
        }
        else if(physicsCheck.isGround && !isEvade&&!data.invulnerable&&!isAttack&&!isSpell&&data.isParry)
        {
            skillBall.Invoke(3,true);
        }
    }
    /// <summary>
    /// Starts the attack directly instead of raising skillBall. It ignores data.isParry and stops
    /// the body.
    /// </summary>
    public void FlowerFront_Mobile()
    {
        if(physicsCheck.isGround && !isEvade&&!data.invulnerable&&!isAttack&&!isSpell)
        {
            isAttack = true;
            playerAnimation.FlowerFront();
            rb.velocity = Vector2.zero;
        }
    }
    public void Four_Mobile()
    {
        if(physicsCheck.isGround && !isEvade&&!data.invulnerable&&!isAttack&&!isSpell&&!data.isParry)
        {
            skillBall.Invoke(4,false);
        }
        else if(physicsCheck.isGround && !isEvade&&!data.invulnerable&&!isAttack&&!isSpell&&data.isParry)
        {
            skillBall.Invoke(4,true);
        }
    }
    public void Five_Mobile()
    {
        if(physicsCheck.isGround && !isEvade&&!data.invulnerable&&!isAttack&&!isSpell&&!data.isParry)
        {
            skillBall.Invoke(5,false);
        }
        else if(physicsCheck.isGround && !isEvade&&!data.invulnerable&&!isAttack&&!isSpell&&data.isParry)
        {
            skillBall.Invoke(5,true);
        }
    }
    public void Six_Mobile()
    {
        if(physicsCheck.isGround && !isEvade&&!data.invulnerable&&!isAttack&&!isSpell&&!data.isParry)
        {
            skillBall.Invoke(6,false);
        }
        else if(physicsCheck.isGround && !isEvade&&!data.invulnerable&&!isAttack&&!isSpell&&data.isParry)
        {
            skillBall.Invoke(6,true);
        }
    }
    public void Seven_Mobile()
    {
        if(physicsCheck.isGround && !isEvade&&!data.invulnerable&&!isAttack&&!isSpell&&!data.isParry)
        {
            skillBall.Invoke(7,false);
        }
        else if(physicsCheck.isGround && !isEvade&&!data.invulnerable&&!isAttack&&!isSpell&&data.isParry)
        {
            skillBall.Invoke(7,true);
        }
    }
    public void Eight_Mobile()
    {
        if(physicsCheck.isGround && !isEvade&&!data.invulnerable&&!isAttack&&!isSpell&&!data.isParry)
        {
            skillBall.Invoke(8,false);
        }
        else if(physicsCheck.isGround && !isEvade&&!data.invulnerable&&!isAttack&&!isSpell&&data.isParry)
        {
            skillBall.Invoke(8,true);
        }
    }
    public void Nine_Mobile()
    {
        if(physicsCheck.isGround && !isEvade&&!data.invulnerable&&!isAttack&&!isSpell&&!data.isParry)
        {
            skillBall.Invoke(9,false);
        }
        else if(physicsCheck.isGround && !isEvade&&!data.invulnerable&&!isAttack&&!isSpell&&data.isParry)
        {
            skillBall.Invoke(9,true);
        }
    }
    public void Ten_Mobile()
    {
        if(physicsCheck.isGround && !isEvade&&!data.invulnerable&&!isAttack&&!isSpell&&!data.isParry)
        {
            skillBall.Invoke(10,false);
        }
        else if(physicsCheck.isGround && !isEvade&&!data.invulnerable&&!isAttack&&!isSpell&&data.isParry)
        {
            skillBall.Invoke(10,true);
        }
    }

    /// <summary>
    /// Keyboard callbacks One through Ten match the _Mobile methods with the same index.
    /// </summary>
    private void One(InputAction.CallbackContext context)//键盘攻击控制
    {
        if(physicsCheck.isGround && !isEvade&&!data.invulnerable&&!isAttack&&!isSpell&&!data.isParry)
        {
            skillBall.Invoke(1,false);
        }
        else if(physicsCheck.isGround && !isEvade&&!data.invulnerable&&!isAttack&&!isSpell&&data.isParry)
        {
            skillBall.Invoke(1,true);
        }
    }   
    private void Two(InputAction.CallbackContext context)//键盘攻击控制
    {
        if(physicsCheck.isGround && !isEvade&&!data.invulnerable&&!isAttack&&!isSpell&&!data.isParry)
        {
            skillBall.Invoke(2,false);
        }
        else if(physicsCheck.isGround && !isEvade&&!data.invulnerable&&!isAttack&&!isSpell&&data.isParry)
        {
            skillBall.Invoke(2,true);
        }
    }  
    private void Three(InputAction.CallbackContext context)//键盘攻击控制
    {
        if(physicsCheck.isGround && !isEvade&&!data.invulnerable&&!isAttack&&!isSpell&&!data.isParry)
        {
            skillBall.Invoke(3,false);
        }
        else if(physicsCheck.isGround && !isEvade&&!data.invulnerable&&!isAttack&&!isSpell&&data.isParry)
        {
            skillBall.Invoke(3,true);
        }
    }

    /// <summary>
    /// Keyboard twin of FlowerFront_Mobile.
    /// </summary>
    private void FlowerFront(InputAction.CallbackContext context)//键盘攻击控制
    {
        if(physicsCheck.isGround && !isEvade&&!data.invulnerable&&!isAttack&&!isSpell)
        {
            isAttack = true;
            playerAnimation.FlowerFront();
            rb.velocity = Vector2.zero;
        }
    }

    private void Four(InputAction.CallbackContext context)//键盘攻击控制
    {
        if(physicsCheck.isGround && !isEvade&&!data.invulnerable&&!isAttack&&!isSpell&&!data.isParry)
        {
            skillBall.Invoke(4,false);
        }
        else if(physicsCheck.isGround && !isEvade&&!data.invulnerable&&!isAttack&&!isSpell&&data.isParry)
        {
            skillBall.Invoke(4,true);
        }
    }  
    private void Five(InputAction.CallbackContext context)//键盘攻击控制
    {
        if(physicsCheck.isGround && !isEvade&&!data.invulnerable&&!isAttack&&!isSpell&&!data.isParry)
        {
            skillBall.Invoke(5,false);
        }
        else if(physicsCheck.isGround && !isEvade&&!data.invulnerable&&!isAttack&&!isSpell&&data.isParry)
        {
            skillBall.Invoke(5,true);
        }
    }  
    private void Six(InputAction.CallbackContext context)//键盘攻击控制
    {
        if(physicsCheck.isGround && !isEvade&&!data.invulnerable&&!isAttack&&!isSpell&&!data.isParry)
        {
            skillBall.Invoke(6,false);
        }
        else if(physicsCheck.isGround && !isEvade&&!data.invulnerable&&!isAttack&&!isSpell&&data.isParry)
        {
            skillBall.Invoke(6,true);
        }
    }
    private void Seven(InputAction.CallbackContext context)//键盘攻击控制
    {
        if(physicsCheck.isGround && !isEvade&&!data.invulnerable&&!isAttack&&!isSpell&&!data.isParry)
        {
            skillBall.Invoke(7,false);
        }
        else if(physicsCheck.isGround && !isEvade&&!data.invulnerable&&!isAttack&&!isSpell&&data.isParry)
        {
            skillBall.Invoke(7,true);
        }
    }  
    private void Eight(InputAction.CallbackContext context)//键盘攻击控制
    {
        if(physicsCheck.isGround && !isEvade&&!data.invulnerable&&!isAttack&&!isSpell&&!data.isParry)
        {
            skillBall.Invoke(8,false);
        }
        else if(physicsCheck.isGround && !isEvade&&!data.invulnerable&&!isAttack&&!isSpell&&data.isParry)
        {
            skillBall.Invoke(8,true);
        }
    }
    private void Nine(InputAction.CallbackContext context)//键盘攻击控制
    {
        if(physicsCheck.isGround && !isEvade&&!data.invulnerable&&!isAttack&&!isSpell&&!data.isParry)
        {
            skillBall.Invoke(9,false);
        }
        else if(physicsCheck.isGround && !isEvade&&!data.invulnerable&&!isAttack&&!isSpell&&data.isParry)
        {
            skillBall.Invoke(9,true);
        }
    }
    private void Ten(InputAction.CallbackContext context)//键盘攻击控制
    {
        if(physicsCheck.isGround && !isEvade&&!data.invulnerable&&!isAttack&&!isSpell&&!data.isParry)
        {
            skillBall.Invoke(10,false);
        }
        else if(physicsCheck.isGround && !isEvade&&!data.invulnerable&&!isAttack&&!isSpell&&data.isParry)
        {
            skillBall.Invoke(10,true);
        }
    }

    /// <summary>
    /// Cancels current motion, then pushes 30 units toward the held direction or away from facing.
    /// It does not check ground or other flags.
    /// </summary>
    public void PerfectDodge()
    {
        playerAudio.PlayPerfectDodgeAudio();
        rb.velocity = Vector2.zero;
        var dir = inputDirection.x != 0?new Vector2(inputDirection.x,0):new Vector2(-faceDir,0);
        rb.AddForce(dir * 30 , ForceMode2D.Impulse);
        isPerfectDodge = true;
    }//完美闪避

    /// <summary>
    /// isHurt and the hurt audio apply even during a heavy attack. The camera zoom, knockback and
    /// parry reset happen only outside one. The enemy field must be set whenever isHeavyAttack is
    /// false.
    /// </summary>
    public void GetHurt(Transform attacker)
    {
        playerAudio.PlayHurtAudio();
        isHurt = true;
        if(isHeavyAttack){return;}
        if(!enemy.isHeavyAttack){CameraZoomOut();}
        rb.velocity = Vector2.zero;
        // Pushes away from the attacker on x only. Example: player x = 5 and attacker x = 3 give
        // (1, 0). Equal x normalizes to zero, which means no push.
        Vector2 dir = new Vector2(transform.position.x - attacker.position.x,0).normalized;
        data.globelParryCounter = 0;
        rb.AddForce(dir * hurtForce , ForceMode2D.Impulse);
    }
    public void CameraZoomIn()
    {
        cameraSizeChange.Invoke(1);
    }
    public void CameraZoomOut()
    {
        cameraSizeChange.Invoke(2);
    }

    /// <summary>
    /// Unlike GetHurt, this triggers the hurt animation itself and ignores isHeavyAttack. The push
    /// goes opposite to facing, not away from an attacker.
    /// </summary>
    public void BeKnockOut(){
        isHurt = true;
        playerAnimation.PlayerHurt();
        rb.velocity = Vector2.zero;
        Vector2 dir = new Vector2(-faceDir,0).normalized;
        rb.AddForce(dir * hurtForce , ForceMode2D.Impulse);
        data.globelParryCounter = 0;
    }

    /// <summary>
    /// The isDead check keeps the audio, death trigger and input shutdown to the first call.
    /// Disabling the PlayerInput map stops its callbacks, but the public mobile methods stay
    /// callable.
    /// </summary>
    public void PlayerDead()//玩家死亡
    {
        if(!isDead)
        {
            playerAudio.PlayDieAudio();
            playerAnimation.PlayerDie();
            inputControl.PlayerInput.Disable();
            isDead = true;
        }

        // foreach over a Transform visits only direct children, and it runs on every call.
        foreach (Transform c in transform)
        {
            var collider = c.GetComponent<Collider2D>();
            if (collider != null)
            {
            collider.enabled = false; 
            }
        }
    }
    /// <summary>
    /// The attack method runs first, then audio and reading run for any index. An index outside
    /// 1–10, or a guard method that returns early, still plays audio and raises reading.
    /// </summary>
    public void AttackManager(int index,int ballCount)//多豆攻击管理
    {
        switch(index)
        {
            case 1:
                // Example: 4 balls choose the heavy Slash, while 3 choose NormalSlash.
                if(ballCount >= 4){ Slash(ballCount); }
                else{ NormalSlash(ballCount); }
            break;

            case 2:
                Stand(ballCount);
            break;
            
            case 3:
                Jab(ballCount);
            break;

            case 4:
                Ding(ballCount);
            break;

            case 5:
                SolidStone(ballCount);
            break;

            case 6:
                SlashGuard1(ballCount);
            break;
            
            case 7:
                SlashGuard2(ballCount);
            break;
            
            case 8:
                StandGuard1(ballCount);
            break;
            
            case 9:
                StandGuard2(ballCount);
            break;
            
            case 10:
                JabGuard2(ballCount);
            break;

        }
        playerAudio.PlayAttackAudio(index,ballCount);
        reading.Invoke(index,ballCount);
    }
    /// <summary>
    /// Marks a heavy attack, which makes GetHurt skip knockback and PlayerHurt skip the hurt
    /// trigger.
    /// </summary>
    public void Slash(int ballCount)
    {
        boxColl.offset = new Vector2(-1,35);
        isAttack = true;
        isHeavyAttack = true;
        playerAnimation.SlashAttack();
        rb.velocity = Vector2.zero;
        playerDamageMultiplier.HandleAttackWithMultiplier(ballCount);
    }
    /// <summary>
    /// Stops the body, then lunges forward by hurtForce along faceDir.
    /// </summary>
    public void NormalSlash(int ballCount){
        rb.velocity = Vector2.zero;
        isAttack = true;
        isHeavyAttack = false;
        playerAnimation.NormalSlashAttack();
        Vector2 dir = new Vector2(faceDir,0);
        rb.AddForce(dir * hurtForce , ForceMode2D.Impulse);
        playerDamageMultiplier.HandleAttackWithMultiplier(ballCount);
    }


    /// <summary>
    /// A perfect dodge lowers the threshold to 3. Example: 3 balls with a perfect dodge give the
    /// instant stand, 3 without give the normal stand, and 4 without give the heavy strong stand.
    /// </summary>
    public void Stand(int ballCount)
    {   
        if(ballCount >= 3&&isPerfectDodge){
            isHeavyAttack = false;
            isAttack = true;
            playerAnimation.InstantStandAttack();
            boxColl.offset = new Vector2(-1,35);
            rb.velocity = Vector2.zero;
            playerDamageMultiplier.HandleAttackWithMultiplier(ballCount);
        }
        else if(ballCount >= 4&&!isPerfectDodge){
            isHeavyAttack = true;
            isAttack = true;
            playerAnimation.StrongStandAttack();
            rb.velocity = Vector2.zero;
            playerDamageMultiplier.HandleAttackWithMultiplier(ballCount);
        }
        else
        {
            isHeavyAttack = false;
            boxColl.offset = new Vector2(-1,35);
            isAttack = true;
            playerAnimation.StandAttack();
            rb.velocity = Vector2.zero;
            playerDamageMultiplier.HandleAttackWithMultiplier(ballCount);
        }
    }
    /// <summary>
    /// Both upgraded variants need at least 4 balls, and the perfect-dodge flag chooses between the
    /// instant and the heavy strong jab.
    /// </summary>
    public void Jab(int ballCount)
    {
        if(ballCount >= 4&&isPerfectDodge){            
            isHeavyAttack = false;
            isAttack = true;
            playerAnimation.InstantJabAttack();
            rb.velocity = Vector2.zero;
            playerDamageMultiplier.HandleAttackWithMultiplier(ballCount);
        }
        else if(ballCount >= 4&&!isPerfectDodge){            
            isHeavyAttack = true;
            isAttack = true;
            playerAnimation.StrongJabAttack();
            rb.velocity = Vector2.zero;
            playerDamageMultiplier.HandleAttackWithMultiplier(ballCount);
        }
        else
        {   
            isAttack = true;
            playerAnimation.JabAttack();
            rb.velocity = Vector2.zero;
            playerDamageMultiplier.HandleAttackWithMultiplier(ballCount);
        }
    }
    

    /// <summary>
    /// Acts only with 0 or 1 ball. It hops backward by hurtForce with the box collider disabled.
    /// </summary>
    public void SlashGuard1(int ballCount)
    {
        if(ballCount >= 2){return ;}
        boxColl.enabled = false;
        isAttack = true;
        playerAnimation.SlashGuard1Attack();
        rb.velocity = Vector2.zero;
        Vector2 dir = new Vector2(-faceDir,0);
        rb.AddForce(dir * hurtForce , ForceMode2D.Impulse);
        // Consumes the parry state: listeners on OnParry get false, and the global parry counter
        // restarts at 0. Every guard attack does this.
        data.isParry = false;
        data.OnParry.Invoke(data.isParry);
        data.globelParryCounter = 0;
        
    }
    /// <summary>
    /// Has no ball limit. It stops in place and consumes the parry state.
    /// </summary>
    public void SlashGuard2(int ballCount)
    {
        boxColl.offset = new Vector2(-1,35);
        isAttack = true;
        playerAnimation.SlashGuard2Attack();
        rb.velocity = Vector2.zero;

        data.isParry = false;
        data.OnParry.Invoke(data.isParry);
        data.globelParryCounter = 0;

    }
    public void StandGuard1(int ballCount)
    {
        if(ballCount >= 2){return ;}
        boxColl.enabled = false;
        isAttack = true;
        playerAnimation.StandGuard1Attack();

        data.isParry = false;
        data.OnParry.Invoke(data.isParry);
        data.globelParryCounter = 0;
    }
    /// <summary>
    /// Has no ball limit. It pushes toward the held direction, or backward when there is no input.
    /// </summary>
    public void StandGuard2(int ballCount)
    {
        isAttack = true;
        playerAnimation.StandGuard2Attack();
        rb.velocity = Vector2.zero;
        var dir = inputDirection.x != 0?new Vector2(inputDirection.x,0):new Vector2(-faceDir,0);
        rb.AddForce(dir * appelForce , ForceMode2D.Impulse);

        data.isParry = false;
        data.OnParry.Invoke(data.isParry);
        data.globelParryCounter = 0;
    }  
    /// <summary>
    /// Acts only with 0 or 1 ball. It disables the box collider and consumes the parry state.
    /// </summary>
    public void JabGuard2(int ballCount)
    {
        if(ballCount >= 2){return ;}
        boxColl.enabled = false;
        isAttack = true;
        playerAnimation.JabGuard2Attack();
        rb.velocity = Vector2.zero;
        // With no input it lunges forward along faceDir, while StandGuard2 falls back to backward.
        var dir = inputDirection.x != 0?new Vector2(inputDirection.x,0):new Vector2(faceDir,0);
        rb.AddForce(dir * appelForce , ForceMode2D.Impulse);

        data.isParry = false;
        data.OnParry.Invoke(data.isParry);
        data.globelParryCounter = 0;
    }
    /// <summary>
    /// Sets isSpell, which blocks movement and every guarded input.
    /// </summary>
    public void Ding(int ballCount)
    {
        isSpell = true;
        playerAnimation.Ding();
        rb.velocity = Vector2.zero;
    }

    /// <summary>
    /// Combines Ding's spell lock with the evade invulnerability window and a disabled box
    /// collider.
    /// </summary>
    public void SolidStone(int ballCount)
    {
        boxColl.enabled = false;
        isSpell = true;
        playerAnimation.SolidStone();
        rb.velocity = Vector2.zero;
        data.invulnerableCounter = data.invulnerableDuration;
        data.invulnerable = true;
    }
}
