using UnityEngine;

/// <summary>
/// Spawns insect_prefab num_to_spawn times at this position, one every time_between_spawns
/// seconds, once CountInsectsToSpawn has armed it and its object is active. Spawned insects go on
/// spawn_plane and start with their SpawnedBehavior; with an exit_path they fly it one way and die.
/// </summary>
public class InsectSpawner : MonoBehaviour
{
    public Insect insect_prefab;
    public int num_to_spawn = 5;
    public float time_between_spawns = 0.5f;
    public GamePlane spawn_plane;
    public TSGraph exit_path;

    int m_NumLeftToSpawn = 0;
    float m_SpawnTimer = 0f;

    public void CountInsectsToSpawn()
    {
        m_NumLeftToSpawn = num_to_spawn;
    }

    public bool IsDone()
    {
        return m_NumLeftToSpawn <= 0;
    }

    void Update()
    {
        if (IsDone())
        {
            return;
        }

        m_SpawnTimer -= Time.deltaTime;
        if (m_SpawnTimer > 0f)
        {
            return;
        }

        m_SpawnTimer = time_between_spawns;
        m_NumLeftToSpawn--;

        Insect.NotifySpawnerAboutToSpawn(true);
        Insect insect = Instantiate(insect_prefab, transform.position, Quaternion.identity) as Insect;
        Insect.NotifySpawnerAboutToSpawn(false);

        insect.SetCurrentGamePlane(spawn_plane);
        insect.NotifySpawned();
        insect.SetInsectPatrolPath(exit_path);
    }
}
