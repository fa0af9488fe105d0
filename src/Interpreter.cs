/*
 * Base for interpreters holding the calling worker and its control; ConvertFromArgumentToInt maps
 * the rank variables from the worker's rank (rank 2 gives 1 for "Rank - 1"), any other variable to
 * -1, and parses literals with int.Parse.
 */
using UnityEngine;

public class Interpreter
{
    protected Worker caller;
    protected Control control;

    public Interpreter(Worker caller, Control control)
    {
        this.caller = caller;
        this.control = control;
    }

    protected int ConvertFromArgumentToInt(Argument argument)
    {
        if (argument.argumentType == Argument.ArgumentType.Variable)
        {
            switch (argument.name)
            {
                case "Rank":
                    return caller.rank;
                case "Rank + 1":
                    return caller.rank + 1;
                case "Rank - 1":
                    return caller.rank - 1;
                default:
                    return -1;
            }
        }
        else
        {
            return int.Parse(argument.name);
        }
    }
}
