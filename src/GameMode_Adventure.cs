using UnityEngine;

/// <summary>
/// The adventure rules: a spider that runs out of silk starves. While any spider has no silk left, a
/// countdown runs in standard play, with the time-left messages on the HUD; eating brings the silk
/// back and stops it, and when it runs out the game is over.
/// </summary>
public class GameMode_Adventure : GameMode
{
    public int silk_threads_at_start = 20;
    public int mp_silk_threads_at_start = 20;
    public int max_silk_count = 99;

    // Seconds a spider can go without silk before it starves.
    public float starvation_time = 60.0f;

    private bool m_bStarving = false;
    private float m_StarvationTimeLeft;

    public override int SilkThreadsAtStart { get { return silk_threads_at_start; } }
    public override int MPSilkThreadsAtStart { get { return mp_silk_threads_at_start; } }
    public override int MaxSilkCount { get { return max_silk_count; } }

    public bool IsCloseToDeath()
    {
        return m_bStarving;
    }

    public override void UpdateGameModeRules()
    {
        base.UpdateGameModeRules();

        bool bOutOfSilk = false;
        foreach (Spider S in m_pLevelData.AllSpiders)
        {
            if (S.RemainingSilkThreads <= 0)
            {
                bOutOfSilk = true;
            }
        }

        if (!bOutOfSilk)
        {
            if (m_bStarving)
            {
                m_bStarving = false;
                ResetTimeLeftStatusMessages(float.PositiveInfinity);
            }
            return;
        }

        if (!m_bStarving)
        {
            m_bStarving = true;
            m_StarvationTimeLeft = starvation_time;
        }

        // The countdown holds while the HUD is not in standard play (cinematics, menus, level end).
        if (!HUDManager.Singleton.IsInStandardPlayMode())
        {
            return;
        }

        m_StarvationTimeLeft -= Time.deltaTime;
        DisplayStatusTimeLeftBeforeDead(m_StarvationTimeLeft);

        if (m_StarvationTimeLeft <= 0.0f)
        {
            GameOver();
        }
    }
}
