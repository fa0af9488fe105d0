/*
 * Evaluates If and Else controls for a worker and reports the outcome through two callbacks:
 * onTrue when the branch should run, onFalse with a span taken from the control's bracket start
 * and end indexes otherwise. If conditions are read left to right as operand, operator, operand
 * triples joined by AND or OR with no precedence between them, and the caller passes in whether
 * the previous If was false so that Else can act on it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LogicInterpreter : Interpreter
{
    private Action onTrue;
    private Action<int> onFalse;
    private bool lastIfSentenceFalse;

    public LogicInterpreter(Control control, Worker caller, Action onTrue, Action<int> onFalse, bool lastIfSentenceFalse) : base(caller, control)
    {
        this.onTrue = onTrue;
        this.onFalse = onFalse;
        this.lastIfSentenceFalse = lastIfSentenceFalse;

        // Only reports the missing rank; evaluation still goes on, so rank variables read whatever
        // rank the worker currently holds.
        if(!caller.rankInitialized)
        {
            ExceptionHandler._instance.RuntimeError("Could not retrieve rank, did you forget to add MPI_Comm_rank?", caller);
        }

        switch (control.Name)
        {
            case "If":
                if (control.arguments.Count == 0)
                {
                    ExceptionHandler._instance.RuntimeError($"Control '{control.Name}' does not have any parameters", caller);
                    return;
                }

                // Passes a copy because IfSentence removes every clause it consumes from the list.
                IfSentence(new List<Argument>(control.arguments));
                break;
            case "Else":
                Else();
                break;

        }
    }

    private void IfSentence(List<Argument> arguments)
    {
        if(arguments.Count < 3)
        {
            ExceptionHandler._instance.RuntimeError($"Control '{control.Name}' does not have 3 arguments", caller);
            return;
        }

        Argument param1 = arguments[0];
        Argument arg = arguments[1];
        Argument param2 = arguments[2];

        string value1 = param1.argumentType == Argument.ArgumentType.Variable ? ConvertFromArgumentToInt(param1).ToString() : param1.name;
        string value2 = param2.argumentType == Argument.ArgumentType.Variable ? ConvertFromArgumentToInt(param2).ToString() : param2.name;
        arguments.RemoveRange(0, 3);
        bool sentenceHasModulo = false;
        // A modulo clause takes two more arguments, an operator and a right side: with rank 7,
        // Rank % 3 == 1 yields 1 and compares "1" with "1", which is true.
        if(arg.name == "%")
        {
            //Example: variable (2) % (5) == 0
            int mod = int.Parse(value1) % int.Parse(value2);
            string arg2 = arguments[0].name;
            string arg3 = arguments[1].name;
            arguments.RemoveRange(0, 2);
            sentenceHasModulo = CheckSentenceTrue(arg2, mod.ToString(), arg3);
        }
        else
        {
            sentenceHasModulo = CheckSentenceTrue(arg.name, value1, value2);
        }
        if (arguments.Count > 0)
        {
            // A true clause followed by AND evaluates the remaining clauses recursively; followed
            // by OR it succeeds at once without reading further.
            if (sentenceHasModulo && arguments[0].argumentType == Argument.ArgumentType.PossibleLogic)
            {
                if (arguments[0].name.Equals("AND"))
                {
                    arguments.RemoveAt(0);
                    IfSentence(arguments);
                }
                else if (arguments[0].name.Equals("OR"))
                {
                    onTrue?.Invoke();
                }
            }
            else
            {
                // A false clause followed by OR gets another chance from the remaining clauses;
                // anything else ends in onFalse.
                if(arguments[0].name.Equals("OR"))
                {
                    arguments.RemoveAt(0);
                    IfSentence(arguments);
                }
                else
                {
                    onFalse?.Invoke(Mathf.Abs(control.bracket.EndIndex - control.bracket.StartIndex));
                }
            }
        }
        else
        {
            if (sentenceHasModulo)
            {
                onTrue?.Invoke();
            }
            else
            {
                onFalse?.Invoke(Mathf.Abs(control.bracket.EndIndex - control.bracket.StartIndex));
            }
        }
    }

    bool CheckSentenceTrue(string arg, string value1, string value2)
    {
        // == and != compare the text, so "5" and "05" differ; the ordering operators parse both
        // sides as integers, and an unknown operator yields false.
        switch(arg)
        {
            case "==":
                return value1 == value2;
            case "!=":
                return value1 != value2;
            case ">":
                return int.Parse(value1) > int.Parse(value2);
            case "<":
                return int.Parse(value1) < int.Parse(value2);
            case ">=":
                return int.Parse(value1) >= int.Parse(value2);
            case "<=":
                return int.Parse(value1) <= int.Parse(value2);
        }

        return false;
    }

    private void Else()
    {
        //Only if the if sentence was false will true go
        if (lastIfSentenceFalse)
        {
            onTrue?.Invoke();
        }
        else
        {
            // Here the span is end index minus start index as is, while the If path takes its
            // absolute value.
            onFalse?.Invoke(control.bracket.EndIndex - control.bracket.StartIndex);
        }
    }
}
