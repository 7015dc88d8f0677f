/*
 * Builds one stage and then walks it through fixed steps. Each step sets component fields or
 * raises an EventBus event, may run frames, and prints one labelled line of animator parameters,
 * colors or HUD values read back. The local helpers all work on the same built stage: Frames
 * advances the engine, Bools reads animator booleans, Print aligns the labels and Hud sums up the
 * UI. Each step reads state left by the steps before it, so changing their order changes what gets
 * printed.
 */
using System;
using System.Linq;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Plays the engine's and the game systems' part for one stage: raises the events that the scripts
// listen to, runs frames and prints what the scripts set.
Input.SetJoystickNames("Gamepad A", "Gamepad B");
// Build's defaults give two players and a boss that carries BossComponent.
Stage stage = Stage.Build();
// These objects carry ids 1 and 3 from Stage's constants; enemy and trap below carry 4 and 5.
Entity player = stage.player.GetComponent<Entity>(), boss = stage.boss.GetComponent<Entity>();
Entity enemy = stage.enemy.GetComponent<Entity>(), trap = stage.trap.GetComponent<Entity>();
Animator animator = stage.player.GetComponent<Animator>();
UI ui = stage.hud.GetComponent<UI>();
// Runs Engine.RunFrame count times; Frames(0) runs none.
void Frames(int count) { for (int i = 0; i < count; i++) Engine.RunFrame(); }
// Reads each named animator bool from o and joins the results as "name=value" with spaces.
string Bools(GameObject o, params string[] names) => string.Join(" ", names.Select(n => n + "=" + o.GetComponent<Animator>().GetBool(n)));
// The label is left-aligned in 22 columns, so "Boss" is followed by 18 spaces before the value.
void Print(string part, string what) => Console.WriteLine($"{part,-22}{what}");
// Fill amounts print with one decimal, so 0.64 shows as 0.6.
string Hud() => $"alpha={ui.canvasGroup.alpha} player2={ui.player2.gameObject.activeInHierarchy} boss={ui.boss.gameObject.activeInHierarchy} bars={ui.player1HealthBar.fillAmount:0.0}/{ui.bossHealthBar.fillAmount:0.0} score={ui.score.text} time={ui.time.text} visible={ui.time.gameObject.activeInHierarchy}";

// Printed before StageStarts, so the next HUD line shows what the event and one frame changed.
Print("HUD", Hud());
EventBus.Raise(new GameEvent_StageStarts());
// Set before the frame, so that frame reads velocity (5, -2).
stage.player.GetComponent<MovementComponent>().velocity = new Vector2(5f, -2f);
Frames(1);
Print("HUD stage starts", Hud());
Print("Player", Bools(stage.player, "transform", "idle", "run", "duck", "grounded", "guard") + " verticalVelocity=" + animator.GetFloat("verticalVelocity"));
// Health is set by hand to 6 of the maximum of 10 that Stage gives, before the two hits are
// raised.
stage.player.GetComponent<HealthComponent>().currentHealth = 6f;
EventBus.Raise(new GameEvent_EntityIsHit(player, DamageType.Electric));
// Electric and then Fire are raised back to back with no frame in between.
EventBus.Raise(new GameEvent_EntityIsHit(player, DamageType.Fire));
Print("Player hits", Bools(stage.player, "hit") + " color=" + stage.player.GetComponent<SpriteRenderer>().color);
// Twenty frames pass before the color and the HUD bar are read again.
Frames(20);
Print("Player fire ends", "color=" + stage.player.GetComponent<SpriteRenderer>().color + " HUD bar=" + ui.player1HealthBar.fillAmount);
// The component is added and then given its owner. EntityManager compares ownerEntityId only when
// asked, so lookups by player.id still find it even if it registered first.
var dizzy = stage.player.AddComponent<IsDizzyComponent>();
dizzy.ownerEntityId = player.id;
dizzy.damageType = DamageType.Electric;
EventBus.Raise(new GameEvent_EntityDizzyness(dizzy, true));
Print("Player dizzy", Bools(stage.player, "electrified"));
// The dizziness is ended before the dash events, and the dash line reads "electrified" again after
// it.
EventBus.Raise(new GameEvent_EntityDizzyness(dizzy, false));
EventBus.Raise(new GameEvent_DashBegins(player, true));
EventBus.Raise(new GameEvent_DashEnds(player, false, true));
Print("Player dash", Bools(stage.player, "electrified", "dashForwardBegins", "dashBackEnds"));
stage.player.GetComponent<HealthComponent>().isRegenerating = true;
// The regenerating flag and the health of 8 are set before the event and the frame that follow.
stage.player.GetComponent<HealthComponent>().currentHealth = 8f;
EventBus.Raise(new GameEvent_RegenerationBegins(player));
Frames(1);
// regenerationParticles is the child Animator "RegenerationParticles" that Stage created, read for
// its own "regenerating" bool.
Print("Player regenerates", Bools(stage.player, "regenerate") + " particles=" + stage.player.GetComponent<PlayerAnimation>().regenerationParticles.GetBool("regenerating") + " HUD bar=" + ui.player1HealthBar.fillAmount);
EventBus.Raise(new GameEvent_MeleeAttack(player, 1));
// Called directly after the attack event, and then the CombatComponent flag is read back.
stage.player.GetComponent<PlayerAnimation>().HitFrameReached();
Print("Player attacks", Bools(stage.player, "attack") + " hitFrameReached=" + stage.player.GetComponent<CombatComponent>().hitFrameReached);
EventBus.Raise(new GameEvent_EntityDies(player, 3f));
// The player dies right after regenerating, and the line reads "regenerate" together with "dead".
Print("Player dies", Bools(stage.player, "dead", "regenerate"));

stage.boss.GetComponent<MovementComponent>().velocity = new Vector2(20f, 0f);
// blockAnimation is set before the hit and the frame, and the line reads the Animator speed that
// follows.
stage.boss.GetComponent<CombatComponent>().blockAnimation = true;
// The boss is set to 4 of 10 health before it is hit.
stage.boss.GetComponent<HealthComponent>().currentHealth = 4f;
EventBus.Raise(new GameEvent_EntityIsHit(boss, DamageType.Electric));
Frames(1);
Print("Boss", Bools(stage.boss, "idle", "run") + " speed=" + stage.boss.GetComponent<Animator>().speed + " color=" + stage.boss.GetComponent<SpriteRenderer>().color);
// Twenty frames pass before the boss is read again, this time after a melee attack with 2.
Frames(20);
EventBus.Raise(new GameEvent_MeleeAttack(boss, 2));
Print("Boss later", "speed=" + stage.boss.GetComponent<Animator>().speed + " color=" + stage.boss.GetComponent<SpriteRenderer>().color + " comboCount=" + stage.boss.GetComponent<Animator>().GetInteger("comboCount") + " " + Bools(stage.boss, "attack"));
// The score is set before the boss dies, so the later HUD lines can show 42.
stage.gameState.score = 42;
EventBus.Raise(new GameEvent_EntityDies(boss, 6f));
Print("Boss dies", Bools(stage.boss, "regularDeath", "heavyDeath"));

// Hit, ranged attack and death are raised with no frames between them, so one print shows all four
// bools.
EventBus.Raise(new GameEvent_EntityIsHit(enemy, DamageType.Fire));
EventBus.Raise(new GameEvent_RangeAttack(enemy));
EventBus.Raise(new GameEvent_EntityDies(enemy, 2f));
Print("Enemy", Bools(stage.enemy, "hit", "attack", "regularDeath", "heavyDeath"));

var boyLock = stage.boy.GetComponent<BoyAnimationLock>();
boyLock.movementComponent.velocity = new Vector2(3f, 2f);
// A chained assignment sets both the input's jump and the movement's jumpTrigger to true.
boyLock.uic.jump = boyLock.movementComponent.jumpTrigger = true;
// Execute is called directly, once, after velocity (3, 2) is set.
boyLock.Execute();
Print("Boy", $"locked={boyLock.locked} flipX={boyLock.renderer.flipX} " + Bools(stage.boy, "JumpTrigger", "Grounded") + $" XSpeed={boyLock.animator.GetFloat("XSpeed")} YSpeed={boyLock.animator.GetFloat("YSpeed")}");
boyLock.queueActions.Enqueue(() => Print("Boy unlock", "first queued action"));
boyLock.queueActions.Enqueue(() => Print("Boy unlock", "second queued action, locked=" + boyLock.locked));
// Two actions are queued before the unlock; each one prints, so the output shows whether they run,
// in what order, and the value of locked at the second one.
boyLock.AnimationUnlock();

EventBus.Raise(new GameEvent_TriggerTrap(trap));
EventBus.Raise(new GameEvent_TrapWarning(trap, true));
// Trigger and warning are raised back to back and read together.
Print("Trap", Bools(stage.trap, "trigger", "warning"));
// Called directly, and then the trigger and attack bools and the combat flag are read back.
stage.trap.GetComponent<TriggerableAnimations>().CombatAnimationCompleted();
Print("Trap clip ends", Bools(stage.trap, "trigger", "attack") + " combatAnimationCompleted=" + stage.trap.GetComponent<CombatComponent>().combatAnimationCompleted);

// Remaining time is set to 20.5 before one frame; 15 more frames pass before the second HUD read.
stage.gameState.remainingStageTime = 20.5f;
Frames(1);
Print("HUD", Hud());
Frames(15);
Print("HUD blink", Hud());

EventBus.Raise(new GameEvent_PauseGame(true));
// Forty frames pass between the pause event and the read of timeScale, the panel alpha, the
// selection and the input update mode.
Frames(40);
Print("Pause", $"timeScale={Time.timeScale} panel={ui.pauseGroup.alpha} selected={EventSystem.current.currentSelectedGameObject.name} input={InputSystem.settings.updateMode}");
// Unpauses by calling the UI method directly, unlike the pause, which came through an event.
ui.UnpauseGame();
Frames(20);
Print("Unpause", $"timeScale={Time.timeScale} panel={ui.pauseGroup.gameObject.activeInHierarchy} input={InputSystem.settings.updateMode}");
// SendMessage calls OnApplicationFocus(false) on every MonoBehaviour of the HUD object that
// defines it.
stage.hud.SendMessage("OnApplicationFocus", false);
Print("Focus lost", $"timeScale={Time.timeScale} panel={ui.pauseGroup.gameObject.activeInHierarchy}");
ui.QuitGame();
Print("Quit", $"timeScale={Time.timeScale} scene={SceneManager.GetActiveScene().name}");
// StageEnds comes after Quit, and one frame passes before the last HUD read.
EventBus.Raise(new GameEvent_StageEnds());
Frames(1);
Print("HUD stage ends", $"alpha={ui.canvasGroup.alpha} timeScale={Time.timeScale} panel={ui.pauseGroup.gameObject.activeInHierarchy}");

GameStateSO state = stage.gameState;
// Nine completions are made against the eight StageSO that Stage creates, and then Continue is
// called once.
for (int i = 0; i < 9; i++) state.StageCompleted();
state.Continue();
// Array.IndexOf gives -1 when currentStage is not one of stagesSO, such as when it is null.
Print("Game state", $"stageIndex={state.stageIndex} currentStage={Array.IndexOf(state.stagesSO, state.currentStage)} continues={state.continues} canContinue={state.canContinue}");

CameraImpulse.Shake(2f, 0.5f);
Print("Camera shake", string.Join(" ", stage.camera.GetComponent<CinemachineImpulseSource>().impulses));
int rendered = 0;
// Adds one for each of the 100 frames that ends with the camera enabled, so the count ranges from
// 0 to 100.
for (int i = 0; i < 100; i++) { Frames(1); rendered += stage.camera.GetComponent<Camera>().enabled ? 1 : 0; }
Print("Blood camera", $"rendered {rendered} of 100 frames");

Input.SetAxis("Horizontal1", 0.5f);
// Adding 2 to Joystick1Button0 gives Joystick1Button2.
Input.PressKey(KeyCode.Joystick1Button0 + 2);
Frames(1);
// Newlines become " | " so the joystick text prints on one line.
Print("Joysticks", stage.joysticks.GetComponent<Text>().text.Replace("\n", " | "));
// The name is A, B or C, the three sprites that Stage gives SetSpriteOnEnable.
Print("Random sprite", stage.sprite.GetComponent<SpriteRenderer>().sprite.name);
