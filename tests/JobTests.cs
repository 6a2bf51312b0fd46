// One test per job of the game, each played through the example host as a player would:
// Session.Start(seed), then the typed commands, then a look at the game's own components.
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Object = UnityEngine.Object;
using V = Scenes.Values;

public class JobTests
{
    static readonly List<string> log = new List<string>();

    /// <summary>A fresh game with the seed, then the commands; returns what they printed.</summary>
    static string Start(int seed, params string[] commands)
    {
        log.Clear();
        Host.Log = line => log.Add(line);
        Session.Start(seed);
        return Do(commands);
    }

    static string Do(params string[] commands) => string.Concat(commands.Select(Session.Execute));

    /// <summary>Fails if the engine caught an exception in a message or coroutine.</summary>
    static void NoErrors() => Assert.DoesNotContain(log, line => line != null && line.Contains("Exception"));

    static T Find<T>() where T : Object => Object.FindObjectOfType<T>();
    static float Db() { (Find<AudioManager>()?.mixer ?? Find<MasterAudioManager>().mixer).GetFloat("MasterVolume", out float db); return db; }
    static string Clip(AudioSource s) => s.isPlaying ? s.clip.name : "-";
    static string[] Loaded() => Host.LoadedScenes.ToArray();

    // Run to about 60 units in front of the enemy in the Train scene.
    static readonly string[] CloseIn = { "hold leftShift", "hold d", "wait 2", "release d", "release leftShift", "wait 0.2" };

#if UNITY_STANDALONE_WIN
    [Fact]
    public void Start_MenuOverPersistent_NewGameSelected_FadeClear()
    {
        string show = Start(1, "show");
        Assert.Equal(new[] { "Persistent", "Menu" }, Loaded());
        Assert.Equal("NewGame", EventSystem.current.currentSelectedGameObject.name);
        Assert.Equal(Color.clear, Find<FadeCanvas>().fadeImage.color);
        Assert.Contains("selected: NewGame", show);
        NoErrors();
    }

    [Fact]
    public void SceneChanges_NewGameWithoutFade_MenuTrainGuideWithFade_RequestsDuringALoadDropped()
    {
        Start(2, "click NewGame", "wait 0.6");
        var fade = Find<FadeCanvas>().fadeImage;
        Assert.Equal(0, fade.color.a);                                   // no fade on a new game
        Do("wait 0.6");
        Collider2D Bounds() => Find<CameraControl>().GetComponent<CinemachineConfiner2D>().m_BoundingShape2D;
        Assert.Equal(new[] { "Persistent", "Main" }, Loaded());
        Assert.Equal(0, fade.color.a);
        foreach (var d in new[] { Find<Character>().data, Find<Enemy>().data }) Assert.Equal(d.maxHealth, d.currentHealth);
        var ui = Find<UIManager>();
        Assert.Equal(1, ui.playerStatBar.healthImage.fillAmount);
        Assert.Equal(1, ui.enemyStatBar.healthImage.fillAmount);
        Assert.NotEqual("", Find<TimeManager>().timerText.text);         // newGameEvent started the timer too
        Assert.Same(GameObject.FindGameObjectWithTag("Bounce").GetComponent<Collider2D>(), Bounds());

        void FadedHop(string click, string scene)
        {
            Do(click, "wait 0.5");
            Assert.InRange(fade.color.a, 0.3f, 0.8f);                   // fading to black
            Do("wait 0.6");
            Assert.Equal(new[] { "Persistent", scene }, Loaded());
            Assert.True(fade.color.a > 0.5f);                            // loaded under black
            Do("wait 1.2");
            Assert.Equal(0, fade.color.a, 3);                            // and back to clear
            Assert.Equal(1, Time.timeScale);
        }
        Do("press escape");
        FadedHop("click BackToMenu", "Menu");
        Do("click Guide");
        FadedHop("click Train", "Guide");                               // Train asked mid-load: dropped
        Assert.Same(GameObject.FindGameObjectWithTag("Bounce").GetComponent<Collider2D>(), Bounds());
        FadedHop("click Back", "Menu");                                 // BackToPreviousScene
        FadedHop("click Train", "Train");
        Do("press escape", "click BackToMenu", "wait 2.5", "click Guide", "wait 2.5");
        FadedHop("click GoOn", "Train");                                // Transition
        NoErrors();
    }

    [Fact]
    public void Settings_SliderShowsMixerVolume_SetHalfGivesMinus30Db()
    {
        Start(3);
        Find<MasterAudioManager>().mixer.SetFloat("MasterVolume", -40); // as an earlier change left it
        Do("click Settings");
        var ui = Find<MasterUIManager>();
        Assert.True(ui.settingPanel.activeSelf);
        Assert.Equal(0.4f, ui.volumeSlider.value, 3);                    // (dB + 80) / 100
        Do("set MenuVolume 0.5");
        Assert.Equal(-30, Db(), 3);
        Do("click CloseSettings");
        Assert.False(ui.settingPanel.activeSelf);
        NoErrors();
    }

    [Fact]
    public void PauseAndGuide_EscapePausesWithSyncedSlider_GuideAndBack_EscapeResumes()
    {
        Start(4, "click NewGame", "wait 1.5");
        Find<AudioManager>().mixer.SetFloat("MasterVolume", -20);
        var ui = Find<UIManager>();
        Do("press escape");
        Assert.True(ui.pausePanel.activeSelf);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(0.6f, ui.volumeSlider.value, 3);
        Do("click PauseGuide");
        Assert.True(ui.guidePanel.activeSelf);
        Assert.False(ui.pausePanel.activeSelf);
        Do("click CloseGuide");
        Assert.True(ui.pausePanel.activeSelf);
        Assert.False(ui.guidePanel.activeSelf);
        Do("press escape");
        Assert.False(ui.pausePanel.activeSelf);
        Assert.Equal(1, Time.timeScale);
        NoErrors();
    }

    [Fact]
    public void Moving_WalkFacesEnemy_RunFacesInput_JumpRisesLandsWithBothSounds()
    {
        Start(5, "click Train", "wait 3", "hold d", "wait 0.3");
        var p = Find<Character>();
        var fx = Find<AudioManager>().PlayerFXSource;
        Assert.Equal((V.WalkSpeed, 1f), (p.rb.velocity.x, p.transform.localScale.x));
        Do("hold leftShift", "wait 0.3");
        Assert.Equal((V.RunSpeed, 1f), (p.rb.velocity.x, p.transform.localScale.x));
        Do("release d", "hold a", "wait 0.3");
        Assert.Equal((-V.RunSpeed, -1f), (p.rb.velocity.x, p.transform.localScale.x));
        Do("release leftShift", "wait 0.3");                             // walking back, still facing the enemy
        Assert.Equal((-V.WalkSpeed, 1f), (p.rb.velocity.x, p.transform.localScale.x));
        Do("release a", "wait 0.2");
        float ground = p.transform.position.y;
        Do("press space", "wait 0.4");
        Assert.True(p.transform.position.y > ground + 10);
        Assert.Equal("wk_jumpup", Clip(fx));
        Do("wait 0.5");
        Assert.Equal("wk_jumpup", Clip(fx));
        Do("wait 0.3");
        Assert.True(p.physicsCheck.isGround);
        Assert.Equal(ground, p.transform.position.y, 1);
        Assert.Equal("wk_jumpdown", Clip(fx));
        NoErrors();
    }

    [Fact]
    public void EvadeCounterAndPerfectDodge()
    {
        Start(6, "click Train", "wait 3", "press k");
        var p = Find<Character>();
        var anim = p.GetComponent<Animator>();
        var fx = Find<AudioManager>().PlayerFXSource;
        Assert.Equal("evade", anim.CurrentState);
        Assert.True(p.rb.velocity.x < 0);                                // away from the enemy
        Do("wait 0.45");
        Assert.True(p.isEvade && p.data.invulnerable);
        Do("wait 0.1");
        Assert.False(p.isEvade || p.data.invulnerable);
        Assert.Equal("idle", anim.CurrentState);

        Do("press l");
        Assert.Equal(("appel", "wk_appel", false), (anim.CurrentState, Clip(fx), p.boxColl.enabled));
        Assert.True(p.rb.velocity.x < 0);
        Do("wait 0.7");
        Assert.True(p.boxColl.enabled);
        Assert.False(p.isEvade);

        Do("hold leftShift", "hold d", "wait 3", "release d", "release leftShift", "wait 0.2");
        Do("press b", "wait 0.33", "press k", "wait 0.1");               // the enemy's slash meets the dodge sensor
        Assert.Contains("完美闪避", log);
        Assert.Equal(("perfect-dodge", "wk_perfect_dodge"), (anim.CurrentState, Clip(fx)));
        Assert.True(p.isPerfectDodge);
        Assert.Equal(100, p.data.currentHealth);
        Do("wait 0.6");
        Assert.True(anim.CurrentState == "perfect-dodge" && p.data.invulnerable);  // for the whole dodge
        NoErrors();
    }

    [Fact]
    public void BallSkills_RowFillsAndSlides_KeysTakeGroups_BoostSoundReading_Flower()
    {
        Start(35, "click Train", "wait 2");
        var spawner = Find<Spawner>();
        var balls = (List<GameObject>)Scenes.Get(spawner, "spawnedChildren");
        Assert.Equal(V.BatchCount, balls.Count);
        Do("wait 1.5");
        Assert.Equal(2 * V.BatchCount, balls.Count);
        Do("wait 8");
        Assert.Equal(V.MaxBalls, balls.Count);
        for (int i = 0; i < balls.Count; i++) Assert.Equal(V.WinSpawnPoint.x + i * V.WinSpacing, balls[i].transform.position.x, 1);
        // seed 35: slash slash stand slash slash slash jab slash stand slash
        Assert.Equal("stand", balls[2].tag);

        var p = Find<Character>();
        var e = Find<Enemy>();
        var anim = p.GetComponent<Animator>();
        var boost = p.GetComponent<PlayerDamageMultiplier>();
        var fx = Find<AudioManager>().PlayerFXSource;
        e.isPlayerAttack = true;
        Do("press 3");                                                   // one stand ball
        Assert.Equal("stand", anim.CurrentState);
        Assert.Equal(V.MaxBalls - 1, balls.Count);
        Do("wait 0.3");
        Assert.False(e.isPlayerAttack);                                  // the reading reached the enemy (0.2 s for one ball)
        Do("wait 0.8");
        int[] before = { boost.normalSlashAttack.Damage, boost.standAttack.Damage, boost.jabAttack.Damage, boost.slashGuard2.Damage };
        Assert.Equal(new[] { "slash", "slash", "slash", "slash", "slash" }, balls.Take(5).Select(b => b.tag));
        Do("press 1");                                                   // four of the five slashes: the heavy slash
        Assert.Equal(("slash", "multi_attack"), (anim.CurrentState, Clip(fx)));
        Assert.True(p.isHeavyAttack);
        Assert.Equal("slash", balls[0].tag);
        Assert.NotEqual("slash", balls[1].tag);
        int[] boosted = { boost.normalSlashAttack.Damage, boost.standAttack.Damage, boost.jabAttack.Damage, boost.slashGuard2.Damage };
        Assert.Equal(before.Select(d => d * 4), boosted);
        Do("wait 2.9");
        Assert.Equal(boosted, new[] { boost.normalSlashAttack.Damage, boost.standAttack.Damage, boost.jabAttack.Damage, boost.slashGuard2.Damage });
        Do("wait 0.2");
        Assert.Equal(before, new[] { boost.normalSlashAttack.Damage, boost.standAttack.Damage, boost.jabAttack.Damage, boost.slashGuard2.Damage });
        Do("press f", "wait 0.1");
        Assert.Equal("flower", anim.CurrentState);
        NoErrors();
    }

    [Fact]
    public void HitsAndDeath_BothSidesHurt_EnemyDeathWins_PlayerDeathInOutsideIsGameOver()
    {
        Start(8, "click Train", "wait 3");
        Do(CloseIn);
        var (p, e) = (Find<Character>(), Find<Enemy>());
        var ui = Find<UIManager>();
        var camera = Find<CameraControl>();
        var audio = Find<AudioManager>();
        Do("press b", "wait 0.6");                                       // the enemy's heavy slash on the player
        Assert.True(p.data.currentHealth < V.PlayerHealth);
        Assert.True(ui.playerStatBar.healthImage.fillAmount < 1);
        Assert.Equal("hurt", p.GetComponent<Animator>().CurrentState);
        Assert.True(p.rb.velocity.x < 0);
        Assert.True(camera.strongImpulseSource.impulses > 0);

        Do("wait 1.5");
        var zoom = camera.GetComponent<CinemachineRecomposer>();
        zoom.m_ZoomScale = V.MaxZoom;                                    // as after a close-up
        Do("press f", "wait 0.35");                                      // the flower on the enemy
        Assert.True(e.data.currentHealth < V.EnemyHealth);
        Assert.True(ui.enemyStatBar.healthImage.fillAmount < 1);
        Assert.Equal(("hurt", true), (e.anim.CurrentState, e.isHurt));
        Assert.True(e.rb.velocity.x > 0);
        Assert.Equal(("wk_behit2", "wk_behit1"), (audio.PlayerFXSource.clip.name, audio.EnemyFXSource.clip.name));
        Do("wait 0.3");
        Assert.Equal(V.MinZoom, zoom.m_ZoomScale);

        Do("wait 1", "hold d", "wait 0.5", "release d", "wait 0.2");
        e.data.currentHealth = 1;                                        // one hit from the end
        Do("press f", "wait 0.4");
        Assert.Equal(("death", true), (e.anim.CurrentState, e.isDead));
        Assert.Equal(0, ui.enemyStatBar.healthImage.fillAmount);
        Assert.False(audio.BGMSource.isPlaying);
        Assert.Equal("battle_win", audio.UIFXSource.clip.name);
        string time = Find<TimeManager>().timerText.text;
        Do("wait 1.5");
        Assert.Equal(time, Find<TimeManager>().timerText.text);          // the timer stopped
        Assert.Null(Find<Enemy>());                                      // removed at the clip's end
        NoErrors();

        Start(80, "click Train", "wait 3", "hold leftShift", "hold d", "wait 7.2");   // run into the Outside zone
        p = Find<Character>();
        Assert.Equal(("death", true, 0f), (p.GetComponent<Animator>().CurrentState, p.isDead, p.data.currentHealth));
        Assert.True(Host.Objects.Single(g => g.name == "GameOverPanel").activeSelf);
        Do("wait 1");
        Assert.Equal("", Find<TimeManager>().timerText.text);
        Assert.True(Find<AudioManager>().BGMSource.volume < V.BgmVolume);
        Do("wait 3");
        Assert.Null(Find<Character>());
        Assert.False(Find<AudioManager>().BGMSource.isPlaying);
        NoErrors();
    }

    [Fact]
    public void WindowsBuild_HidesTouchAreas_ShowsItsBallRowAndSkillNumbers()
    {
        string list = Start(16, "click Train", "wait 3", "list");
        var ui = Find<UIManager>();
        Assert.False(ui.mobileTouch.activeInHierarchy || ui.spawnerMobile.activeInHierarchy);
        Assert.True(ui.spawnerWin.activeInHierarchy && ui.skillNumOnWindows.activeInHierarchy);
        Assert.DoesNotContain("touch ", list);
        Assert.Contains("balls: ", Do("show"));
        NoErrors();
    }
#else
    [Fact]
    public void Touch_BattleAreasOnlyWithoutPanel_UiAreasOnlyWithPanel_SliderSetsMixer()
    {
        Start(16, "click Train", "wait 2");
        var p = Find<Character>();
        var anim = p.GetComponent<Animator>();
        var asked = new List<int>();
        p.skillBall.AddListener((n, parry) => asked.Add(n));
        for (int n = 10; n >= 3; n--)                                    // past the row's two balls: asked, nothing taken
            Do($"touch {V.MobileSpawnPoint.x + (n - 1) * V.MobileSpacing} {V.MobileSpawnPoint.y}", "lift");
        Do("touch 1700 940", "lift", "wait 0.1");                        // Skill1
        Assert.Equal(new[] { 10, 9, 8, 7, 6, 5, 4, 3, 1 }, asked);
        Assert.True(p.isAttack);
        Do("wait 1.5", "touch 400 200", "wait 0.3");                     // MoveRight
        Assert.Equal(V.WalkSpeed, p.rb.velocity.x);
        Do("lift", "wait 0.1");
        Assert.Equal(0, p.rb.velocity.x);
        Do("touch 150 420", "wait 0.3");                                 // RunLeft
        Assert.Equal((-V.RunSpeed, true), (p.rb.velocity.x, p.isRunning));
        Do("lift", "wait 0.1");
        Assert.Equal(0, p.rb.velocity.x);
        p.Run_Right();                                                   // the button's call made before Character.Update
        Do("wait 0.1");
        Assert.Equal(V.RunSpeed, p.rb.velocity.x);
        p.CancelMove();
        Do("touch 1770 200", "lift", "wait 0.2");                        // Jump
        Assert.True(p.rb.velocity.y > 0);
        Do("wait 1.5", "touch 1520 200", "lift");                        // Evade
        Assert.Equal("evade", anim.CurrentState);
        Do("wait 1", "touch 1770 420", "lift");                          // Appel
        Assert.Equal("appel", anim.CurrentState);
        Do("wait 1", "touch 1520 420", "lift", "wait 0.1");              // Flower
        Assert.Equal("flower", anim.CurrentState);

        var ui = Find<UIManager>();
        Do("wait 1", "touch 960 740", "lift");                           // Resume's UI area, no panel open: nothing
        Assert.False(ui.pausePanel.activeSelf);
        Do("touch 100 940", "lift", "wait 0.1");                         // PauseTouch
        Assert.True(ui.pausePanel.activeSelf);
        Do("touch 400 200", "wait 0.1", "lift");                         // MoveRight under a panel: refused
        Assert.Equal(0, p.mobileDirection.x);
        Do("touch 960 400", "lift");                                     // the volume slider's centre
        Assert.Equal(0.5f, ui.volumeSlider.value, 3);
        Assert.Equal(-30, Db(), 3);
        Scenes.Set(ui.volumeSlider.GetComponent<SliderTouchArea>(), "clampValue", true);
        Do("touch 835 400", "lift");                                     // a quarter in from the left
        Assert.Equal(0.25f, ui.volumeSlider.value, 3);
        ui.volumeSlider.direction = UnityEngine.UI.Slider.Direction.RightToLeft;
        Do("touch 835 400", "lift");                                     // mirrored
        Assert.Equal(0.75f, ui.volumeSlider.value, 3);
        Do("touch 960 740", "lift", "wait 0.1");                         // Resume
        Assert.False(ui.pausePanel.activeSelf);
        Assert.Equal(1, Time.timeScale);
        NoErrors();
    }
#endif
}
