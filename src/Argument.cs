/*
 * Describes one code argument: its display name, the identifier it shows in code, its kind, an
 * access level and a description. The kind decides the argument's colour: gray for operators,
 * green for variables, yellow for objects and magenta for integers.
 */
using System;
using UnityEngine;

[Serializable]
public class Argument
{
    public string name;
    public string overrideCodeName;
    public ArgumentType argumentType;
    public int levelAccess;
    public string description;

    public string CodeName
    {
        get 
        {
            // With no override, the identifier is built from name: a single word is lowercased, so
            // "Count" becomes "count", and two words become camel case.
            if (string.IsNullOrEmpty(overrideCodeName))
            {
                string[] split = name.Split(' ');
                if (split.Length == 1)
                {
                    return name.ToLower();
                }
                else
                {
                    // Only the first two words are used: "Max Value" becomes "max" + "V" + "alue"
                    // = "maxValue", and "a b c" becomes "aB".
                    return split[0].ToLower() + char.ToUpper(split[1][0]).ToString() + split[1].Substring(1);
                }
            }
            else
            {
                return overrideCodeName;
            }
        }
    }

    public Color GetColor()
    {
        switch (argumentType)
        {
            case ArgumentType.Operator:
            case ArgumentType.BoolOperator:
            case ArgumentType.PossibleLogic: return Color.gray;
            case ArgumentType.Variable: return Color.green;
            case ArgumentType.Object: return Color.yellow;
            case ArgumentType.Integer: return Color.magenta;
            default: return Color.black;
        }
    }

    public enum ArgumentType
    {
        Operator, Variable, Object, Integer, BoolOperator, PossibleLogic
    }
}
