/*
 * Runs an A* search over a graph described by an IShortestPath object. That object supplies each
 * state's actions, the state an action leads to, the step cost and a heuristic estimate.
 * GetShortestPath keeps three things: a priority queue ordered by f (g plus heuristic), a set of
 * expanded states, and a map from each state ever queued to its best known node. When the goal is
 * dequeued, BuildSolution walks the parent links back to the start and returns the actions in
 * order. If the queue runs dry, the method returns null.
 */
using System.Collections.Generic;
using System.Linq;

/// <typeparam name="State">The type of the graph state (or vertice)</typeparam>
/// <typeparam name="Action">The type of an action</typeparam>
public class ShortestPathGraphSearch<State, Action>
{
    /// <summary>
    /// Wraps a float so that comparison, equality and hashing all go by the number itself. Two
    /// instances holding the same value are therefore equal and hash alike.
    /// </summary>
    private class Float : System.IComparable<Float>
    {
        public readonly float f;
        
        public Float(float f)
        {
            this.f = f;
        }

        public int CompareTo(Float other)
        {
            return this.f.CompareTo(other.f);
        }

        public override bool Equals(object obj)
        {
            // If parameter is null return false.
            if (obj == null)
            {
                return false;
            }

            // If parameter cannot be cast to Float return false.
            Float p = obj as Float;
            if ((object)p == null)
            {
                return false;
            }

            // Return true if the fields match:
            return (f == p.f);
        }

        public bool Equals(Float p)
        {
            // If parameter is null return false:
            if ((object)p == null)
            {
                return false;
            }

            // Return true if the fields match:
            return (f == p.f);
        }

        public override int GetHashCode()
        {
            return f.GetHashCode();
        }
    }

    private IShortestPath<State, Action> info;

    public ShortestPathGraphSearch(IShortestPath<State, Action> info)
    {
        this.info = info;
    }

    public List<Action> GetShortestPath(State fromState, State toState)
    {
        var priorityQueue = new PriorityQueue<float, SearchNode<State, Action>>();
        var explored = new HashSet<State>();
        var beenThere = new Dictionary<State, SearchNode<State, Action>>();
        // The root has g = 0, f = 0 and default(Action), which BuildSolution later leaves out.
        var rootNode = new SearchNode<State, Action>(null, 0, 0, fromState, default(Action));
        priorityQueue.Enqueue(rootNode, 0);
        beenThere.Add(fromState, rootNode);
        while(true)
        {
            if (priorityQueue.IsEmpty)
            {
                return null;
            }
            var node = priorityQueue.Dequeue();
            // The goal is tested when it is dequeued, not when it is generated. This means a
            // cheaper route found in the meantime can still replace the goal's queued node first.
            if (node.state.Equals(toState))
            {
                return BuildSolution(node);
            }
            explored.Add(node.state);
            var actions = info.Expand(node.state);
            foreach (var action in actions)
            {
                var child = info.ApplyAction(node.state, action);
                SearchNode<State, Action> been = null;
                bool beenBefore = beenThere.TryGetValue(child, out been);
                // Entries in beenThere are never removed, so a state enters the queue as new only
                // once. Every later sighting of it goes to the else branch.
                if (!explored.Contains(child) && !beenBefore)
                {
                    var searchNode = CreateSearchNode(node, action, child, toState);
                    priorityQueue.Enqueue(searchNode, searchNode.f);
                    beenThere.Add(child, searchNode);
                }
                else if (beenBefore)
                {
                    var searchNode = CreateSearchNode(node, action, child, toState);
                    // The node with the lower f wins. For example, if a state is queued with f 12
                    // and a new route gives f 9, the queue entry and the map entry both switch to
                    // the new node.
                    if (been.f > searchNode.f)
                    {
                        // A cheaper route to a queued state takes the place of the dearer one.
                        priorityQueue.Replace(been, been.f, searchNode, searchNode.f);
                        beenThere[child] = searchNode;
                    }
                }
            }
        }//while loop
    }//GetShortestPath()

    private SearchNode<State, Action> CreateSearchNode(SearchNode<State, Action> node, Action action, State child, State toState)
    {
        // g adds the step cost from the parent, and f adds the heuristic from the child to the
        // goal. For example, parent g 4, step 3 and heuristic 5 give g 7 and f 12.
        float stepCost = info.ActualCost(node.state, action);
        float heuristic = info.Heuristic(child, toState);
        var searchNode = new SearchNode<State, Action>(node, node.g + stepCost, node.g + stepCost + heuristic, child, action);
        return searchNode;
    }

    private List<Action> BuildSolution(SearchNode<State, Action> seachNode)
    {
        List<Action> solution = new List<Action>();
        while (seachNode != null)
        {
            // The root's action is default(Action): null for reference types, or equal to default
            // for value types, so both checks leave it out. Any other action equal to default is
            // dropped too. Inserting at index 0 turns the walk from goal back to root into
            // start-to-goal order.
            if (seachNode.action != null)
            {
                if (!seachNode.action.Equals(default(Action)))
                {
                    solution.Insert(0, seachNode.action);
                }
            }
            seachNode = seachNode.parent;
        }//while loop
        return solution;
    }
}
