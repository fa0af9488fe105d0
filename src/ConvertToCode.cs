/*
 * Turns the placed controls into TextMeshPro rich-text source for an MPI C program, wrapping each
 * token in color tags. StartConvert resets the shared builder and writes a header. It then emits
 * one line per control, opening a brace block for controls with a bracket and closing the block
 * once its rows are used up. Finally it closes any blocks still open, then main. The helpers
 * append to the same static builder and only work after StartConvert has created it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Text;

public static class ConvertToCode
{
    static StringBuilder code;

    static void StartCode(Control[] controls)
    {
        code.Append("<color=grey>#include</color><color=red> <mpi.h></color>");
        code.Append("\n\n<color=blue>int</color> <color=yellow>main</color><color=white>(</color><color=blue>int</color> <color=lightblue>argc</color>, <color=blue>char</color><color=white>**</color> <color=lightblue>argv</color><color=white>)</color>");
        code.Append("\n{\n\t<color=blue>int</color>" + "* <color=lightblue>pickedUpObject</color>;");
        // rank is declared only when some control is named MPI_Comm_rank.
        if (controls.Any(x => x.Name == "MPI_Comm_rank"))
        {
            code.Append("\n\t<color=blue>int</color> <color=lightblue>rank</color>;");
        }
        code.Append("\n\n");
    }

    /// <summary>
    /// Writes one tab per open block; with decrement, each block's remaining-row count also drops
    /// by one, which StartConvert does once per control.
    /// </summary>
    static void TabIn(List<int> brackets, bool decrement = false)
    {
        for (int i = 0; i < brackets.Count; i++)
        {
            if (decrement)
            {
                brackets[i] = brackets[i] - 1;
            }
            code.Append("\t");
        }
    }

    static void ControlWithBrackets(List<int> brackets, Control control)
    {
        // Stores how many following controls the new block encloses; with StartIndex 2 and
        // EndIndex 5 it stores 2, so the next two controls go inside the braces.
        brackets.Add(Mathf.Abs((control.bracket.EndIndex - 1) - control.bracket.StartIndex));
        for (int i = 0; i < control.arguments.Count; i++)
        {
            var arg = control.arguments[i];
            if (i != 0)
            {
                code.Append(" ");
            }
            code.Append("<color=lightblue>");
            code.Append(arg.CodeName);
            code.Append("</color>");
        }
    }

    static void ControlWithNoBrackets(Control control)
    {
        // Arguments are inserted into a copy of the default parameters at the positions in
        // parameterIndex, or appended when that position is past the end. Example: defaults a, b
        // with parameterIndex 1 and argument x give a, x, b.
        List<string> parameters = new List<string>(control.defaultParameters);
        if (control.arguments.Count > 0)
        {
            int argIndex = 0;
            if (control.parameterIndex != null)
            {
                foreach (var index in control.parameterIndex)
                {
                    if (index >= parameters.Count)
                    {
                        parameters.Add(control.arguments[argIndex].CodeName);
                    }
                    else
                    {
                        parameters.Insert(index, control.arguments[argIndex].CodeName);
                    }

                    argIndex++;
                }
            }
        }
        // With one or no resulting parameter and at least one argument, only the first argument is
        // written; with no arguments the defaults are printed as they are.
        if (parameters.Count > 1 || control.arguments.Count == 0)
        {
            for (int i = 0; i < parameters.Count; i++)
            {
                string param = parameters[i];
                if (i != 0)
                {
                    code.Append(", ");
                }
                code.Append("<color=lightblue>");
                code.Append(param);
                code.Append("</color>");
            }
        }
        else if (control.arguments.Count > 0)
        {
            code.Append("<color=lightblue>");
            code.Append(control.arguments[0].CodeName);
            code.Append("</color>");
        }
    }

    public static string StartConvert(Control[] currentControls)
    {
        code = new StringBuilder();
        StartCode(currentControls);
        List<int> brackets = new List<int>();
        foreach (var control in currentControls)
        {
            code.Append("\t");
            bool hasBrackets = false;
            TabIn(brackets, true);
            code.Append("<color=yellow>");
            code.Append(control.CodeName);
            code.Append("</color>");
            int argCount = control.arguments.Count;
            int paramCount = control.defaultParameters.Count;
            bool isElse = control.Name == "Else";
            // Else is written without parentheses.
            if (!isElse)
            {
                code.Append("(");
            }
            if (control.bracket != null)
            {
                ControlWithBrackets(brackets, control);
                hasBrackets = true;
            }
            else
            {
                ControlWithNoBrackets(control);
            }
            if (!isElse)
            {
                code.Append(")");
            }
            if (hasBrackets)
            {
                code.Append("\n");
                TabIn(brackets);
                code.Append("{");
                code.Append("\n");
            }
            else
            {
                code.Append(";\n");
            }

            // Copying the counts lets entries be removed while checking; every block whose count
            // has reached 0 or below gets its closing brace here.
            List<int> bracketsBefore = new List<int>(brackets.ToArray());
            for (int i = 0; i < bracketsBefore.Count; i++)
            {
                if (bracketsBefore[i] <= 0)
                {
                    code.Append("\n");
                    for (int j = 0; j < brackets.Count; j++)
                    {
                        code.Append("\t");
                    }
                    code.Append("}");
                    code.Append("\n");
                    brackets.Remove(brackets.FirstOrDefault(x => x == bracketsBefore[i]));
                }
            }
        }

        // Blocks still open after the last control are closed here, then main's own brace.
        List<int> bracketsBefore2 = new List<int>(brackets.ToArray());
        for (int i = 0; i < bracketsBefore2.Count; i++)
        {
            code.Append("\n");
            for (int j = 0; j < brackets.Count; j++)
            {
                code.Append("\t");
            }
            code.Append("}");
            brackets.Remove(brackets.FirstOrDefault(x => x == bracketsBefore2[i]));
        }
        code.Append("\n}");
        return code.ToString();
    }
}
