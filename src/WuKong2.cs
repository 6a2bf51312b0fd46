/*
 * Sets up an Enemy with its own instance of each state and a table of fixed combos that SkillIndex
 * looks up by number.
 */
using System;
using UnityEngine;

public class WuKong2 : Enemy
{
    [SerializeField] private ComboSet comboSet;

    protected override void Awake()
    {
        base.Awake();
        moveState = new EnemyMoveState();
        runState = new EnemyRunState();
        comboState = new EnemyComboState();
        attackState = new EnemyAttackState();
        evadeState = new EnemyEvadeState();
        idleState = new EnemyIdleState();
        parryState = new EnemyParryState();
        hurtState = new EnemyHurtState();
        spellState = new EnemySpellState();

        // Replacing comboSet here means the arrays used at run time are the defaults declared in
        // ComboSet, not values set in the Inspector.
        comboSet = new ComboSet();
    }

    public int[] SkillIndex(int index)
    {
        // Indexes 1 to 12 pick the matching combo; 0, negatives and anything above 12 fall back to
        // combo0. The array itself is returned, so changes made by the caller alter this enemy's
        // combo.
        switch(index)
        {
            case 1: return comboSet.combo1;
            case 2: return comboSet.combo2;
            case 3: return comboSet.combo3;
            case 4: return comboSet.combo4;
            case 5: return comboSet.combo5;
            case 6: return comboSet.combo6;
            case 7: return comboSet.combo7;
            case 8: return comboSet.combo8;
            case 9: return comboSet.combo9;
            case 10: return comboSet.combo10;
            case 11: return comboSet.combo11;
            case 12: return comboSet.combo12;
            default: return comboSet.combo0;
        }
    }
}

[Serializable]
public class ComboSet
{
    /// <summary>
    /// Values such as 01 and 07 are ordinary decimal literals; the leading zero has no effect.
    /// </summary>
    public int[] combo0 = new int[] { 13 };
    public int[] combo1 = new int[] { 01 };
    public int[] combo2 = new int[] { 07, 10 };
    public int[] combo3 = new int[] { 02, 09 };
    public int[] combo4 = new int[] { 03, 08 };
    public int[] combo5 = new int[] { 06, 07, 08 };
    public int[] combo6 = new int[] { 13, 06, 09 };
    public int[] combo7 = new int[] { 07, 04 };
    public int[] combo8 = new int[] { 12, 09 };
    public int[] combo9 = new int[] { 14, 10, 08 };
    public int[] combo10 = new int[] { 05, 11 };
    public int[] combo11 = new int[] { 05, 15 };
    public int[] combo12 = new int[] { 12, 08, 10 };
}
