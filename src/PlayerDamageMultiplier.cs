/*
 * Temporarily scales the damage of four Attack components by how many balls a combo cleared, then
 * restores them. Start caches each attack's base damage once; HandleAttackWithMultiplier computes
 * a multiplier, writes values scaled from those cached bases, and starts a 3 s coroutine that
 * writes the bases back. A new call stops the pending reset first, so the window restarts from the
 * latest call.
 */
using System.Collections;
using UnityEngine;

public class PlayerDamageMultiplier : MonoBehaviour
{
    [Header("多豆攻击判定")]
    public Attack normalSlashAttack;
    public Attack standAttack;
    public Attack jabAttack;
    public Attack slashGuard2;

    [Header("原始伤害值")]
    private int originalSlashGuard2Damage;
    private int originalStandDamage;
    private int originalJabDamage;
    private int originalNormalSlashDamage;

    private Coroutine currentDamageCoroutine;

    /// <summary>
    /// Ensures the bases are read once; reading them during a boost would store multiplied values
    /// as the bases.
    /// </summary>
    private bool isOriginalDamagesCached = false;

    private void Start()
    {
        CacheOriginalDamages();
    }

    private void CacheOriginalDamages()
    {
        if (isOriginalDamagesCached) return;

        originalSlashGuard2Damage = slashGuard2.Damage;
        originalStandDamage = standAttack.Damage;
        originalJabDamage = jabAttack.Damage;
        originalNormalSlashDamage = normalSlashAttack.Damage;

        isOriginalDamagesCached = true;
    }

    private void ApplyDamageMultiplier(float multiplier)
    {
        // Scales the cached base, not the current value, so calls do not compound: a base of 10
        // with 3 balls gives 30 whether or not a boost is active.
        slashGuard2.Damage = (int)(originalSlashGuard2Damage * multiplier);
        standAttack.Damage = (int)(originalStandDamage * multiplier);
        jabAttack.Damage = (int)(originalJabDamage * multiplier);
        normalSlashAttack.Damage = (int)(originalNormalSlashDamage * multiplier);
    }

    private IEnumerator ResetDamageAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);

        slashGuard2.Damage = originalSlashGuard2Damage;
        standAttack.Damage = originalStandDamage;
        jabAttack.Damage = originalJabDamage;
        normalSlashAttack.Damage = originalNormalSlashDamage;
    }

    /// <summary>
    /// Must run after Start; before caching, the bases are 0 and every attack would be set to 0
    /// damage.
    /// </summary>
    public void HandleAttackWithMultiplier(int ballCount)
    {
        if (currentDamageCoroutine != null)
        {
            StopCoroutine(currentDamageCoroutine);
        }

        float multiplier = CalculateMultiplier(ballCount);
        ApplyDamageMultiplier(multiplier);

        currentDamageCoroutine = StartCoroutine(ResetDamageAfterDelay(3));
    }

    private float CalculateMultiplier(int ballCount)
    {
        // Counts 2 to 4 scale by the count; anything else, including 1 or above 4, gives 1 and so
        // keeps base damage for the 3 s window.
        switch (ballCount)
        {
            case 2: return 2;
            case 3: return 3;
            case 4: return 4;
            default: return 1;
        }
    }
}
