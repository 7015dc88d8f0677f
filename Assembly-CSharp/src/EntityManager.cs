using System.Collections.Generic;
using System.Linq;

public static class EntityManager
{
    private static readonly List<ECSComponent> components = new List<ECSComponent>();

    public static void Register(ECSComponent component) {
        components.Add(component);
    }

    public static void Unregister(ECSComponent component) {
        components.Remove(component);
    }

    /// <summary>
    /// Null when that entity has no enabled component of type T.
    /// </summary>
    public static T GetEntityComponent<T>(int entityId) where T : ECSComponent {
        return components.OfType<T>().FirstOrDefault(c => c.ownerEntityId == entityId);
    }
}
