/*
 * Holds the id that each ECSComponent copies into ownerEntityId.
 */
using UnityEngine;

public class Entity : MonoBehaviour
{
    public int id;
}
