using UnityEngine;

/// <summary>
/// Random drift of an insect around its base location. Insect calls UpdateJitter every frame:
/// while enabled the offset wanders up to jitter_radius along each axis, once disabled it eases
/// back to zero.
/// </summary>
public class InsectJitter : MonoBehaviour
{
    public float jitter_radius = 8f;
    public float jitter_speed = 30f;

    Vector2 m_Offset = Vector2.zero;
    Vector2 m_Target = Vector2.zero;

    public void UpdateJitter(float deltaTime)
    {
        Vector2 target = enabled ? m_Target : Vector2.zero;
        Vector2 to_target = target - m_Offset;
        float step = jitter_speed * deltaTime;

        if (to_target.magnitude > step)
        {
            m_Offset += to_target.normalized * step;
            return;
        }

        // Reached the target: pick the next one while jittering, or rest at zero.
        m_Offset = target;
        if (enabled)
        {
            m_Target = new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * jitter_radius;
        }
    }

    public bool IsActive()
    {
        return enabled || m_Offset != Vector2.zero;
    }

    public void DisableImmediately()
    {
        m_Offset = Vector2.zero;
    }

    public Vector2 GetCurrentJitterPosition(Vector2 base_location)
    {
        return base_location + m_Offset;
    }
}
