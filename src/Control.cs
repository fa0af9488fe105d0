/*
 * A serializable description of one code block, with its name, category, unlock level, help text,
 * argument rules and a bracket link, filled in from JSON by JsonUtility. The copy constructor
 * gives each placed block its own Control instance, and GetColor maps a category to the block's
 * tint.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Control
{
    public string name;
    public string overrideCodeName;
    public string Name { get => name; set => name = value; }
    /// <summary>
    /// Falls back to Name when overrideCodeName is null or empty.
    /// </summary>
    public string CodeName {
        get
        {
            if (!string.IsNullOrEmpty(overrideCodeName))
                return this.overrideCodeName;
            return Name;
        }
    }
    public ControlType type;
    /// <summary>
    /// Compared against the current level; blocks with a higher value are filtered out of the
    /// sidebar.
    /// </summary>
    public int levelAccess;
    public string description;
    public List<Argument> arguments = new List<Argument>();
    public string parameter;
    public bool single;
    public int[] parameterIndex = new int[] { };
    public List<string> defaultParameters = new List<string>();
    public int maxParameters = 1;
    public Bracket bracket;
    public List<Argument.ArgumentType> validArguments = new List<Argument.ArgumentType>();

    /// <summary>
    /// arguments is not copied: the copy starts with the field initializer's empty list, and
    /// bracket stays null. parameterIndex, defaultParameters and validArguments are assigned by
    /// reference, so the copy shares those instances with the source and changes through one show
    /// through the other.
    /// </summary>
    public Control(Control control)
    {
        name = control.Name;
        type = control.type;
        levelAccess = control.levelAccess;
        description = control.description;
        parameter = control.parameter;
        single = control.single;
        parameterIndex = control.parameterIndex;
        defaultParameters = control.defaultParameters;
        overrideCodeName = control.overrideCodeName;
        maxParameters = control.maxParameters;
        validArguments = control.validArguments;
    }

    /// <summary>
    /// Each channel is a 0–255 value divided by 255 to fit Unity's 0–1 Color range; a type without
    /// a case gets black.
    /// </summary>
    public static Color GetColor(ControlType type)
    {
        switch (type)
        {
            case ControlType.Action:
                return new Color(44f/255f, 130f / 255f, 201f / 255f);
            case ControlType.Logic:
                return new Color(240f / 255f, 52f / 255f, 52f / 255f);
            case ControlType.MPI:
                return new Color(238f / 255f, 238f / 255f, 155f / 255f);
            default:
                return Color.black;
        }
    }

    public enum ControlType
    {
        Action,
        Logic,
        MPI
    }

    public enum ControlName
    {
        If, 
        Broadcast,
        Action
    }
    public override string ToString()
    {
        return Name;
    }
}
