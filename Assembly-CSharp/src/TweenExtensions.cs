using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Tweens run as coroutines on the object: every frame step gets t rising from 0 to 1 over duration
/// seconds, then step(1) and onComplete.
/// </summary>
public static class TweenExtensions
{
    /// <summary>
    /// Scaled time, so it halts while timeScale is 0.
    /// </summary>
    public static void DoTween01(this GameObject gameObject, Action<float> step, float duration, Action onComplete = null) {
        gameObject.GetComponent<MonoBehaviour>().StartCoroutine(Tween01(step, duration, onComplete, () => Time.deltaTime));
    }

    public static void DoUnscaledTween01(this GameObject gameObject, Action<float> step, float duration, Action onComplete = null) {
        gameObject.GetComponent<MonoBehaviour>().StartCoroutine(Tween01(step, duration, onComplete, () => Time.unscaledDeltaTime));
    }

    private static IEnumerator Tween01(Action<float> step, float duration, Action onComplete, Func<float> deltaTime) {
        for (float elapsed = 0f; elapsed < duration; elapsed += deltaTime()) {
            step(elapsed / duration);
            yield return null;
        }
        step(1f);
        onComplete?.Invoke();
    }
}
