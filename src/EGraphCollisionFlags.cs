/// <summary>
/// The line-check result bits as the thread-spinning spider reads them: an edge was hit, and
/// that edge is slippery.
/// </summary>
[System.Flags]
public enum EGraphCollisionFlags : byte
{
	ECF_EdgeCollided = 1,
	ECF_SlipperyEdge = 2
}
