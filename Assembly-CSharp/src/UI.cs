/*
 * Drives the in-stage HUD and the pause menu. While enabled it listens on the EventBus. Stage
 * start shows the HUD and hides the second-player panel or the boss panel when they are not
 * needed. Stage end hides the HUD, and hits and non-player deaths refresh the health bars and the
 * score. Pause events, loss of app focus and app pause freeze Time.timeScale, while unpausing and
 * quitting restore it. The HUD's canvasGroup alpha doubles as the signal that a stage is running,
 * for a coroutine that clears stray pauses.
 */
using TMPro;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using UnityEngine.EventSystems;

public class UI : MonoBehaviour
{
    public CanvasGroup canvasGroup;
    public CanvasGroup pauseGroup;
    public GameStateSO gameState;
    public CanvasGroup player1;
    public HealthComponent player1Health;
    public Image player1HealthBar;
    public CanvasGroup player2;
    public HealthComponent player2Health;
    public Image player2HealthBar;
    public CanvasGroup boss;
    public HealthComponent bossHealth;
    public Image bossHealthBar;
    public TextMeshProUGUI score;
    public TextMeshProUGUI time;
    public GameObject resumeGameButton;
    /// <summary>
    /// Stays false until the HUD first shows; until then, regaining focus unpauses rather than
    /// leaving the game paused.
    /// </summary>
    bool gameStarted;

    void Awake()
    {
        // Hidden until OnStageStarts sets alpha to 1, which is the change the coroutine below
        // waits for.
        canvasGroup.alpha = 0;
        // Without coroutine sometimes the game starts paused. No idea why
        StartCoroutine(FixUnwantedPause());
    }

    IEnumerator FixUnwantedPause()
    {
        // Waits for the HUD to become visible, meaning a stage has started, before marking the
        // game as started.
        yield return new WaitUntil(() => canvasGroup.alpha > 0.9);

        gameStarted = true;

        // From then on, every frame the HUD is hidden after a stage ends, time is forced back on
        // and the pause panel is dropped.
        while (true)
        {
            if (canvasGroup.alpha < 0.01f)
            {
                Time.timeScale = 1;
                pauseGroup.gameObject.SetActive(false);
            }
            yield return 0;
        }
    }

    private void OnEnable() {
        EventBus.AddListener<GameEvent_EntityIsHit>(OnEntityIsHit);
        EventBus.AddListener<GameEvent_StageStarts>(OnStageStarts);
        EventBus.AddListener<GameEvent_StageEnds>(OnStageEnds);
        EventBus.AddListener<GameEvent_EntityDies>(OnEntityDies);
        EventBus.AddListener<GameEvent_PauseGame>(OnPauseGame);
    }

    private void OnDisable() {
        EventBus.RemoveListener<GameEvent_EntityIsHit>(OnEntityIsHit);
        EventBus.RemoveListener<GameEvent_StageStarts>(OnStageStarts);
        EventBus.RemoveListener<GameEvent_StageEnds>(OnStageEnds);
        EventBus.RemoveListener<GameEvent_EntityDies>(OnEntityDies);
        EventBus.RemoveListener<GameEvent_PauseGame>(OnPauseGame);
    }

    private void OnStageStarts(GameEvent_StageStarts e)
    {
        if (gameState.numberOfPlayers == 1)
        {
            player2.gameObject.SetActive(false);
        }

        if (gameState.stageBoss != null)
        {
            // Looked up from the boss's owner entity each stage, so hit events can be matched
            // against it.
            bossHealth = EntityManager.GetEntityComponent<HealthComponent>(gameState.stageBoss.ownerEntityId);
        }
        else
        {
            boss.gameObject.SetActive(false);
        }

        canvasGroup.alpha = 1f;
    }

    private void OnStageEnds(GameEvent_StageEnds e)
    {
        canvasGroup.alpha = 0;
    }

    private void OnEntityDies(GameEvent_EntityDies e)
    {
        // Only non-player deaths trigger a redraw of gameState.score; this class never changes the
        // score itself.
        if (e.entity.id != player1Health.ownerEntityId && e.entity.id != player2Health.ownerEntityId)
        {
            UpdateScore();
        }
    }

    private void OnPauseGame(GameEvent_PauseGame e)
    {
        if (e.pauseGame)
        {
            PauseGame();
        }
    }


    void UpdateScore()
    {
        // D4 zero-pads to four digits, so 42 is shown as 0042.
        score.text = gameState.score.ToString("D4");
    }

    private void OnEntityIsHit(GameEvent_EntityIsHit e)
    {
        if (e.entity.id == player1Health.ownerEntityId)
        {
            UpdateHealthBar(player1HealthBar, player1Health);

        }
        if (e.entity.id == player2Health.ownerEntityId)
        {
            UpdateHealthBar(player2HealthBar, player2Health);

        }

        // bossHealth is only looked up when the stage has a boss, so it may be null.
        if (bossHealth != null && e.entity.id == bossHealth.ownerEntityId)
        {
            UpdateHealthBar(bossHealthBar, bossHealth);
        }
    }

    void UpdateHealthBar(Image healthBar, HealthComponent health)
    {
        healthBar.fillAmount = health.currentHealth / health.maxHealth;
    }

    void OnApplicationFocus(bool hasFocus)
    {
        // Starts paused by the hasFocus events
        if (hasFocus)
        {
            // Before the stage starts, gaining focus undoes any pause caused by an earlier loss of
            // focus.
            if(!gameStarted) UnpauseGame();
        } else
        {
            PauseGame();
        }
    }

    void OnApplicationPause(bool isPaused)
    {
        if (isPaused)
        {
            PauseGame();
        }
    }

    public void PauseGame()
    {
        // If the pause panel is already showing, return, so repeated triggers neither restart the
        // fade nor reselect the button.
        if (pauseGroup.gameObject.activeInHierarchy)
        {
            return;
        }

        pauseGroup.gameObject.SetActive(true);
        // With timeScale at 0, FixedUpdate stops running, so input must be processed in the
        // regular update for the pause menu to respond; UnpauseGame switches it back.
        InputSystem.settings.updateMode = InputSettings.UpdateMode.ProcessEventsInDynamicUpdate;
        Time.timeScale = 0;
        // Uses an unscaled tween because scaled time is frozen from this point on.
        gameObject.DoUnscaledTween01((t) =>
        {
            pauseGroup.alpha = t;
        }, 0.5f);
        // Gives gamepad navigation a starting point on the resume button.
        EventSystem.current.SetSelectedGameObject(resumeGameButton);
    }

    public void UnpauseGame()
    {
        // Time resumes first so the scaled fade-out can advance; the panel is deactivated only
        // once the fade finishes.
        Time.timeScale = 1;
        gameObject.DoTween01((t) =>
        {
            pauseGroup.alpha = 1-t;
        }, 0.25f, () => {
            pauseGroup.gameObject.SetActive(false);
        });

        InputSystem.settings.updateMode = InputSettings.UpdateMode.ProcessEventsInFixedUpdate;
        // OnPauseGame ignores false, so announcing the unpause does not loop back into PauseGame.
        EventBus.Raise(new GameEvent_PauseGame(false));
    }


    public void QuitGame()
    {
        // Time.timeScale is global and carries across scene loads, so it is restored before
        // leaving for the menu.
        Time.timeScale = 1;
        SceneLoader.instance.Load("MainMenuGamepads");
    }

    void Update()
    {
        // Regeneration raises no hit event, so bars that are regenerating are refreshed every
        // frame.
        if (player1Health.isRegenerating) UpdateHealthBar(player1HealthBar, player1Health);
        if (player2Health.isRegenerating) UpdateHealthBar(player2HealthBar, player2Health);

        // For example, 95.7 seconds gives minutes 1 and seconds 35, shown as 01:35.
        int minutes = (int)(gameState.remainingStageTime / 60);
        int seconds = (int)(gameState.remainingStageTime % 60);
        time.text = minutes.ToString("00") + ":" + seconds.ToString("00");

        // Blinks the timer during the last 29 seconds. PingPong rises to 0.5 and back once per
        // second, and the text shows only at 0.25 or above, so it is visible for half of each
        // second. At 00:00 it stays shown.
        if (minutes == 0 && (seconds < 30 && seconds > 0))
        {
            float t = Mathf.PingPong(Time.timeSinceLevelLoad, 0.5f);
            time.gameObject.SetActive(t >= 0.25f);
        } else
        {
            time.gameObject.SetActive(true);
        }
    }
}
