/*
 * Abstract base pairing a lock flag with a queue of deferred actions; subclasses implement
 * Execute.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class AnimationLock : ECSComponent
{
    public bool locked;
    public Queue<Action> queueActions = new Queue<Action>();

    public abstract void Execute();
}
