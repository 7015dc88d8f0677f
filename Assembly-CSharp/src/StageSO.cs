/*
 * Has no fields; in the example GameStateSO holds an array of eight.
 */
using UnityEngine;

public class StageSO : ScriptableObject
{
}
