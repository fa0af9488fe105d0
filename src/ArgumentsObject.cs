/*
 * Serializable wrapper objects that each hold an array of arguments or controls.
 */
using System;
using UnityEngine;

[Serializable]
public class ArgumentsWrapper
{
    public Argument[] arguments;
}

[Serializable]
public class ControlsWrapper
{
    public Control[] controls;
}
