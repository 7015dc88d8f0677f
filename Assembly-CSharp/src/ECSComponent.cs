using UnityEngine;

/// <summary>
/// Known to EntityManager under its owner's id while it is enabled.
/// </summary>
public abstract class ECSComponent : MonoBehaviour
{
    public int ownerEntityId;

    private void OnEnable() {
        EntityManager.Register(this);
    }

    private void OnDisable() {
        EntityManager.Unregister(this);
    }
}
