/// <summary>
/// SearchNode represents the node in a search node graph. It can be a
/// vertex of for example an A* algorithm.
/// </summary>
/// <typeparam name="State">The state or vertex of the graph or problem description that we're solving</typeparam>
/// <typeparam name="Action">The action that will take us to a new state</typeparam>
class SearchNode<State, Action> : System.IComparable<SearchNode<State, Action>>
{
    public SearchNode<State, Action> parent;
    public State state;
    public Action action;
    /// <summary>
    /// The path cost of this state in the graph.
    /// </summary>
    public float g;
    /// <summary>
    /// State cost of this node
    /// </summary>
    public float f;

    /// <summary>
    /// g is the path cost from the start. f is g plus the heuristic to the goal.
    /// </summary>
    public SearchNode(SearchNode<State, Action> parent, float g, float f, State state, Action action)
    {
        this.parent = parent;
        this.g = g;
        this.f = f;
        this.state = state;
        this.action = action;
    }

    /// <summary>
    /// Orders by f descending, because other is compared to this. The priority queue keys on the
    /// float f and does not call this.
    /// </summary>
    public int CompareTo(SearchNode<State, Action> other)
    {
        return other.f.CompareTo(f);
    }

    public override string ToString()
    {
        return "SN {f:" + f + ", state: " + state + " action: " + action + "}";
    }
}
