/*
 * Mirrors Character and PhysicsCheck state into Animator parameters every frame. It also exposes
 * single-trigger methods that Character calls for each action. Horizontal speed is expressed
 * relative to facing: FvelocityX is positive when moving the way the character faces, and
 * BvelocityX is its negation.
 */
using UnityEngine;

public class PlayerAnimation : MonoBehaviour
{
    private Animator anim;
    private Rigidbody2D rb;
    private PhysicsCheck physicsCheck;
    private Character character;

    
    private void Awake() {

        anim = GetComponent<Animator>();
        rb = GetComponent<Rigidbody2D>();
        physicsCheck = GetComponent<PhysicsCheck>();
        character = GetComponent<Character>();
    }

    private void Update()
    {
        // Example: faceDir -1 with velocity.x -3 gives FvelocityX 3 and BvelocityX -3, meaning the
        // character is moving forward.
        if(character.faceDir == 1)
        {
            anim.SetFloat("FvelocityX",rb.velocity.x);
            anim.SetFloat("BvelocityX",-rb.velocity.x);

        }        
        else if(character.faceDir == -1)
        {
            anim.SetFloat("FvelocityX",-rb.velocity.x);
            anim.SetFloat("BvelocityX",rb.velocity.x);

        }

        SetAnimation();
    }

    public void SetAnimation()
    {
    anim.SetFloat("velocityY",rb.velocity.y);
    anim.SetBool("isRunning",character.isRunning);
    anim.SetBool("isGround",physicsCheck.isGround);
    anim.SetBool("isDead",character.isDead);
    anim.SetBool("isAttack",character.isAttack);
    anim.SetBool("isEvade",character.isEvade);
    anim.SetBool("isSpell",character.isSpell);
    }

    public void PlayerHurt()
    {
        // The hurt trigger is skipped during heavy attacks, matching the knockback exception in
        // Character.GetHurt.
        if(!character.isHeavyAttack){anim.SetTrigger("hurt");}
    }
    public void PlayerDie()
    {
        anim.SetTrigger("death");
    }
    public void Evade()
    {
        anim.SetTrigger("evade");
        // This clears the bool at once. SetAnimation rewrites it from character.isAttack on the
        // next Update.
        anim.SetBool("isAttack",false);
    }
    public void Appel()
    {
        anim.SetBool("isAttack",false);
        anim.SetTrigger("appel");
    }
    public void SlashAttack()
    {
        anim.SetTrigger("slash");

    }
    public void NormalSlashAttack()
    {
        anim.SetTrigger("heavyAttack");
    }
    public void StrongStandAttack()
    {
        anim.SetTrigger("heavyAttack2");
    }
        public void StrongJabAttack()
    {
        anim.SetTrigger("heavyAttack3");
    }
    public void StandAttack()
    {
        anim.SetTrigger("stand");
    }
    public void JabAttack()
    {
        anim.SetTrigger("jab");
    }
    public void InstantJabAttack()
    {
        anim.SetTrigger("instantJab");
    }
    public void InstantStandAttack()
    {
        anim.SetTrigger("instantStand");
    }
    public void SlashGuard1Attack()
    {
        anim.SetTrigger("slashGuard1");
    }
    public void SlashGuard2Attack()
    {
        anim.SetTrigger("slashGuard2");
    }
    public void StandGuard1Attack()
    {
        anim.SetTrigger("standGuard1");
    }
    public void StandGuard2Attack()
    {
        anim.SetTrigger("standGuard2");
    }
    public void JabGuard2Attack()
    {
        anim.SetTrigger("jabGuard2");
    }
    public void FlowerFront()
    {
        anim.SetTrigger("flower");
    }
    public void Ding()
    {
        anim.SetTrigger("ding");
    }
    public void SolidStone()
    {
        anim.SetTrigger("solidStone");
    }
 }
