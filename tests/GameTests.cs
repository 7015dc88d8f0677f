using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test builds a new Stage. EventBus, Time and Input are static, though, so anything a test
/// changes in them carries over to later tests.
/// </summary>
public class GameTests
{
    readonly Stage stage = Stage.Build();

    static Animator Anim(GameObject o) => o.GetComponent<Animator>();
    static Entity Id(GameObject o) => o.GetComponent<Entity>();
    static Color ColorOf(GameObject o) => o.GetComponent<SpriteRenderer>().color;
    UI Hud => stage.hud.GetComponent<UI>();

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.RunFrame();
    }

    [Fact]
    public void PlayerAnimationFollowsMovementAndItsOwnEvents()
    {
        Entity player = Id(stage.player);
        Animator animator = Anim(stage.player);
        stage.player.GetComponent<MovementComponent>().velocity = new Vector2(5f, -2f);
        stage.player.GetComponent<DashSkillComponent>().blocking = true;
        Frames(1);
        // An x velocity of 5 sets run, a y velocity of −2 is copied into verticalVelocity, and
        // blocking sets guard.
        Assert.True(animator.GetBool("run") && animator.GetBool("grounded") && animator.GetBool("guard"));
        Assert.False(animator.GetBool("idle"));
        Assert.Equal(-2f, animator.GetFloat("verticalVelocity"));

        EventBus.Raise(new GameEvent_StageStarts());
        EventBus.Raise(new GameEvent_MeleeAttack(player, 1));
        Assert.True(animator.GetBool("transform") && animator.GetBool("attack"));
        EventBus.Raise(new GameEvent_EntityIsHit(player, DamageType.Electric));
        Assert.True(animator.GetBool("hit"));
        // A hit clears the attack flag that the melee attack set.
        Assert.False(animator.GetBool("attack"));

        var dizzy = stage.player.AddComponent<IsDizzyComponent>();
        dizzy.ownerEntityId = player.id;
        dizzy.damageType = DamageType.Electric;
        EventBus.Raise(new GameEvent_EntityDizzyness(dizzy, true));
        Assert.True(animator.GetBool("electrified"));
        EventBus.Raise(new GameEvent_EntityDizzyness(dizzy, false));
        Assert.False(animator.GetBool("electrified"));

        EventBus.Raise(new GameEvent_DashBegins(player, true));
        Assert.True(animator.GetBool("dashForwardBegins"));
        EventBus.Raise(new GameEvent_DashEnds(player, true, false));
        Assert.True(animator.GetBool("dashForwardEnds"));
        // The end of a dash clears the begin flag of the same direction.
        Assert.False(animator.GetBool("dashForwardBegins"));
        EventBus.Raise(new GameEvent_DashBegins(player, false));
        Assert.True(animator.GetBool("dashBackBegins"));

        Animator particles = stage.player.GetComponent<PlayerAnimation>().regenerationParticles;
        EventBus.Raise(new GameEvent_RegenerationBegins(player));
        Assert.True(animator.GetBool("regenerate") && particles.GetBool("regenerating"));
        EventBus.Raise(new GameEvent_EntityDies(player, 1f));
        Assert.True(animator.GetBool("dead"));
        // Death clears regeneration both on the body animator and on the particle animator.
        Assert.False(animator.GetBool("regenerate") || particles.GetBool("regenerating"));

        var hooks = stage.player.GetComponent<PlayerAnimation>();
        hooks.HitFrameReached();
        hooks.CombatAnimationCompleted();
        hooks.DeathAnimationCompleted();
        var combat = stage.player.GetComponent<CombatComponent>();
        Assert.True(combat.hitFrameReached && combat.combatAnimationCompleted && stage.player.GetComponent<HealthComponent>().deathFrameReached);
    }

    [Fact]
    public void FireHitsFlashThenTurnWhiteWithoutStacking()
    {
        EventBus.Raise(new GameEvent_EntityIsHit(Id(stage.player), DamageType.Fire));
        // A fire hit on the player does not set "hit", unlike the electric hit above; it flashes
        // the sprite red or yellow instead.
        Assert.False(Anim(stage.player).GetBool("hit"));
        Assert.Contains(ColorOf(stage.player), new[] { Color.red, Color.yellow });
        Frames(10);
        EventBus.Raise(new GameEvent_EntityIsHit(Id(stage.player), DamageType.Fire));
        Frames(7);
        // This is 17 frames after the first hit and 7 after the second. White here shows that the
        // second hit did not restart or lengthen the flash.
        Assert.Equal(Color.white, ColorOf(stage.player));
    }

    [Fact]
    public void EventsForAnotherEntityAreIgnored()
    {
        Entity other = Id(stage.player2);
        EventBus.Raise(new GameEvent_EntityIsHit(other, DamageType.Electric));
        EventBus.Raise(new GameEvent_MeleeAttack(other, 1));
        EventBus.Raise(new GameEvent_TriggerTrap(other));
        EventBus.Raise(new GameEvent_EntityDies(other, 9f));
        foreach (GameObject o in new[] { stage.player, stage.boss, stage.enemy, stage.trap })
        {
            // Every listener filters on its own entity, so events for player2 change no other
            // animator.
            Assert.False(new[] { "hit", "attack", "trigger", "dead", "heavyDeath" }.Any(Anim(o).GetBool), o.name);
        }
        Assert.Equal(Color.white, ColorOf(stage.boss));
    }

    [Fact]
    public void BossAnimationRunsFlashesAttacksAndDies()
    {
        Entity boss = Id(stage.boss);
        Animator animator = Anim(stage.boss);
        stage.boss.GetComponent<MovementComponent>().velocity = new Vector2(9f, 0f);
        Frames(1);
        // A speed of 9 still counts as idle while −11 counts as run, so the run threshold on the
        // absolute speed lies between 9 and 11.
        Assert.True(animator.GetBool("idle"));
        stage.boss.GetComponent<MovementComponent>().velocity = new Vector2(-11f, 0f);
        Frames(1);
        Assert.True(animator.GetBool("run"));

        EventBus.Raise(new GameEvent_EntityIsHit(boss, DamageType.Electric));
        Assert.Equal(Color.red, ColorOf(stage.boss));
        // An electric hit on the boss turns it red, and it is white again within 16 frames.
        Frames(16);
        Assert.Equal(Color.white, ColorOf(stage.boss));

        EventBus.Raise(new GameEvent_MeleeAttack(boss, 3));
        Assert.Equal(3, animator.GetInteger("comboCount"));
        Assert.True(animator.GetBool("attack"));
        var hooks = stage.boss.GetComponent<BossAnimation>();
        hooks.CombatAnimationCompleted();
        hooks.HitFrameReached();
        hooks.DeadFrameReached();
        Assert.False(animator.GetBool("attack"));
        Assert.True(stage.boss.GetComponent<CombatComponent>().combatAnimationCompleted && stage.boss.GetComponent<HealthComponent>().deathFrameReached);
    }

    [Fact]
    public void DeathIsRegularBelowSixDamageAndHeavyFromSix()
    {
        foreach (GameObject o in new[] { stage.boss, stage.enemy })
        {
            // Each object takes both events: 5.9 gives a regular death, and 6 sets heavyDeath.
            EventBus.Raise(new GameEvent_EntityDies(Id(o), 5.9f));
            Assert.True(Anim(o).GetBool("regularDeath") && !Anim(o).GetBool("heavyDeath"));
            EventBus.Raise(new GameEvent_EntityDies(Id(o), 6f));
            Assert.True(Anim(o).GetBool("heavyDeath"));
        }
    }

    [Fact]
    public void RegularEnemyAnimationAnswersHitsAndBothAttacks()
    {
        Entity enemy = Id(stage.enemy);
        Animator animator = Anim(stage.enemy);
        stage.enemy.GetComponent<MovementComponent>().velocity = new Vector2(12f, 0f);
        Frames(1);
        Assert.True(animator.GetBool("run"));
        EventBus.Raise(new GameEvent_EntityIsHit(enemy, DamageType.Fire));
        EventBus.Raise(new GameEvent_RangeAttack(enemy));
        Assert.True(animator.GetBool("hit") && animator.GetBool("attack"));
        stage.enemy.GetComponent<RegularEnemyAnimation>().CombatAnimationCompleted();
        Assert.False(animator.GetBool("attack"));
        EventBus.Raise(new GameEvent_MeleeAttack(enemy, 1));
        Assert.True(animator.GetBool("attack"));
    }

    [Fact]
    public void BlockAnimationFreezesTheAnimatorOnceFor50Milliseconds()
    {
        foreach (GameObject o in new[] { stage.player, stage.boss, stage.enemy })
        {
            var combat = o.GetComponent<CombatComponent>();
            combat.blockAnimation = true;
            Frames(1);
            // The flag is consumed in the first frame and freezes the animator, so the freeze
            // happens only once. The speed is back to 1 within four frames and stays at 1.
            Assert.False(combat.blockAnimation);
            Assert.Equal(0f, Anim(o).speed);
            Frames(4);
            Assert.Equal(1f, Anim(o).speed);
            Frames(1);
            Assert.Equal(1f, Anim(o).speed);
        }
    }

    [Fact]
    public void BoyLockFillsItsReferencesDrivesTheAnimatorAndUnlocksInOrder()
    {
        var boyLock = stage.boy.GetComponent<BoyAnimationLock>();
        // The MovementComponent is found on the parent boyRoot, not on the boy itself.
        Assert.Same(stage.boyRoot.GetComponent<MovementComponent>(), boyLock.movementComponent);
        Assert.Same(Anim(stage.boy), boyLock.animator);
        boyLock.movementComponent.velocity = new Vector2(-4f, 3f);
        boyLock.movementComponent.jumpTrigger = true;
        boyLock.collisions.below = true;
        boyLock.Execute();
        // A negative x velocity gives flipX false. XSpeed is the absolute value, 4, while YSpeed
        // keeps its sign.
        Assert.False(boyLock.renderer.flipX);
        Assert.True(Anim(stage.boy).GetBool("JumpTrigger") && Anim(stage.boy).GetBool("Grounded"));
        Assert.Equal(4f, Anim(stage.boy).GetFloat("XSpeed"));
        Assert.Equal(3f, Anim(stage.boy).GetFloat("YSpeed"));

        var ran = new List<int>();
        boyLock.locked = true;
        boyLock.queueActions.Enqueue(() => ran.Add(boyLock.locked ? -1 : 1));
        boyLock.queueActions.Enqueue(() => ran.Add(2));
        boyLock.AnimationUnlock();
        // The first action records 1, which shows that AnimationUnlock clears locked before it
        // runs the queue. The actions run in order and leave the queue empty.
        Assert.Equal(new[] { 1, 2 }, ran);
        Assert.Empty(boyLock.queueActions);
    }

    [Fact]
    public void BoyLocksOnlyOnTheFirstFrameOfThePressOrOnLanding()
    {
        var boyLock = stage.boy.GetComponent<BoyAnimationLock>();
        boyLock.movementComponent.velocity = new Vector2(5f, 0f);
        boyLock.Execute();
        boyLock.movementComponent.velocity = new Vector2(0.5f, 0f);
        boyLock.uic.jump = boyLock.uic.lastFrameJump = true;
        boyLock.Execute();
        // When the jump was also held last frame, there is no lock.
        Assert.False(boyLock.locked);
        Assert.True(boyLock.renderer.flipX);
        boyLock.uic.lastFrameJump = false;
        boyLock.Execute();
        // Only the first frame of a press locks.
        Assert.True(boyLock.locked);
        boyLock.AnimationUnlock();
        boyLock.uic.jump = false;
        boyLock.collisions.OnCollisionDown = true;
        boyLock.Execute();
        // Landing locks even without a jump.
        Assert.True(boyLock.locked);
    }

    [Fact]
    public void TrapAnimatesForItsOwnEntityAndItsHooksClearBothTriggers()
    {
        Entity trap = Id(stage.trap);
        Animator animator = Anim(stage.trap);
        EventBus.Raise(new GameEvent_TriggerTrap(trap));
        EventBus.Raise(new GameEvent_MeleeAttack(trap, 1));
        EventBus.Raise(new GameEvent_TrapWarning(trap, true));
        Assert.True(animator.GetBool("trigger") && animator.GetBool("attack") && animator.GetBool("warning"));
        EventBus.Raise(new GameEvent_TrapWarning(trap, false));
        Assert.False(animator.GetBool("warning"));
        var hooks = stage.trap.GetComponent<TriggerableAnimations>();
        hooks.HitFrameReached();
        hooks.CombatAnimationCompleted();
        Assert.False(animator.GetBool("trigger") || animator.GetBool("attack"));
        Assert.True(stage.trap.GetComponent<CombatComponent>().hitFrameReached && stage.trap.GetComponent<CombatComponent>().combatAnimationCompleted);
    }

    [Fact]
    public void HudShowsTheStageHealthScoreAndTimeUntilTheStageEnds()
    {
        // The HUD stays hidden until the stage starts.
        Assert.Equal(0f, Hud.canvasGroup.alpha);
        EventBus.Raise(new GameEvent_StageStarts());
        Frames(1);
        Assert.Equal(1f, Hud.canvasGroup.alpha);
        Assert.Equal("01:35", Hud.time.text);
        Assert.True(Hud.player2.gameObject.activeInHierarchy && Hud.boss.gameObject.activeInHierarchy);

        stage.boss.GetComponent<HealthComponent>().currentHealth = 2.5f;
        stage.player.GetComponent<HealthComponent>().currentHealth = 5f;
        EventBus.Raise(new GameEvent_EntityIsHit(Id(stage.boss), DamageType.Fire));
        EventBus.Raise(new GameEvent_EntityIsHit(Id(stage.player), DamageType.Fire));
        // 2.5 gives 0.25 and 5 gives 0.5; both bars fill as current health divided by 10.
        Assert.Equal(0.25f, Hud.bossHealthBar.fillAmount);
        Assert.Equal(0.5f, Hud.player1HealthBar.fillAmount);
        stage.player2.GetComponent<HealthComponent>().isRegenerating = true;
        stage.player2.GetComponent<HealthComponent>().currentHealth = 7f;
        // While regenerating, the bar follows health every frame without a hit event.
        Frames(1);
        Assert.Equal(0.7f, Hud.player2HealthBar.fillAmount);

        stage.gameState.score = 42;
        EventBus.Raise(new GameEvent_EntityDies(Id(stage.player), 1f));
        // A player death leaves the score untouched.
        Assert.Equal("", Hud.score.text);
        EventBus.Raise(new GameEvent_EntityDies(Id(stage.enemy), 1f));
        // An enemy death shows the score padded to four digits, so 42 becomes "0042".
        Assert.Equal("0042", Hud.score.text);

        Hud.PauseGame();
        EventBus.Raise(new GameEvent_StageEnds());
        Frames(1);
        Assert.Equal(0f, Hud.canvasGroup.alpha);
        // Ending the stage while paused restores the time scale and hides the pause menu.
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Hud.pauseGroup.gameObject.activeInHierarchy);
    }

    [Fact]
    public void OnePlayerAndNoBossHideTheirBars()
    {
        // One player and no boss.
        Stage single = Stage.Build(1, false);
        EventBus.Raise(new GameEvent_StageStarts());
        UI ui = single.hud.GetComponent<UI>();
        Assert.False(ui.player2.gameObject.activeInHierarchy || ui.boss.gameObject.activeInHierarchy);
        Assert.Null(ui.bossHealth);
    }

    [Fact]
    public void TimerBlinksFrom29To1SecondsLeft()
    {
        var seen = new Dictionary<float, HashSet<bool>>();
        foreach (float left in new[] { 30.9f, 29.9f, 1.5f, 0.9f })
        {
            stage.gameState.remainingStageTime = left;
            seen[left] = new HashSet<bool>();
            for (int i = 0; i < 40; i++)
            {
                Frames(1);
                seen[left].Add(Hud.time.gameObject.activeInHierarchy);
            }
        }
        // After 40 frames starting from 0.9 s, the time has run out.
        Assert.Equal("00:00", Hud.time.text);
        // A Dictionary with no removals enumerates in insertion order. One state means steady and
        // two mean blinking: 30.9 is steady, 29.9 and 1.5 blink, and 0.9 is steady.
        Assert.Equal(new[] { 1, 2, 2, 1 }, seen.Values.Select(v => v.Count));
    }

    [Fact]
    public void PauseMenuStopsTimeFadesInAndResumes()
    {
        var raised = new List<bool>();
        EventBus.AddListener<GameEvent_PauseGame>(e => raised.Add(e.pauseGame));
        EventBus.Raise(new GameEvent_PauseGame(true));
        Assert.Equal(0f, Time.timeScale);
        // Unity does not run FixedUpdate while the time scale is 0. Pausing therefore moves input
        // processing to the dynamic update, and unpausing moves it back.
        Assert.Equal(InputSettings.UpdateMode.ProcessEventsInDynamicUpdate, InputSystem.settings.updateMode);
        Assert.Same(Hud.resumeGameButton, EventSystem.current.currentSelectedGameObject);
        // The pause menu takes up to 31 frames to fade in and up to 16 to fade out and deactivate.
        Frames(31);
        Assert.Equal(1f, Hud.pauseGroup.alpha);

        Hud.UnpauseGame();
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(InputSettings.UpdateMode.ProcessEventsInFixedUpdate, InputSystem.settings.updateMode);
        Frames(16);
        Assert.False(Hud.pauseGroup.gameObject.activeInHierarchy);
        Assert.Equal(new[] { true, false }, raised);

        stage.hud.SendMessage("OnApplicationPause", true);
        Assert.Equal(0f, Time.timeScale);
        Hud.QuitGame();
        Assert.Equal(1f, Time.timeScale);
        // QuitGame restores the time scale before it loads the menu scene.
        Assert.Equal("MainMenuGamepads", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void PauseWhilePausedIsIgnoredAndFocusReturnUnpausesOnlyBeforeTheStage()
    {
        stage.hud.SendMessage("OnApplicationFocus", false);
        Frames(31);
        stage.hud.SendMessage("OnApplicationFocus", false);
        // A second focus loss while paused is ignored, and the fade stays complete.
        Assert.Equal(1f, Hud.pauseGroup.alpha);
        stage.hud.SendMessage("OnApplicationFocus", true);
        // Getting focus back unpauses only before the stage has started.
        Assert.Equal(1f, Time.timeScale);

        EventBus.Raise(new GameEvent_StageStarts());
        Frames(20);
        stage.hud.SendMessage("OnApplicationFocus", false);
        stage.hud.SendMessage("OnApplicationFocus", true);
        // Once the stage has started, getting focus back leaves the game paused.
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void GameStateStopsAtTheLastStageAndCountsContinues()
    {
        GameStateSO state = stage.gameState;
        // The flag is set by the asset's OnEnable, which CreateInstance sends.
        Assert.Equal(HideFlags.DontUnloadUnusedAsset, state.hideFlags);
        state.StageCompleted();
        Assert.Same(state.stagesSO[1], state.currentStage);
        for (int i = 0; i < 8; i++) state.StageCompleted();
        // After nine completions the index stops at 7, the last stage.
        Assert.Equal(7, state.stageIndex);
        Assert.Same(state.stagesSO[7], state.currentStage);
        state.continues = 1;
        state.remainingStageTime = 5f;
        Assert.True(state.canContinue);
        state.Continue();
        Assert.False(state.canContinue);
        // Continue uses up the only continue and sets the remaining time to 0.
        Assert.Equal(0f, state.remainingStageTime);
        state.Reset();
        // Reset goes back to the first stage with 3 continues.
        Assert.Equal((0, 3), (state.stageIndex, state.continues));
    }

    [Fact]
    public void CameraShakeGeneratesAnImpulseWithTheGains()
    {
        CameraImpulse.Shake(2f, 0.5f);
        Assert.Equal(new[] { (2f, 0.5f) }, stage.camera.GetComponent<CinemachineImpulseSource>().impulses);
    }

    [Fact]
    public void BloodCameraRendersOnAboutOneFrameInFive()
    {
        int rendered = 0;
        for (int i = 0; i < 1000; i++)
        {
            Frames(1);
            rendered += stage.camera.GetComponent<Camera>().enabled ? 1 : 0;
        }
        // One frame in five over 1000 frames would be about 200; the range allows for randomness.
        Assert.InRange(rendered, 150, 250);
    }

    [Fact]
    public void JoystickOverlayShowsNamesAxesAndPressesAndClearsPast512()
    {
        // The names are set before Build because the overlay reads them when it is built.
        Input.SetJoystickNames("Pad");
        Stage fresh = Stage.Build();
        Text text = fresh.joysticks.GetComponent<Text>();
        Assert.Equal("Joystick1 = Pad\n", text.text);
        Input.SetAxis("Vertical1", -1f);
        // Unity numbers the joystick buttons 20 per joystick, so 350 + 21 = 371 = 370 + 1 is
        // joystick 2, button 1.
        Input.PressKey(KeyCode.Joystick1Button0 + 21);
        Frames(1);
        Assert.Contains("J1 Vertical :-1.00\n", text.text);
        Assert.Contains("Pressed! buttonNum 1 Keycode+i 371 Joystick 2 Button 1", text.text);
        Frames(30);
        Assert.StartsWith("Joystick1 = Pad\nJ1 Vertical", text.text);
        // Within 30 frames the text grew past 512 characters and was cleared back to the
        // 16-character name line.
        Assert.InRange(text.text.Length, 16, 531);
        // Input is static, so the axis is reset for later tests.
        Input.SetAxis("Vertical1", 0f);
    }

    [Fact]
    public void SpriteIsPickedFromAllAvailableOnEachEnable()
    {
        var picked = new HashSet<Sprite>();
        for (int i = 0; i < 60; i++)
        {
            stage.sprite.SetActive(false);
            stage.sprite.SetActive(true);
            picked.Add(stage.sprite.GetComponent<SpriteRenderer>().sprite);
        }
        // Sixty random picks are expected to include every available sprite.
        Assert.Equal(stage.sprite.GetComponent<SetSpriteOnEnable>().availableSprites.OrderBy(s => s.name), picked.OrderBy(s => s.name));
    }
}
