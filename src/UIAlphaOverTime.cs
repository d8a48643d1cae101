using UnityEngine;

/// <summary>
/// Fades the tk2d sprites and text meshes of this object and its children in from start_alpha when it is switched on,
/// and out on "Dismiss" (or by itself once shown for dismiss_after_time, when set), after which it
/// switches the object off. Runs on UI time, so it also fades while the game is paused.
/// </summary>
public class UIAlphaOverTime : UIInterpolator
{
    public float interpolation_time = 0.5f;
    public float max_alpha = 1.0f;
    public float dismiss_after_time = 0.0f;
    public float start_alpha = 0.0f;

    private float m_Alpha;
    private float m_TargetAlpha;
    private float m_ShownTime;

    void OnEnable()
    {
        SetAlpha(start_alpha);
        m_TargetAlpha = max_alpha;
        m_ShownTime = 0.0f;
    }

    void Update()
    {
        m_ShownTime += tk2dUITime.deltaTime;
        if (dismiss_after_time > 0.0f && m_ShownTime >= dismiss_after_time)
            Dismiss();

        float step = (interpolation_time > 0.0f) ? max_alpha * tk2dUITime.deltaTime / interpolation_time : max_alpha;
        if (m_TargetAlpha > m_Alpha)
            SetAlpha(Mathf.Min(m_Alpha + step, m_TargetAlpha));
        else
            SetAlpha(Mathf.Max(m_Alpha - step, m_TargetAlpha));

        if (m_TargetAlpha == 0.0f && m_Alpha == 0.0f)
        {
            gameObject.SetActive(false);
        }
    }

    public void SetAlphaToMax()
    {
        m_TargetAlpha = max_alpha;
        SetAlpha(max_alpha);
    }

    void Dismiss()
    {
        // With its fade switched off it has nothing to wait for.
        if (!enabled)
        {
            gameObject.SetActive(false);
            return;
        }

        m_TargetAlpha = 0.0f;
    }

    private void SetAlpha(float alpha)
    {
        m_Alpha = alpha;

        foreach (tk2dBaseSprite sprite in GetComponentsInChildren<tk2dBaseSprite>())
        {
            Color color = sprite.color;
            color.a = alpha;
            sprite.color = color;
        }

        foreach (tk2dTextMesh text_mesh in GetComponentsInChildren<tk2dTextMesh>())
        {
            Color color = text_mesh.color;
            color.a = alpha;
            text_mesh.color = color;
            text_mesh.Commit();
        }
    }
}
