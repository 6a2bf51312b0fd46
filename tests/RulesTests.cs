// Tests of the rules, branches and error paths that the game's jobs rest on: damage, freeze and parry
// in Data, the skill-ball row, the damage boost, the player's skill variants, the enemy's distance
// bands, scene loading, the run timer and the camera zoom. Each rig builds only what the rule touches.
using System;
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using Xunit;

/// <summary>
/// Each test starts with Rig.Build, which resets Host and clears Rig.Log, so scene objects never
/// carry over from one test to the next. Tests that set Time.timeScale rely on the assembly
/// attribute in Rig that stops tests from running in parallel.
/// </summary>
public class RulesTests
{
    // ---------------- Data: damage, invulnerability, freeze, parry ----------------

    static Data Body()
    {
        // The builder lambda runs inside Rig.Build, during the scene load that Build starts and
        // steps one frame, so d is assigned by the time Body returns it.
        Data d = null;
        Rig.Build(() =>
        {
            // Gravity is switched off on the next line so that frames stepped by Host.Run leave
            // the body still, and the velocity checks in the freeze test only see what the game
            // code sets.
            var go = new GameObject("Body", typeof(Rigidbody2D), typeof(Animator), typeof(AlphaController));
            go.GetComponent<Rigidbody2D>().gravityScale = 0;
            d = Rig.AddData(go);
        });
        return d;
    }

    /// <summary>A hitbox of another object, dealing the given damage.</summary>
    static Attack Hit(int damage)
    {
        var box = new GameObject("Hitbox");
        // The hitbox is parented to a separate "Foe" object, so the attacker is never the body
        // being hit; the hurt log shows the hitbox's own name, "Hitbox".
        box.transform.SetParent(new GameObject("Foe").transform);
        var a = box.AddComponent<Attack>();
        a.Damage = damage;
        return a;
    }

    /// <summary>
    /// Trace with 100 health, 30 damage and 0.5 s invulnerability: the first hit leaves 70, the
    /// hits at 0 s and 0.45 s are ignored, and the flag clears after 0.55 s. The next hit leaves
    /// 40, and a hit of exactly 40 then kills.
    /// </summary>
    [Fact]
    public void TakeDamage_HurtsThenIgnoresHitsForInvulnerableDurationOfRealTime_AndAHitOfAllHealthKills()
    {
        var d = Body();
        var log = new List<string>();
        d.OnTakeDamage.AddListener(t => log.Add("hurt by " + t.name));
        d.OnHealthChange.AddListener(x => log.Add("health " + x.currentHealth));
        d.OnDie.AddListener(() => log.Add("die"));
        var hit = Hit(30);

        d.TakeDamage(hit);
        Assert.Equal(new[] { "hurt by Hitbox", "health 70" }, log);
        Assert.True(d.invulnerable);
        d.TakeDamage(hit);
        Time.timeScale = 0;                 // the invulnerability runs out in real time
        // Although time is paused, 0.45 real seconds pass, which is still under the 0.5 s window,
        // so the third hit is ignored and health stays 70.
        Host.Run(0.45f);
        d.TakeDamage(hit);
        Assert.Equal(70, d.currentHealth);
        // The total is now 0.55 real seconds, past the 0.5 s window.
        Host.Run(0.1f);
        Assert.False(d.invulnerable);

        d.TakeDamage(hit);                  // 40 left
        Host.Run(0.6f);
        log.Clear();
        d.TakeDamage(Hit(40));              // exactly the health left
        // The expected order shows that a lethal hit raises OnDie before OnHealthChange and raises
        // no OnTakeDamage, since the log was cleared just before it.
        Assert.Equal(new[] { "die", "health 0" }, log);
        Assert.Equal(0, d.currentHealth);
        Rig.NoErrors();
    }

    /// <summary>
    /// The counter counts down from globelParryTime, which is 5. At 4.5, half a second into the
    /// window, the hit is dropped; at 4.4 it lands. Frozen health then goes 90 → 71 after a 19 hit,
    /// which does not thaw, and 71 → 51 after a 20 hit, which does.
    /// </summary>
    [Fact]
    public void TakeDamage_IgnoredInFirstHalfSecondOfParryWindow_AndOnlyHitsOfTwentyOrMoreThaw()
    {
        var d = Body();
        d.invulnerableDuration = 0;         // each hit's invulnerability ends at the next frame
        var parry = new List<bool>();
        d.OnParry.AddListener(parry.Add);
        d.isParry = true;
        d.globelParryCounter = 4.5f;
        d.TakeDamage(Hit(10));
        Assert.Equal(100, d.currentHealth);
        d.globelParryCounter = 4.4f;
        d.TakeDamage(Hit(10));
        Assert.Equal(90, d.currentHealth);
        Assert.False(d.isParry);            // a hit ends the parry
        // The parry's end is reported once through OnParry with false, and the counter is reset to
        // 0.
        Assert.Equal(new[] { false }, parry);
        Assert.Equal(0, d.globelParryCounter);
        // This frame lets the zero-length invulnerability from the last hit lapse, so the freeze
        // that follows is not refused.
        Host.Frame();

        int breaks = 0;
        d.BreakFrozen.AddListener(() => breaks++);
        d.Frozen();
        d.TakeDamage(Hit(19));
        // This frame clears the 19 hit's invulnerability so that the 20 hit is not ignored. The 19
        // hit itself still lowers health while the body stays frozen.
        Host.Frame();
        Assert.True(d.isFrozen);
        Assert.Equal(0, d.anim.speed);
        d.TakeDamage(Hit(20));
        Assert.False(d.isFrozen);
        Assert.Equal(1, d.anim.speed);
        Assert.Equal(1, breaks);
        Assert.Equal(51, d.currentHealth);
    }

    /// <summary>
    /// The freeze asked for under invulnerability raises nothing. The second request starts a 2 s
    /// freeze, and the third, 1 s later, neither restarts the timer nor raises OnFrozen again, so
    /// "frozen Body" appears only once in the log.
    /// </summary>
    [Fact]
    public void Frozen_IsRefusedWhileInvulnerable_KeepsItsTimer_AndThawsWithBreakFrozenThenKnockOut()
    {
        var d = Body();
        var log = new List<string>();
        d.OnFrozen.AddListener(t => log.Add("frozen " + t.name));
        d.BreakFrozen.AddListener(() => log.Add("break"));
        d.OnKnockOut.AddListener(() => log.Add("knockout"));
        d.invulnerable = true;
        d.invulnerableCounter = 0.2f;
        d.Frozen();
        Assert.False(d.isFrozen);
        Assert.Equal(1, d.anim.speed);
        // 0.25 s outlasts the 0.2 s left on the invulnerability counter, so the next Frozen call
        // is accepted.
        Host.Run(0.25f);

        d.Frozen();
        d.rb.isKinematic = true;
        // Velocity and isKinematic are set after the freeze starts. The assertions then show the
        // freeze holds velocity at zero and that the thaw sets isKinematic back to false.
        d.rb.velocity = new Vector2(5, 0);
        Host.Run(1);
        d.Frozen();                         // no restart: about 1 s is left
        Assert.InRange(d.frozeCounter, 0.95f, 1.05f);
        Assert.Equal(Vector2.zero, d.rb.velocity);
        Assert.Equal(0, d.anim.speed);
        Time.timeScale = 0;                 // the freeze counts real time
        // 0.9 real seconds leave about 0.1 s of the 2 s freeze, so the body is still frozen; 0.15
        // s more ends it.
        Host.Run(0.9f);
        Assert.True(d.isFrozen);
        Host.Run(0.15f);
        Assert.False(d.isFrozen);
        Assert.Equal(1, d.anim.speed);
        Assert.False(d.rb.isKinematic);
        Assert.Equal(new[] { "frozen Body", "break", "knockout" }, log);
    }

    /// <summary>
    /// Trace: Parry sets timeScale to 0.1 and fixedDeltaTime to 0.002, which is 0.02 scaled by 0.1.
    /// At 0.25 real seconds time is still slow; at 0.35 both values are back. isParry holds at 4.85
    /// s and ends by 5.1 s, past the 5 s globelParryTime.
    /// </summary>
    [Fact]
    public void Parry_SlowsTimeForThreeTenthsOfARealSecond_AndHoldsTheParryForGlobelParryTime()
    {
        var d = Body();
        var parry = new List<bool>();
        d.OnParry.AddListener(parry.Add);
        d.Parry();
        Assert.Equal(0.1f, Time.timeScale);
        Assert.Equal(0.002, Time.fixedDeltaTime, 6);
        Assert.True(d.isParry);
        Assert.True(d.invulnerable);
        Assert.True(parry.Last());
        Host.Run(0.25f);
        Assert.Equal(0.1f, Time.timeScale);
        Host.Run(0.1f);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0.02f, Time.fixedDeltaTime);

        Host.Run(4.5f);
        Assert.True(d.isParry);
        Host.Run(0.25f);
        Assert.False(d.isParry);
        Assert.False(parry.Last());

        // Once the body is frozen, Parry is refused and leaves timeScale alone.
        d.Frozen();                         // no parry while frozen
        d.Parry();
        Assert.False(d.isParry);
        Assert.Equal(1f, Time.timeScale);
        Rig.NoErrors();
    }

    // ---------------- Spawner and SpawnerMobile: the skill-ball row ----------------

    static readonly string[] Kinds = { "slash", "stand", "jab", "ding", "solidStone" };

    /// <summary>A row of the given type under a canvas, with one prefab per ball kind; with
    /// maxChildren 0 it spawns nothing, and the test fills it.</summary>
    static Component Row(Type type, List<(int, int)> got, int max = 0, int batch = 0, float interval = 1000, float scale = 1)
    {
        // The row is dynamic so that the same code can set the fields of Spawner and SpawnerMobile
        // by name without a shared type.
        dynamic s = null;
        Rig.Build(() =>
        {
            var canvas = new GameObject("Canvas", typeof(Canvas));
            // The canvas scale is used later, at 326, where the close-up spacing is scaled by it.
            canvas.GetComponent<Canvas>().scaleFactor = scale;
            var go = new GameObject("Row");
            go.transform.SetParent(canvas.transform);
            var point = new GameObject("SpawnPoint");
            // The spawn point's x of 100 is where the first ball of the row ends up after closing
            // up.
            point.transform.position = new Vector3(100, 50);
            s = go.AddComponent(type);
            s.spawnPoint = point.transform;
            // Each prefab is tagged with its kind, so Fill can pick prefabs by tag and Tags can
            // read back the order of the row.
            s.childPrefabs1 = Kinds.Select(k => Host.AsAsset(new GameObject(k) { tag = k })).ToArray();
            s.comboTip = new GameObject("ComboTip");
            s.maxChildren = max;
            s.batchCount = batch;
            // The default interval of 1000 s is far longer than any Host.Run in these tests.
            s.spawnInterval = interval;
            s.moveDuration = 0.2f;
            ((UnityEvent<int, int>)s.returnEvent).AddListener((code, count) => got.Add((code, count)));
        });
        return s;
    }

    static List<GameObject> Balls(Component s) => (List<GameObject>)Scenes.Get(s, "spawnedChildren");

    /// <summary>Puts balls of the given tags in the row, as the spawn coroutine would.</summary>
    static List<GameObject> Fill(Component s, params string[] tags)
    {
        var prefabs = (GameObject[])Scenes.Get(s, "childPrefabs1");
        var at = ((Transform)Scenes.Get(s, "spawnPoint")).position;
        var row = tags.Select(t => UnityEngine.Object.Instantiate(prefabs.First(p => p.tag == t), at, Quaternion.identity, s.transform)).ToList();
        // The row is handed a copy of the list, while the caller keeps the original. Removing a
        // ball from the row therefore leaves the test's references in place, which lets 325 see
        // destroyed balls compare equal to null.
        Scenes.Set(s, "spawnedChildren", row.ToList());
        return row;
    }

    static string[] Tags(Component s) => Balls(s).Select(b => b.tag).ToArray();

    /// <summary>
    /// Trace: the first batch of 3 arrives at start. After 1.05 s a second batch of 3 would make 6,
    /// which is capped at maxChildren 5, and one more interval adds nothing.
    /// </summary>
    [Theory, InlineData(typeof(Spawner)), InlineData(typeof(SpawnerMobile))]
    public void Spawning_AddsABatchEachIntervalButNeverBeyondMaxChildren(Type type)
    {
        var s = Row(type, new List<(int, int)>(), max: 5, batch: 3, interval: 1);
        Assert.Equal(3, Balls(s).Count);
        Host.Run(1.05f);
        Assert.Equal(5, Balls(s).Count);
        Host.Run(1);
        Assert.Equal(5, Balls(s).Count);
        foreach (GameObject b in Balls(s)) Assert.Contains(b.tag, Kinds);
    }

    /// <summary>
    /// Check counts positions from 1. Row positions 1–9 are jab, stand, stand, jab, then five
    /// slashes. Check(2) clears both stands, each reported as (2, 2). The row becomes jab, jab and
    /// five slashes at positions 3–7. Check(7) clears four, each reported as (1, 4), leaving the
    /// slash at position 3 for Check(3).
    /// </summary>
    [Theory, InlineData(typeof(Spawner)), InlineData(typeof(SpawnerMobile))]
    public void Check_ClearsTheBallWithUpToFourEqualNeighbours_AndTheRestCloseUp(Type type)
    {
        var got = new List<(int, int)>();
        var row = Row(type, got, scale: 0.5f);
        dynamic s = row;
        var balls = Fill(row, "jab", "stand", "stand", "jab", "slash", "slash", "slash", "slash", "slash");
        s.combo = 1;
        s.Check(2, false);                  // both stands, not the jabs around them
        Assert.Equal(new[] { (2, 2), (2, 2) }, got);
        Assert.Equal(0, (int)s.combo);      // a plain hit ends a parry combo
        got.Clear();
        s.Check(7, false);                  // the last of five slashes: four go
        Assert.Equal(Enumerable.Repeat((1, 4), 4), got);
        got.Clear();
        s.Check(3, false);                  // the fifth slash, now alone
        Assert.Equal(new[] { (1, 1) }, got);
        Assert.Equal(new[] { "jab", "jab" }, Tags(row));
        got.Clear();
        // With only two balls left, positions 0, -1 and 3 are outside the row, so no event is
        // raised and nothing is removed.
        foreach (int num in new[] { 0, -1, 3 }) s.Check(num, false);
        Assert.Empty(got);
        Assert.Equal(2, Balls(row).Count);

        // 0.3 s is longer than the 0.2 s moveDuration. By then the cleared balls are destroyed and
        // the two jabs, at indices 0 and 3 of the original list, have closed up: one at the spawn
        // x and one a spacing to its right.
        Host.Run(0.3f);
        Assert.All(balls.Where((b, i) => i != 0 && i != 3), b => Assert.True(b == null));
        float spacing = (float)s.pixelSpacing * 0.5f;   // pixels times the canvas scale
        Assert.Equal(100, balls[0].transform.position.x, 3);
        Assert.Equal(100 + spacing, balls[3].transform.position.x, 3);
    }

    [Theory, InlineData(typeof(Spawner)), InlineData(typeof(SpawnerMobile))]
    public void Check_ParryTakesOnlyTheChosenBall_Guard1FirstThenGuard2(Type type)
    {
        var got = new List<(int, int)>();
        var row = Row(type, got);
        dynamic s = row;
        Fill(row, "slash", "slash", "stand", "stand", "jab", "jab", "slash");
        var combos = new List<int>();
        // Each parry at position 1 takes only the front ball, reporting a count of 1, so six calls
        // consume all but the final slash. Guard1 codes raise the combo to 1 and Guard2 codes set
        // it back to 0.
        for (int i = 0; i < 6; i++)
        {
            s.Check(1, true);
            combos.Add((int)s.combo);
        }
        // slashGuard1, slashGuard2, standGuard1, standGuard2, jabGuard2 twice
        Assert.Equal(new[] { (6, 1), (7, 1), (8, 1), (9, 1), (10, 1), (10, 1) }, got);
        Assert.Equal(new[] { 1, 0, 1, 0, 1, 1 }, combos);   // a second jab keeps the combo
        Assert.Equal(new[] { "slash" }, Tags(row));
    }

    [Theory, InlineData(typeof(Spawner)), InlineData(typeof(SpawnerMobile))]
    public void Check_ParryComboWindowClosesAfterFourRealSeconds(Type type)
    {
        var got = new List<(int, int)>();
        var row = Row(type, got);
        dynamic s = row;
        Fill(row, "slash", "slash", "slash", "slash", "slash");
        var tip = (GameObject)s.comboTip;
        // This opens the first combo window; combo becomes 1 and the tip is shown.
        s.Check(1, true);
        Time.timeScale = 0;                 // paused: the window still closes
        Host.Run(3.9f);
        Assert.Equal(1, (int)s.combo);
        Assert.True(tip.activeSelf);
        Host.Run(0.2f);
        Assert.Equal(0, (int)s.combo);
        Assert.False(tip.activeSelf);
        s.Check(1, true);
        Host.Run(1);
        s.Check(1, true);                   // Guard2 ends that combo
        Host.Run(1);
        s.Check(1, true);                   // a new one, 2 s into the earlier window
        // The clock is now 4.1 s after the first window opened but only 2.1 s into the newest one.
        Host.Run(2.1f);
        Assert.Equal(1, (int)s.combo);      // the earlier window's reset does not clear it
        // The second event is again Guard1 (6) because the timeout had already reset the combo to
        // 0.
        Assert.Equal(new[] { (6, 1), (6, 1), (7, 1), (6, 1) }, got);
    }

    // ---------------- PlayerDamageMultiplier ----------------

    [Fact]
    public void DamageBoost_MultipliesTheFourHitboxesFromTheirOriginals_ForThreeSecondsOfScaledTime()
    {
        PlayerDamageMultiplier m = null;
        Rig.Build(() =>
        {
            m = new GameObject("Player").AddComponent<PlayerDamageMultiplier>();
            Rig.Hitboxes(m);
        });
        // These local functions read the live damages and build the expected values for factor f
        // from the base 10, 20, 30 and 40 set by Rig.Hitboxes.
        int[] Damage() => new[] { m.normalSlashAttack.Damage, m.standAttack.Damage, m.jabAttack.Damage, m.slashGuard2.Damage };
        int[] Times(int f) => new[] { 10 * f, 20 * f, 30 * f, 40 * f };

        // A count of 2 to 4 balls multiplies by that count, while 1 or 5 gives the base damages.
        // The 2 → 4 step giving 40 rather than 80 shows each factor is applied to the originals,
        // not compounded.
        foreach (var (balls, factor) in new[] { (1, 1), (5, 1), (2, 2), (4, 4), (3, 3) })
        {
            m.HandleAttackWithMultiplier(balls);
            Assert.Equal(Times(factor), Damage());
        }
        Time.timeScale = 0.5f;              // 3 s of game time take 6 real seconds
        // At half speed, 5.8 real seconds are 2.9 game seconds, so the ×3 boost still holds; 0.4 s
        // more makes 3.1, and the base damages return.
        Host.Run(5.8f);
        Assert.Equal(Times(3), Damage());
        Host.Run(0.4f);
        Assert.Equal(Times(1), Damage());

        Time.timeScale = 1;
        m.HandleAttackWithMultiplier(2);
        Host.Run(2);
        m.HandleAttackWithMultiplier(4);    // restarts the 3 s
        Host.Run(2);
        // Four seconds after the first boost, ×4 still holds. Without the restart the boost would
        // have ended at 3 s.
        Assert.Equal(Times(4), Damage());
        Host.Run(1.1f);
        Assert.Equal(Times(1), Damage());
    }

    // ---------------- Character.AttackManager ----------------

    static readonly string[] SkillStates =
    {
        "slash", "heavyAttack", "heavyAttack2", "heavyAttack3", "stand", "jab", "instantStand", "instantJab",
        "slashGuard1", "slashGuard2", "standGuard1", "standGuard2", "jabGuard2", "ding", "solidStone",
    };

    /// <summary>
    /// The expected string is the animator's current state followed by the flags present, in this
    /// fixed order: attack, heavy, spell, invulnerable, bodyOff, parry. For example, index 2 with 3
    /// balls gives stand, but instantStand under a perfect dodge. Guard indices 6, 8 and 10 with 2
    /// balls stay idle and keep the parry.
    /// </summary>
    [Theory]
    [InlineData(1, 4, false, "slash attack heavy parry", "multi")]
    [InlineData(1, 3, false, "heavyAttack attack parry", "multi")]
    [InlineData(2, 3, true, "instantStand attack parry", "multi")]
    [InlineData(2, 4, false, "heavyAttack2 attack heavy parry", "multi")]
    [InlineData(2, 3, false, "stand attack parry", "multi")]
    [InlineData(3, 4, true, "instantJab attack parry", "multi")]
    [InlineData(3, 4, false, "heavyAttack3 attack heavy parry", "multi")]
    [InlineData(3, 3, true, "jab attack parry", "multi")]
    [InlineData(3, 1, false, "jab attack parry", "voice")]
    [InlineData(6, 1, false, "slashGuard1 attack bodyOff", null)]
    [InlineData(6, 2, false, "idle parry", "multi")]
    [InlineData(7, 2, false, "slashGuard2 attack", "multi")]
    [InlineData(8, 1, false, "standGuard1 attack bodyOff", null)]
    [InlineData(8, 2, false, "idle parry", "multi")]
    [InlineData(9, 2, false, "standGuard2 attack", "multi")]
    [InlineData(10, 1, false, "jabGuard2 attack bodyOff", null)]
    [InlineData(10, 2, false, "idle parry", "multi")]
    [InlineData(4, 1, false, "ding spell parry", null)]
    [InlineData(5, 1, false, "solidStone spell invulnerable bodyOff parry", null)]
    public void AttackManager_PicksTheVariantByIndexBallsAndPerfectDodge(int index, int balls, bool perfectDodge, string expected, string sound)
    {
        Character c = null;
        Animator anim = null;
        var heard = new List<string>();
        var reading = new List<(int, int)>();
        Rig.Build(() =>
        {
            var go = new GameObject("Player", typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(PhysicsCheck), typeof(Animator)) { tag = "Player" };
            go.GetComponent<Rigidbody2D>().gravityScale = 0;
            anim = go.GetComponent<Animator>();
            // idle is the looping state, and each skill name gets its own state, so CurrentState
            // names whichever trigger the animator took.
            anim.AddState("idle", 1, true);
            foreach (var s in SkillStates) anim.AddState(s, 1, false);
            var animation = go.AddComponent<PlayerAnimation>();
            var data = Rig.AddData(go);
            data.invulnerableDuration = 1;
            var audio = go.AddComponent<PlayerAudio>();
            // Both audio events share one listener, so heard records a clip whichever event plays
            // it.
            audio.playerAudioEvent = audio.enemyAudioEvent = Rig.Sound(heard);
            audio.multi_attack = AudioClip.Create("multi");
            audio.wk_voice_attack = AudioClip.Create("voice");
            Rig.Hitboxes(go.AddComponent<PlayerDamageMultiplier>());
            c = go.AddComponent<Character>();
            c.rb = go.GetComponent<Rigidbody2D>();
            c.boxColl = go.GetComponent<BoxCollider2D>();
            c.physicsCheck = go.GetComponent<PhysicsCheck>();
            c.playerAnimation = animation;
            c.data = data;
            c.reading.AddListener((i, n) => reading.Add((i, n)));
        });
        c.data.isParry = true;
        // Every case starts inside a full parry window, so the "parry" flag shows whether the
        // skill ended the parry.
        c.data.globelParryCounter = 5;
        c.isPerfectDodge = perfectDodge;

        c.AttackManager(index, balls);
        Host.Frame();                       // the trigger takes effect at the animator's update
        var flags = new[] { anim.CurrentState, c.isAttack ? "attack" : null, c.isHeavyAttack ? "heavy" : null,
            c.isSpell ? "spell" : null, c.data.invulnerable ? "invulnerable" : null,
            c.boxColl.enabled ? null : "bodyOff", c.data.isParry ? "parry" : null };
        Assert.Equal(expected, string.Join(" ", flags.Where(f => f != null)));
        // The reading event fires exactly once and carries the same index and ball count that were
        // passed in.
        Assert.Equal(new[] { (index, balls) }, reading);
        Assert.Equal(sound == null ? new string[0] : new[] { sound }, heard);
        Rig.NoErrors();
    }

    // ---------------- The enemy's distance bands ----------------

    static (WuKong2, Transform) Boss(float distance)
    {
        WuKong2 e = null;
        Transform target = null;
        Rig.Build(() =>
        {
            // The enemy stays at the origin, and the target is placed distance units to its right.
            var go = new GameObject("WuKong2", typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(Animator), typeof(PhysicsCheck)) { tag = "Enemy" };
            go.GetComponent<Rigidbody2D>().gravityScale = 0;
            go.GetComponent<Animator>().AddState("idle", 1, true);
            Rig.AddData(go);
            var audio = go.AddComponent<EnemyAudio>();
            audio.enemyAudioEvent = audio.playerAudioEvent = Rig.Sound(new List<string>());
            e = go.AddComponent<WuKong2>();
            e.walkSpeed = 10;
            // The target's box is on the layer the enemy looks for, in sight on its right.
            target = new GameObject("Target", typeof(BoxCollider2D)) { layer = 3 }.transform;
            target.position = new Vector3(distance, 0);
            (e.target, e.attackLayer, e.checkSize, e.checkDistance) = (target, 1 << 3, new Vector2(10, 10), 200);
        });
        return (e, target);
    }

    /// <summary>
    /// This reads the enemy's currentState member and returns the name of its runtime type, such as
    /// "EnemyIdleState".
    /// </summary>
    static string State(Enemy e) => Scenes.Get(e, "currentState").GetType().Name;

    /// <summary>
    /// Trace: no decision is made at 0.5 s, and one has been made by 0.7 s. 120 leads to run, 90 to
    /// move and 60 to combo, while training mode keeps the enemy idle at 60.
    /// </summary>
    [Theory]
    [InlineData(120, false, "EnemyRunState")]
    [InlineData(90, false, "EnemyMoveState")]
    [InlineData(60, false, "EnemyComboState")]
    [InlineData(60, true, "EnemyIdleState")]
    public void EnemyIdle_DecidesByDistanceEverySixTenthsOfASecond_UnlessInTrainingMode(float distance, bool training, string next)
    {
        var (e, _) = Boss(distance);
        e.trainingMode = training;
        Host.Run(0.5f);
        Assert.Equal("EnemyIdleState", State(e));
        Host.Run(0.2f);
        Assert.Equal(next, State(e));
    }

    [Fact]
    public void EnemyMove_BacksOffAtFiftyOrCloser_AndGoesIdleFromFiftyToEighty()
    {
        var (e, target) = Boss(90);
        Host.Run(0.7f);
        Assert.Equal("EnemyMoveState", State(e));
        // Moving the target to 40 ahead puts it within 50 units, which is the back-off band.
        target.position = e.transform.position + new Vector3(40, 0);
        Host.Run(0.35f);
        Assert.Equal("EnemyMoveState", State(e));
        Assert.True(e.back && !e.front);
        Assert.True(e.anim.GetBool("walkBack"));
        Assert.True(e.rb.velocity.x < 0);   // away from the target on its right
        // At 70 ahead the target is in the 50–80 band, which sends the enemy to idle.
        target.position = e.transform.position + new Vector3(70, 0);
        Host.Run(0.35f);
        Assert.Equal("EnemyIdleState", State(e));
        Rig.NoErrors();
    }

    [Fact]
    public void EnemyRun_GoesIdleAndStopsWhenThePlayerIsBehindIt_AndStaysIdleWhileItIs()
    {
        var (e, target) = Boss(120);
        Host.Run(0.7f);
        Assert.Equal("EnemyRunState", State(e));
        // The target now sits 60 units behind the enemy, on its left.
        target.position = e.transform.position - new Vector3(60, 0);
        Host.Run(0.1f);
        Assert.Equal(("EnemyIdleState", 0f, false), (State(e), e.rb.velocity.x, e.anim.GetBool("runFront")));
        // A full second covers at least one more 0.6 s decision, and the enemy still stays idle
        // while the target is behind it.
        Host.Run(1);
        Assert.Equal("EnemyIdleState", State(e));
        Rig.NoErrors();
    }

    [Fact]
    public void EnemyHit_WithNoPlayerAssigned_GoesToHurtAndZoomsOut()
    {
        var (e, target) = Boss(60);
        var sizes = new List<int>();
        e.cameraSizeChange.AddListener(sizes.Add);
        // The target transform stands in as the attacker; the event is expected to be raised
        // exactly once, with 2.
        e.OnTakeDamage(target);
        Assert.Equal("EnemyHurtState", State(e));
        Assert.Equal(new[] { 2 }, sizes);
        Rig.NoErrors();
    }

    // ---------------- SceneLoader ----------------

    [Fact]
    public void SceneLoader_DropsRequestsWhileLoading_AndRaisesLoadEventsOnlyForLocations()
    {
        var log = new List<string>();
        var load = ScriptableObject.CreateInstance<SceneLoadEvent>();
        GameSceneEvent menu = null, a = null, b = null;
        GameSceneEvent Scene(string name, SceneType type)
        {
            Host.RegisterScene(name, () => new GameObject(name));
            var s = ScriptableObject.CreateInstance<GameSceneEvent>();
            s.sceneType = type;
            s.sceneReference = new AssetReference(name);
            return s;
        }
        Rig.Build(() =>
        {
            menu = Scene("Menu", SceneType.Menu);
            a = Scene("A", SceneType.Location);
            b = Scene("B", SceneType.Location);
            var loader = new GameObject("Loader").AddComponent<SceneLoader>();
            loader.mainmenuScene = menu;
            loader.loadEvent = load;
            loader.fadeDuration = 0.5f;
            loader.afterLoadedEvent = Rig.Void(() => log.Add("afterLoaded"));
            loader.newGameEvent = Rig.Void(() => log.Add("newGame"));
            loader.fadeEvent = ScriptableObject.CreateInstance<FadeEvent>();
            loader.fadeEvent.OnEventRaised += (color, _, toBlack) =>
                log.Add($"fade {(toBlack ? "in" : "out")} to {color} over {string.Join(",", Host.LoadedScenes)}");
        });
        // This extra frame lets the loader bring in the main menu. The Rig scene stays loaded
        // alongside whichever scene the loader swaps in.
        Host.Frame();
        Assert.Equal(new[] { "Rig", "Menu" }, Host.LoadedScenes);

        load.RaiseLoadRequestEvent(a, true);
        load.RaiseLoadRequestEvent(b, true);   // arrives while A loads: dropped
        Host.Run(1);
        Assert.Equal(new[] { "Rig", "A" }, Host.LoadedScenes);
        // With fading on, the screen fades to black while the old scene is still loaded and clears
        // once the new one is in. afterLoaded is raised before newGame.
        Assert.Equal(new[] { "fade in to RGBA(0, 0, 0, 1) over Rig,Menu", "fade out to RGBA(0, 0, 0, 0) over Rig,A",
            "afterLoaded", "newGame" }, log);

        log.Clear();
        Time.timeScale = 0;                    // leaving a paused battle
        load.RaiseLoadRequestEvent(menu, false);
        Host.Run(1);
        Assert.Equal(new[] { "Rig", "Menu" }, Host.LoadedScenes);
        // Passing false gives no fade lines. Loading Menu raises neither afterLoaded nor newGame,
        // since those follow only Location scenes.
        Assert.Empty(log);
        Assert.Equal(1, Time.timeScale);

        load.RaiseLoadRequestEvent(b, false);  // taken again once a load is done
        Host.Run(1);
        Assert.Equal(new[] { "Rig", "B" }, Host.LoadedScenes);
        Assert.Equal(new[] { "afterLoaded", "newGame" }, log);
    }

    // ---------------- TimeManager and CameraControl ----------------

    [Fact]
    public void Timer_ShowsMinutesSecondsMilliseconds_AndCountsWhilePaused()
    {
        // Trace: 61.5 s is 1 min, 1 s and 500 ms. The pattern accepts 4xx or 5xx in the last field
        // to allow for frame steps. After StopTimer the text stays unchanged.
        TimeManager timer = null;
        TMP_Text text = null;
        Rig.Build(() =>
        {
            timer = new GameObject("Timer").AddComponent<TimeManager>();
            timer.timerText = text = new GameObject("Text").AddComponent<TextMeshProUGUI>();
        });
        timer.StartTimer();
        Time.timeScale = 0;
        Host.Run(61.5f);
        Assert.Matches(@"^01:01:[45]\d\d$", text.text);
        timer.StopTimer();
        string shown = text.text;
        Host.Run(1);
        Assert.Equal(shown, text.text);
    }

    [Fact]
    public void CameraZoom_OneEasesToMaxAndTwoToMin_OverZoomDurationOfScaledTime()
    {
        CameraControl cam = null;
        Rig.Build(() =>
        {
            var go = new GameObject("Camera", typeof(CinemachineConfiner2D), typeof(CinemachineCameraOffset), typeof(CinemachineRecomposer));
            cam = go.AddComponent<CameraControl>();
            cam.cameraShakeEvent = Rig.Void();
            cam.afterLoadedEvent = Rig.Void();
            cam.zoomDuration = 1;
            cam.minOffsetY = 0;
            cam.maxOffsetY = 4;
            cam.minZoomScale = 1;
            cam.maxZoomScale = 2;
        });
        var offset = cam.GetComponent<CinemachineCameraOffset>();
        var zoom = cam.GetComponent<CinemachineRecomposer>();
        // The camera starts at the minimum offset of 0 and zoom of 1.
        Assert.Equal((0f, 1f), (offset.m_Offset.y, zoom.m_ZoomScale));

        cam.CameraZoom(1);
        Time.timeScale = 0;
        Host.Run(0.5f);
        // Under pause the zoom has barely moved, since it counts scaled time.
        Assert.InRange(offset.m_Offset.y, 0, 0.1f);
        Time.timeScale = 1;
        Host.Run(0.5f);
        // Half of the 1 s zoomDuration puts the offset near the midpoint of 0–4 and the zoom near
        // the midpoint of 1–2.
        Assert.InRange(offset.m_Offset.y, 1.8f, 2.2f);
        Assert.InRange(zoom.m_ZoomScale, 1.4f, 1.6f);
        Host.Run(0.6f);
        // After more than the full duration, both values rest exactly on their maximums.
        Assert.Equal((4f, 2f), (offset.m_Offset.y, zoom.m_ZoomScale));

        cam.CameraZoom(2);
        // CameraZoom(2) eases both values back to their minimums within 1.1 s.
        Host.Run(1.1f);
        Assert.Equal((0f, 1f), (offset.m_Offset.y, zoom.m_ZoomScale));
    }
}
