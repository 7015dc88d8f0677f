/*
 * Two jump flags per entity; the example sets jump directly.
 */
using UnityEngine;

public class UserInputComponent : ECSComponent
{
    public bool jump;
    public bool lastFrameJump;
}
