/*
 * Draws a SoftBodyThread's point masses as a LineRenderer polyline, rebuilding the vertex list
 * from the point positions every frame. With a finite m_LifeTime, the line color blends from
 * m_StartColor to m_EndColor over that time, and the object is destroyed once it elapses; the
 * default infinite lifetime keeps the start color.
 */
using UnityEngine;

[RequireComponent(typeof(SoftBodyThread))]
[RequireComponent(typeof(LineRenderer))]
public class SoftBodyThreadLineRenderer : MonoBehaviour 
{
    private SoftBodyThread m_SoftBodyThread;
    private LineRenderer m_LineRenderer;
    
    private float m_CreatedTime;
    
    public Color m_StartColor;
    public Color m_EndColor;
    public float m_LifeTime = float.PositiveInfinity;
	
    void Awake()
    {
        m_CreatedTime = Time.time;
        m_SoftBodyThread = GetComponent<SoftBodyThread>();
        m_LineRenderer = GetComponent<LineRenderer>();
        
        m_LineRenderer.SetColors(m_StartColor, m_StartColor);
        
    }

    public float GetPercentageToDestroy()
    {
        // Fraction of the lifetime elapsed; 2 seconds into a 4-second life gives 0.5, and with the
        // default infinite lifetime it stays 0.
        return (Time.time - m_CreatedTime)/m_LifeTime;
    }
    
	void Update () 
    {
        if(m_LifeTime < float.PositiveInfinity)
        {
            float timePassed = Time.time - m_CreatedTime;
            if(timePassed >= m_LifeTime)
            {
                // Destroy takes effect at the end of the frame, so this frame still recolors and
                // redraws the line.
                Destroy(gameObject);    
            }
            
            Color currColor = Color.Lerp(m_StartColor, m_EndColor, timePassed/m_LifeTime);
            m_LineRenderer.SetColors(currColor, currColor);

        }
        
        
        TSSoftBodyPointMass[] bodyPoints = m_SoftBodyThread.m_SoftBodyPoints;
        
        m_LineRenderer.SetVertexCount(bodyPoints.Length);
        
        for(int i = 0; i < bodyPoints.Length; ++i)
        {
            m_LineRenderer.SetPosition(i, bodyPoints[i].Position);
        }
	}
    
    // Used by controlling objects that set the colors themselves (for performance gains)
    public void UpdateColors()
    {
        m_LineRenderer.SetColors(m_StartColor, m_StartColor);
    }
}
