// Stand-in for the Unity packages that the game scripts use: Unity UI, the EventSystem, scene
// management, the Input System's settings, TextMeshPro and Cinemachine's impulse source.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public float fillAmount = 1f;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current;

        public GameObject currentSelectedGameObject { get; private set; }

        void OnEnable() => current = this;

        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        static Scene active = new Scene { name = "Stage" };

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName)
        {
            // The active scene changes at once here and no objects are destroyed. Unity finishes a
            // LoadScene in the next frame.
            active = new Scene { name = sceneName };
            Time.timeSinceLevelLoad = 0f;
        }
    }
}

namespace UnityEngine.InputSystem
{
    public class InputSettings
    {
        public enum UpdateMode
        {
            ProcessEventsInDynamicUpdate = 1,
            ProcessEventsInFixedUpdate = 2
        }

        public UpdateMode updateMode = UpdateMode.ProcessEventsInDynamicUpdate;
    }

    public static class InputSystem
    {
        public static InputSettings settings = new InputSettings();
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text = "";
    }
}

namespace Cinemachine
{
    public class CinemachineImpulseDefinition
    {
        public float m_AmplitudeGain = 1f;
        public float m_FrequencyGain = 1f;
    }

    public class CinemachineImpulseSource : UnityEngine.MonoBehaviour
    {
        public CinemachineImpulseDefinition m_ImpulseDefinition = new CinemachineImpulseDefinition();
        /// <summary>Stand-in only: the impulses generated, for a caller to see.</summary>
        public readonly List<(float amplitude, float frequency)> impulses = new List<(float amplitude, float frequency)>();

        public void GenerateImpulse() => impulses.Add((m_ImpulseDefinition.m_AmplitudeGain, m_ImpulseDefinition.m_FrequencyGain));
    }
}
