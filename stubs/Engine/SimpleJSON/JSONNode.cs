// Stand-in for the SimpleJSON library's JSONNode (outside code): Parse hands the text to System.Text.Json; the node
// keeps the parsed tree and gives it back as JSON text. Nothing in the game reads a node yet.
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public class JSONNode
    {
        readonly JsonNode m_Node;

        JSONNode(JsonNode node)
        {
            m_Node = node;
        }

        public static JSONNode Parse(string aJSON)
        {
            return new JSONNode(JsonNode.Parse(aJSON));
        }

        public override string ToString()
        {
            return m_Node == null ? "null" : m_Node.ToJsonString();
        }
    }
}
