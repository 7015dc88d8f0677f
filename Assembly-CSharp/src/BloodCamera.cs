/*
 * Randomly enables the attached camera on roughly one frame in five, making it flicker.
 */
using UnityEngine;
using Cinemachine;

public class BloodCamera : MonoBehaviour
{
    private Camera camera;

    private void Awake() {
        camera = GetComponent<Camera>();
    }

    private void Update() {
        camera.enabled = Random.value < 0.2f;
    }
}
