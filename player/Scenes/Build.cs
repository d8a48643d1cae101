// Small helpers for the scene builders.
using UnityEngine;

public static class Build
{
    public static GameObject Obj(string name, GameObject parent = null, string tag = null)
    {
        var go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent.transform, false);
        }
        if (tag != null)
        {
            go.tag = tag;
        }
        return go;
    }

    // An object that starts switched off.
    public static GameObject Off(string name, GameObject parent = null)
    {
        GameObject go = Obj(name, parent);
        go.SetActive(false);
        return go;
    }

    // A text mesh showing text.
    public static tk2dTextMesh Text(string name, GameObject parent, string text = "")
    {
        tk2dTextMesh mesh = Obj(name, parent).AddComponent<tk2dTextMesh>();
        mesh.text = text;
        return mesh;
    }

    // A tk2d button with its label: a click broadcasts message to target, or switches activate on or off.
    public static MenuButton Button(string name, GameObject parent, string label, GameObject target, string message, GameObject activate = null)
    {
        tk2dTextMesh mesh = Text(name, parent, label);
        mesh.gameObject.AddComponent<tk2dUIItem>();
        MenuButton button = mesh.gameObject.AddComponent<MenuButton>();
        button.message_target = target;
        button.message_id = message ?? string.Empty;
        button.activation_target = activate;
        return button;
    }

    // A node of graph at position, numbered as the editor saves it.
    public static TSGraphNode GraphNode(TSGraph graph, Vector2 position)
    {
        TSGraphNode node = Obj("Node", graph.gameObject).AddComponent<TSGraphNode>();
        node.transform.position = position;
        graph.AssignNewNodeIndices(node);
        return node;
    }

    // An edge of graph from start to end, numbered and joined to both as the editor saves it, placed at its middle.
    public static TSGraphEdge GraphEdge(TSGraph graph, TSGraphNode start, TSGraphNode end)
    {
        TSGraphEdge edge = Obj("Edge", graph.gameObject).AddComponent<TSGraphEdge>();
        graph.AssignNewEdgeIndices(edge);
        edge.StartNodeIndex = start.NodeID;
        edge.EndNodeIndex = end.NodeID;
        start.AddConnection(edge);
        end.AddConnection(edge);
        edge.transform.position = (start.transform.position + end.transform.position) * 0.5f;
        return edge;
    }
}
