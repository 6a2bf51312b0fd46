// The battle jobs, one test each, played through the example host as a player would:
// Session.Start(seed), typed commands, then a look at the game's own components or the `show` text.
#if UNITY_STANDALONE_WIN
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cinemachine;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using V = Scenes.Values;

public class BattleJobTests
{
    readonly List<string> log = new List<string>();
    const string Train = "click Train;wait 2.5";

    string Play(int seed, string commands)
    {
        Host.Log = line => log.Add(line);
        Session.Start(seed);
        return Do(commands);
    }

    static string Do(string commands) => string.Concat(commands.Split(';').Select(c => Session.Execute(c.Trim())));

    /// <summary>Runs frames until the condition holds, at most the given seconds of real time.</summary>
    static bool Until(Func<bool> done, float seconds)
    {
        for (int frames = (int)(seconds * 60); !done(); frames--)
        {
            if (frames <= 0) return false;
            Session.Execute("wait 0.017");
        }
        return true;
    }

    void NoErrors() => Assert.DoesNotContain(log, line => line != null && line.Contains("Exception"));

    static Character P => Object.FindObjectOfType<Character>();
    static Enemy E => Object.FindObjectOfType<Enemy>();
    static AudioManager Audio => Object.FindObjectOfType<AudioManager>();
    static string Anim(Component c) => c.GetComponent<Animator>().CurrentState;
    static string State(Enemy e) => Scenes.Get(e, "currentState").GetType().Name;
    static string Clip(AudioSource s) => s.isPlaying ? s.clip.name : "-";
    static float Distance => Mathf.Abs(E.transform.position.x - P.transform.position.x);

    static Color Tint(Component c)
    {
        var block = new MaterialPropertyBlock();
        c.GetComponentInChildren<SpriteRenderer>().GetPropertyBlock(block);
        return block.GetColor("_Color");
    }

    /// <summary>The key of the first ball in the Windows row with one of the tags, and its tag.</summary>
    static (string key, string tag) Ball(params string[] tags)
    {
        var row = ((List<GameObject>)Scenes.Get(Object.FindObjectOfType<Spawner>(), "spawnedChildren")).Select(b => b.tag).ToList();
        int i = row.FindIndex(tags.Contains);
        Assert.True(i >= 0, $"no {string.Join("/", tags)} ball in the row: {string.Join(" ", row)}");
        return ("press " + (i + 1) % 10, row[i]);
    }

    static string Key(params string[] tags) => Ball(tags).key;

    static bool Free(Character p) => !p.isAttack && !p.isEvade && !p.isSpell && !p.isHurt && !p.data.invulnerable;

    /// <summary>Walks right to x (60 in Train: about 90 in front of the enemy, in reach of its attacks).</summary>
    static void WalkTo(float x)
    {
        Do("hold d");
        Assert.True(Until(() => P.transform.position.x >= x, 5));
        Do("release d");
        Assert.True(Until(() => Free(P), 2));
    }

    /// <summary>The enemy slashes (b) and the player counters (l) into it: a parry.</summary>
    static void Parry()
    {
        WalkTo(60);
        Do("press b;wait 0.2;press l");
        Assert.True(Until(() => Time.timeScale < 1, 1), "no parry");
    }

    [Fact]
    public void Parry_SlowsTime_LightsUp_Fades_ThenTheSkillKeysGiveGuard1AndGuard2()
    {
        Play(1, Train);
        var (p, light, tip) = (P, Object.FindObjectOfType<ParryLight>().lightTip, Object.FindObjectOfType<Spawner>().comboTip);
        Parry();
        float parried = Time.unscaledTime, faded = 1;
        Assert.Equal(0.1f, Time.timeScale, 3);
        Assert.True(p.data.isParry && light.enabled);
        Assert.True(Until(() => Time.timeScale == 1, 1));
        Assert.InRange(Time.unscaledTime - parried, 0.28f, 0.33f);                  // 0.3 s of real time
        Until(() => (faded = Math.Min(faded, Tint(p).a)) < 0, 1.5f);               // watch the sprite for 1.5 s
        Assert.Equal(V.MinAlpha, faded, 3);                                         // it faded to minAlpha, and came back
        Assert.Equal(1, Tint(p).a);
        Assert.True(Until(() => !p.data.isParry, V.ParryTime));                   // held until globelParryTime
        Assert.InRange(Time.unscaledTime - parried, V.ParryTime - 0.05f, V.ParryTime + 0.05f);
        Assert.False(light.enabled);

        Parry();
        Assert.True(Until(() => Free(p), 2));
        var (key, tag) = Ball("slash", "stand", "jab");
        Do(key + ";wait 0.05");
        Assert.Equal(new Dictionary<string, string> { ["slash"] = "slashGuard1", ["stand"] = "standGuard1", ["jab"] = "jabGuard2" }[tag], Anim(p));
        Assert.True(tip.activeSelf);
        Assert.False(p.data.isParry || light.enabled);

        Parry();                                                                    // within 4 s of the first
        Assert.True(Until(() => Free(p), 2));
        Assert.True(tip.activeSelf);
        Do(Key("slash", "stand") + ";wait 0.05");
        Assert.Contains(Anim(p), new[] { "slashGuard2", "standGuard2" });
        Assert.False(tip.activeSelf);                                               // the combo is cleared
        NoErrors();
    }

    [Fact]
    public void Spells_DingFreezesTheEnemyUntilFrozeDuration_StoneTurnsThePlayerDarkAndKnocksTheAttackerBack()
    {
        Play(1, Train);
        WalkTo(60);
        var (p, e, audio) = (P, E, Audio);
        var ding = Host.Objects.Select(g => g.GetComponent<DingEffect>()).First(d => d != null);
        Do(Key("ding"));
        Assert.True(Until(() => e.data.isFrozen, 1));
        float frozen = Time.unscaledTime;
        var at = e.transform.position;
        Assert.True(ding.gameObject.activeSelf);
        Assert.Equal(at + V.DingOffset, ding.transform.position);
        Assert.Equal(0, e.anim.speed);
        Assert.Equal("wk_fashu_dss_hit", Clip(audio.EnemyFXSource));
        Do("wait 2.5");
        Assert.Equal("wk_fashu_dss_continue", Clip(audio.EnemyFXSource));
        Assert.Equal(at, e.transform.position);
        Assert.Equal(Vector2.zero, e.rb.velocity);
        Assert.True(Until(() => !e.data.isFrozen, 1));
        Assert.InRange(Time.unscaledTime - frozen, V.FrozeTime - 0.05f, V.FrozeTime + 0.05f);
        Do("wait 0.05");
        Assert.Equal("wk_fashu_dss_break", Clip(audio.EnemyFXSource));
        Assert.False(ding.gameObject.activeSelf);
        Assert.Equal(1, e.anim.speed);
        Assert.Equal("EnemyHurtState", State(e));

        Assert.True(Until(() => State(e) == "EnemyIdleState" && Free(p), 3));
        Do(Key("solidStone") + ";wait 0.05");
        Assert.Equal(new Color(0, 0, 0, 1), Tint(p));
        Assert.True(p.data.invulnerable);
        Assert.False(p.boxColl.enabled);
        float x = e.transform.position.x;
        Do("press n");
        Assert.True(Until(() => Clip(audio.PlayerFXSource) == "wk_fashu_tttb_success", 1));
        Assert.True(Until(() => State(e) == "EnemyHurtState", 1));
        Assert.True(e.transform.position.x > x);                                     // knocked back, away from the player
        Assert.Equal(V.PlayerHealth, p.data.currentHealth);
        NoErrors();
    }

    [Fact]
    public void EnemyAI_RunsWalksBacksOff_ThenCombosFromItsComboSet_AndAHitSendsItToHurtThenIdle()
    {
        Play(11, "click NewGame;wait 1.2");
        var (p, e) = (P, E);
        Assert.True(Until(() => e.rb.velocity.x == -V.EnemyRun, 2));
        Assert.Equal("EnemyRunState", State(e));
        Assert.True(Distance >= 100);
        Assert.True(Until(() => State(e) == "EnemyMoveState", 5));
        Assert.InRange(Distance, 80, 100);
        Assert.True(Until(() => e.rb.velocity.x == -V.EnemyWalk, 0.5f));
        Do("hold leftShift;hold d");                                                // the player runs in
        Assert.True(Until(() => e.anim.GetBool("walkBack"), 1));
        Assert.True(Distance <= 50);
        Do("release d;release leftShift");
        Assert.True(Until(() => e.rb.velocity.x == V.EnemyWalk, 0.2f));            // backs off

        string[] names = { "", "slash", "stand", "jab", "heavyAttack2", "solidStone", "slashGuard1", "standGuard1", "jabGuard2",
                           "slashGuard2", "standGuard2", "normalSlash", "appel", "evadeFront", "evadeBack", "heavyAttack3" };
        var set = new ComboSet();
        var combos = typeof(ComboSet).GetFields().Select(f => ((int[])f.GetValue(set)).Select(i => names[i]).ToList()).ToList();
        var played = new List<List<string>>();
        string last = null;
        float before = 0;
        bool hit = Until(() =>
        {
            var state = State(e);
            if (state == "EnemyHurtState") return true;
            if (state != "EnemyComboState") { last = null; return false; }
            if (last == null) played.Add(new List<string>());
            var (anim, vx) = (e.anim.CurrentState, e.rb.velocity.x);
            if (anim != "idle" && anim != last)
            {
                played[^1].Add(last = anim);
                if (anim is "slashGuard1" or "jabGuard2" or "standGuard2") Assert.NotEqual(before, vx);   // their pushes
            }
            before = vx;
            if (played.Any(c => c.Count >= 2) && e.isAttack && !e.isHeavyAttack && !e.isEvade && Distance < 85 && Free(p))
                Do(Key("slash", "stand", "jab"));
            return false;
        }, 40);
        Assert.True(hit, "no hit landed: " + string.Join(" | ", played.Select(c => string.Join(" ", c))));
        Assert.Contains(played, c => c.Count >= 2);
        Assert.All(played, c => Assert.Contains(combos, combo => combo.Take(c.Count).SequenceEqual(c)));
        Assert.True(Until(() => State(e) == "EnemyIdleState", 3));
        NoErrors();
    }

    [Fact]
    public void Training_TheEnemyOnlyAttacksOnBNMAndTheButtons_AndHitsThePlayer()
    {
        Play(1, Train);
        var (p, e) = (P, E);
        var at = e.transform.position;
        Assert.True(e.GetComponent<TrainingMode>().TrainingBtn.activeInHierarchy);
        WalkTo(60);
        Do("wait 3");
        Assert.Equal(("EnemyIdleState", "idle", at), (State(e), e.anim.CurrentState, e.transform.position));
        foreach (var (command, attack) in new[] { ("press b", "slash"), ("press n", "stand"), ("press m", "jab"),
                                                  ("click SlashTrain", "slash"), ("click StandTrain", "stand"), ("click JabTrain", "jab") })
        {
            WalkTo(60);
            float health = p.data.currentHealth;
            Do(command + ";wait 0.05");
            Assert.Equal(attack, e.anim.CurrentState);
            Assert.True(Until(() => p.data.currentHealth < health, 1.5f), command + " did not hit");
            Assert.True(Until(() => e.anim.CurrentState == "idle", 2));
            Assert.Equal(("EnemyIdleState", at), (State(e), e.transform.position));
        }
        Assert.True(e.trainingMode);
        NoErrors();
    }

    [Fact]
    public void Sound_EachChannelPlaysOnItsSource_MusicFadesInToHalf_PauseVolumeReachesTheMixer()
    {
        Play(1, "click NewGame;wait 2;press escape;click BackToMenu;wait 2.5");
        Assert.DoesNotContain(Host.Objects.SelectMany(g => g.GetComponents<AudioSource>()), s => s.isPlaying);   // silent in the menu
        Do("click NewGame");
        Assert.True(Until(() => Audio && Audio.BGMSource.isPlaying, 3));
        var audio = Audio;
        Assert.Equal("battle_music", audio.BGMSource.clip.name);
        Assert.InRange(audio.BGMSource.volume, 0.1f, 0.3f);                         // fading in
        Do("wait 0.4");
        Assert.Contains("bgm battle_music playing vol 0.5;", Do("show"));

        Assert.Contains("player wk_jumpup playing", Do("wait 1;press space;show"));
        Do("press escape;set PauseVolume 0.3");
        Assert.Contains("mixer -50 dB", Do("show"));
        Do("click BackToMenu;wait 2.5;" + Train);

        var (p, e) = (P, E);                                                       // fight it out in Train
        audio = Audio;
        var heard = new HashSet<string>();
        Assert.True(Until(() =>
        {
            heard.Add("enemy " + Clip(audio.EnemyFXSource));
            if (e.transform.position.x - p.transform.position.x > 75) Do("hold d");
            else if (Do("release d") == "" && Free(p) && !e.isDead) Do("press 1");
            return e.isDead;
        }, 240));
        Assert.Contains("enemy wk_behit1", heard);
        Assert.Contains("ui battle_win playing", Do("show"));
        Assert.Contains("bgm battle_music stopped vol 0;", Do("wait 0.2;show"));  // the music stops with the win
        NoErrors();
    }

    [Fact]
    public void Camera_StartsAtMin_ZoomsInAndOutOverZoomDuration_StrongShakes_NewBoundsEachLoad()
    {
        CameraControl camera;
        CinemachineCameraOffset offset;
        CinemachineRecomposer zoom;
        CinemachineConfiner2D confiner;
        void SceneRig(string scene)                                                 // each battle scene's own rig: at the min, with its bounds
        {
            camera = Object.FindObjectOfType<CameraControl>();
            (offset, zoom, confiner) = (camera.GetComponent<CinemachineCameraOffset>(), camera.GetComponent<CinemachineRecomposer>(), camera.GetComponent<CinemachineConfiner2D>());
            Assert.Equal((V.MinOffsetY, V.MinZoom), (offset.m_Offset.y, zoom.m_ZoomScale));
            Assert.Equal(("CameraBounce", scene), (confiner.m_BoundingShape2D.name, Host.SceneOf(confiner.m_BoundingShape2D.gameObject)));
        }
        Play(1, Train);
        SceneRig("Train");
        var bounds = confiner.m_BoundingShape2D;
        WalkTo(60);
        int strong = camera.strongImpulseSource.impulses;
        Do("press b");                                                              // a heavy slash: zoom in at its start
        Assert.True(Until(() => offset.m_Offset.y > V.MinOffsetY, 0.2f));
        float from = Time.time;
        Do("wait 0.15");
        Assert.InRange(offset.m_Offset.y, V.MinOffsetY + 0.1f, V.MaxOffsetY - 0.1f);
        Assert.True(Until(() => offset.m_Offset.y == V.MaxOffsetY, 0.3f));
        Assert.InRange(Time.time - from, V.ZoomDuration - 0.05f, V.ZoomDuration + 0.05f);
        Assert.Equal(V.MaxZoom, zoom.m_ZoomScale);
        Assert.True(Until(() => camera.strongImpulseSource.impulses > strong, 1));
        Assert.True(Until(() => offset.m_Offset.y == V.MinOffsetY && zoom.m_ZoomScale == V.MinZoom, 2));   // and out at its end

        Do("press escape;click BackToMenu;wait 2.5;click NewGame;wait 2");
        Assert.True(bounds == null);                                                // Train's is gone
        SceneRig("Main");
        Assert.Same(GameObject.FindGameObjectWithTag("Bounce").GetComponent<Collider2D>(), confiner.m_BoundingShape2D);
        NoErrors();
    }

    static float Seconds(string text)
    {
        Assert.Matches(@"^\d\d:\d\d:\d\d\d$", text);
        var parts = text.Split(':').Select(int.Parse).ToArray();
        return parts[0] * 60 + parts[1] + parts[2] / 1000f;
    }

    [Fact]
    public void Timer_ShowsMinutesSecondsMillisInUnscaledTime_AndRunsOnThroughAPause()
    {
        Play(1, "click Train");                                                     // no enemy that ends the run
        Assert.True(Until(() => Object.FindObjectOfType<TimeManager>() != null, 3));
        var timer = Object.FindObjectOfType<TimeManager>().timerText;
        float started = Time.unscaledTime;
        Do("wait 2");
        Assert.InRange(Seconds(timer.text), Time.unscaledTime - started - 0.05f, Time.unscaledTime - started + 0.05f);
        float before = Seconds(timer.text);
        Do("press escape;wait 1.5");
        Assert.Equal(0, Time.timeScale);
        Assert.InRange(Seconds(timer.text) - before, 1.45f, 1.6f);                 // runs on while paused
        Do("press escape;wait 60");
        Assert.StartsWith("01:0", timer.text);
        NoErrors();
    }

    [Fact]
    public void Exit_TheMenuButtonLogsQuitAndTheExampleEnds()
    {
        var (stdin, stdout) = (Console.In, Console.Out);
        var printed = new StringWriter();
        try
        {
            Host.Log = line => log.Add(line);
            Console.SetIn(new StringReader("click Exit\nshow\n"));
            Console.SetOut(printed);
            Session.Main(new[] { "--seed", "17" });
        }
        finally { Console.SetIn(stdin); Console.SetOut(stdout); }
        Assert.Equal(new[] { "Quit!" }, log);
        Assert.True(Host.QuitRequested);
        Assert.Equal("", printed.ToString());                                      // `show` never ran
    }
}
#endif
