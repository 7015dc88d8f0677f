/*
 * Exposes a static Shake that sets the impulse gains and then fires a Cinemachine impulse.
 */
using UnityEngine;
using Cinemachine;

public class CameraImpulse : MonoBehaviour
{
    /// <summary>
    /// Static, so whichever instance ran Awake last supplies the source.
    /// </summary>
    private static CinemachineImpulseSource impulseSource;

    private void Awake() {
        impulseSource = GetComponent<CinemachineImpulseSource>();
    }

    public static void Shake(float amplitude, float frequency)
    {
        impulseSource.m_ImpulseDefinition.m_AmplitudeGain = amplitude;
        impulseSource.m_ImpulseDefinition.m_FrequencyGain = frequency;
        impulseSource.GenerateImpulse();
    }
}
