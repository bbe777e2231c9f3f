/*
 * Returns a stack of FieldPos between two points, with or without an explicit grid.
 */
using System.Collections.Generic;

public interface IPathFinder
{
    Stack<FieldPos> FindPath(FieldPos from, FieldPos to, FieldItems[][] field);
    Stack<FieldPos> FindPath(FieldPos from, FieldPos to);
}
