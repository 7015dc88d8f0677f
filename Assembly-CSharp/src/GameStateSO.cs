/*
 * Asset holding run-wide state: the stage list and index, players, continues, score, timers and
 * flags. Setting hideFlags in OnEnable keeps the asset from being unloaded as unused, so its
 * values survive between loads.
 */
using UnityEngine;


[CreateAssetMenu(menuName ="ScriptableObjects/GameState")]
public class GameStateSO : ScriptableObject
{
    public StageSO[] stagesSO;
    public int stageIndex;
    public int numberOfPlayers;
    public int killedPlayers;
    public int continues;
    public int score;
    public float regularStageTime;
    public float remainingStageTime;
    public BossComponent stageBoss;
    public bool playing;
    public bool tutorialIsOn;
    public bool soundIsOn;

    public bool canContinue => continues > 0;

    private void OnEnable() {
        hideFlags = HideFlags.DontUnloadUnusedAsset;
    }

    /// <summary>
    /// Resets progress only; player count, timers, boss and flags keep their values.
    /// </summary>
    public void Reset() {
        stageIndex = 0;
        score = 0;
        killedPlayers = 0;
        continues = 3;
    }

    public StageSO currentStage {
        get {
            return stagesSO[stageIndex];
        }
    }

    public void StageCompleted() {
        // Pre-increment, then clamp: an index of 7 becomes 8 and is clamped back to 7, so the last
        // stage repeats.
        stageIndex = Mathf.Clamp(++stageIndex, 0, 7);
        remainingStageTime = 0f;
    }

    public void Continue() {
        remainingStageTime = 0f;
        killedPlayers = 0;
        // With 1 continue left, this drops it to 0 and canContinue turns false.
        continues--;
    }
}
