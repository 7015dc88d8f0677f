/*
 * Creates a fresh GameStateSO and a fixed set of game objects, wires each script's fields to the
 * components beside it, and only then activates the roots in one pass. Objects made through Object
 * start inactive, so Unity holds back Awake and OnEnable, and with them ECSComponent registration,
 * until that last loop. Add copies the owning Entity's id into each ECSComponent, which is what
 * EntityManager lookups match against.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The engine's part: builds in code the objects that Unity would load from the stage's scene,
/// assigning each object's inspector fields before activating it.
/// </summary>
public class Stage
{
    /// <summary>
    /// These are entity ids; Character puts them on each Entity and Add copies them into its
    /// components.
    /// </summary>
    public const int Player1Id = 1, Player2Id = 2, BossId = 3, EnemyId = 4, TrapId = 5, BoyId = 6;

    public GameStateSO gameState;
    public GameObject player, player2, boss, enemy, trap, boyRoot, boy, hud, camera, joysticks, sprite;

    public static Stage Build(int numberOfPlayers = 2, bool withBoss = true)
    {
        Engine.Reset();
        var s = new Stage();
        s.gameState = ScriptableObject.CreateInstance<GameStateSO>();
        // Called before the assignments below, which therefore override anything Reset sets for
        // the same fields.
        s.gameState.Reset();
        s.gameState.numberOfPlayers = numberOfPlayers;
        // Eight separate StageSO instances, one per stage index.
        s.gameState.stagesSO = Enumerable.Range(0, 8).Select(i => ScriptableObject.CreateInstance<StageSO>()).ToArray();
        // A chained assignment: full stage time and remaining stage time both start at 95.7.
        s.gameState.regularStageTime = s.gameState.remainingStageTime = 95.7f;

        s.player = Character("Player", Player1Id);
        // A child, so it is inactive in the hierarchy until the player is activated.
        var particles = Child<Animator>(s.player, "RegenerationParticles");
        var playerAnimation = s.player.AddComponent<PlayerAnimation>();
        // Input and dash components are added only to the player, and Add ties them to Player1Id.
        playerAnimation.input = Add<UserInputComponent>(s.player);
        playerAnimation.movement = s.player.GetComponent<MovementComponent>();
        playerAnimation.health = s.player.GetComponent<HealthComponent>();
        playerAnimation.dash = Add<DashSkillComponent>(s.player);
        playerAnimation.combat = s.player.GetComponent<CombatComponent>();
        playerAnimation.regenerationParticles = particles;
        // The second player gets the common character parts but no animation script; the HUD reads
        // its health below.
        s.player2 = Character("Player2", Player2Id);

        s.boss = Character("Boss", BossId);
        var bossAnimation = s.boss.AddComponent<BossAnimation>();
        bossAnimation.movement = s.boss.GetComponent<MovementComponent>();
        bossAnimation.health = s.boss.GetComponent<HealthComponent>();
        bossAnimation.combat = s.boss.GetComponent<CombatComponent>();
        // With withBoss false, stageBoss is null and the boss carries no BossComponent, though it
        // keeps BossAnimation.
        s.gameState.stageBoss = withBoss ? Add<BossComponent>(s.boss) : null;

        s.enemy = Character("Enemy", EnemyId);
        var enemyAnimation = s.enemy.AddComponent<RegularEnemyAnimation>();
        enemyAnimation.movement = s.enemy.GetComponent<MovementComponent>();
        enemyAnimation.health = s.enemy.GetComponent<HealthComponent>();
        enemyAnimation.combat = s.enemy.GetComponent<CombatComponent>();

        s.trap = Character("Trap", TrapId);
        var trapAnimation = s.trap.AddComponent<TriggerableAnimations>();
        trapAnimation.entity = s.trap.GetComponent<Entity>();
        trapAnimation.combat = s.trap.GetComponent<CombatComponent>();

        // The boy's movement, collision and input live on its parent; OnValidate finds them.
        s.boyRoot = Character("BoyRoot", BoyId);
        Add<RaycastCollisionInfoComponent>(s.boyRoot);
        Add<UserInputComponent>(s.boyRoot);
        s.boy = Child<Animator>(s.boyRoot, "Boy").gameObject;
        s.boy.AddComponent<SpriteRenderer>();
        // Set from BoyId directly, because the boy child has no Entity for Add to read.
        s.boy.AddComponent<BoyAnimationLock>().ownerEntityId = BoyId;

        s.hud = Object<CanvasGroup>("HUD").gameObject;
        var ui = s.hud.AddComponent<UI>();
        ui.canvasGroup = s.hud.GetComponent<CanvasGroup>();
        ui.pauseGroup = Child<CanvasGroup>(s.hud, "PausePanel");
        // Deactivated on its own, so the panel stays hidden when the HUD root is activated at the
        // end.
        ui.pauseGroup.gameObject.SetActive(false);
        ui.resumeGameButton = Child<Image>(ui.pauseGroup.gameObject, "ResumeButton").gameObject;
        ui.gameState = s.gameState;
        ui.player1 = Child<CanvasGroup>(s.hud, "Player1");
        ui.player1Health = s.player.GetComponent<HealthComponent>();
        // Each player's bar is an Image on that section's object, paired with the HealthComponent
        // of the matching character.
        ui.player1HealthBar = ui.player1.gameObject.AddComponent<Image>();
        ui.player2 = Child<CanvasGroup>(s.hud, "Player2");
        ui.player2Health = s.player2.GetComponent<HealthComponent>();
        ui.player2HealthBar = ui.player2.gameObject.AddComponent<Image>();
        ui.boss = Child<CanvasGroup>(s.hud, "Boss");
        ui.bossHealthBar = ui.boss.gameObject.AddComponent<Image>();
        ui.score = Child<TextMeshProUGUI>(s.hud, "Score");
        ui.time = Child<TextMeshProUGUI>(s.hud, "Time");
        // These two are activated here rather than in the final loop, so SceneLoader's Awake sets
        // SceneLoader.instance before any root wakes.
        Object<EventSystem>("EventSystem").gameObject.SetActive(true);
        Object<SceneLoader>("SceneLoader").gameObject.SetActive(true);

        s.camera = Object<Camera>("Main Camera").gameObject;
        s.camera.AddComponent<BloodCamera>();
        s.camera.AddComponent<Cinemachine.CinemachineImpulseSource>();
        s.camera.AddComponent<CameraImpulse>();

        s.joysticks = Object<Text>("DebugJoysticks").gameObject;
        s.joysticks.AddComponent<DebugJoysticks>().outputText = s.joysticks.GetComponent<Text>();

        s.sprite = Object<SpriteRenderer>("RandomSprite").gameObject;
        var setSprite = s.sprite.AddComponent<SetSpriteOnEnable>();
        setSprite.renderer = s.sprite.GetComponent<SpriteRenderer>();
        // Three sprites are built in code, so the one picked shows by its name.
        setSprite.availableSprites = new[] { "A", "B", "C" }.Select(n => new Sprite { name = n }).ToArray();

        // Roots wake in this order, so the characters' scripts run Awake and OnEnable before the
        // HUD, camera and debug objects.
        foreach (var root in new[] { s.player, s.player2, s.boss, s.enemy, s.trap, s.boyRoot, s.hud, s.camera, s.joysticks, s.sprite })
        {
            root.SetActive(true);
        }
        return s;
    }

    /// <summary>An inactive object holding a T, so that its fields can be set before it wakes.</summary>
    static T Object<T>(string name) where T : Component, new()
    {
        var gameObject = new GameObject(name);
        // Deactivated before AddComponent, so T's Awake and OnEnable wait until the object is
        // activated.
        gameObject.SetActive(false);
        return gameObject.AddComponent<T>();
    }

    static T Child<T>(GameObject parent, string name) where T : Component, new()
    {
        var child = new GameObject(name).AddComponent<T>();
        // Once parented, the child is inactive in the hierarchy whenever its parent is, and it
        // activates along with the parent.
        child.transform.SetParent(parent.transform);
        return child;
    }

    static T Add<T>(GameObject gameObject) where T : ECSComponent, new()
    {
        var component = gameObject.AddComponent<T>();
        // The object must carry an Entity. The id is set while the object is inactive, so it is
        // already in place when OnEnable registers the component.
        component.ownerEntityId = gameObject.GetComponent<Entity>().id;
        return component;
    }

    /// <summary>An entity with its animator, renderer, movement, health and combat.</summary>
    static GameObject Character(string name, int id)
    {
        // Inactive from the start, so every component added below waits to wake until Build's
        // final loop.
        var gameObject = Object<Entity>(name).gameObject;
        gameObject.GetComponent<Entity>().id = id;
        gameObject.AddComponent<Animator>();
        gameObject.AddComponent<SpriteRenderer>();
        Add<MovementComponent>(gameObject).grounded = true;
        var health = Add<HealthComponent>(gameObject);
        // Every character starts at full health, 10 of 10.
        health.currentHealth = health.maxHealth = 10f;
        Add<CombatComponent>(gameObject);
        return gameObject;
    }
}
