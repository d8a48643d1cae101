using System.Collections.Generic;

/// <summary>
/// What ShortestPathGraphSearch needs to know about a graph: the actions out of a state, where each leads, what it
/// costs, and an estimate of the cost left to the goal.
/// </summary>
public interface IShortestPath<State, Action>
{
    float Heuristic(State fromState, State toState);

    List<Action> Expand(State fromState);

    float ActualCost(State fromState, Action action);

    State ApplyAction(State fromState, Action action);
}
