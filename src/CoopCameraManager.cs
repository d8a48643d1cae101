using UnityEngine;

/// <summary>
/// Coop cameras, on player one's camera: a shared view following both spiders, or a split screen in
/// which each player's camera follows its own spider, as the camera properties' strategy asks.
/// </summary>
public class CoopCameraManager : MonoBehaviour
{
    // Player two's camera: an inactive object with a Camera, a CameraManager and a
    // CameraBehavior_FollowSpider, shown only in split screen.
    public CameraManager player_two_camera;

    [HideInInspector]
    public bool bIsSplitScreenEnabled = false;

    private CameraManager m_CameraOne;
    private CameraBehavior_FollowMultipleSpiders m_SharedView;
    private GamePlane m_CurrentPlane;

    private void Awake()
    {
        m_CameraOne = GetComponent<CameraManager>();
        m_SharedView = GetComponent<CameraBehavior_FollowMultipleSpiders>();
        // Off until CameraManager switches it on in a coop level.
        enabled = false;
    }

    private void OnEnable()
    {
        player_two_camera.NotifyIsPlayerTwoCamera();
        m_CameraOne.CopyCameraStuffToCameraTwo();
        m_CurrentPlane = null;
        SetSplitScreen(false);
    }

    private void Update()
    {
        // CameraManager leaves plane changes to this class while coop is on.
        GamePlane plane = GameEngine.Singleton.GetComponent<GamePlaneManager>().CurrentGamePlane;
        if (plane != m_CurrentPlane)
        {
            m_CurrentPlane = plane;
            m_CameraOne.UpdatePropertiesForGamePlane();
            player_two_camera.UpdatePropertiesForGamePlane();
        }

        bool bWantsSplit = m_SharedView.WantsSplitScreen();
        if (bIsSplitScreenEnabled && m_CameraOne.GetCurrentCameraProperties().m_SplitScreenStrategy == SplitScreenStrategy.SWITCH_ON_SPIDER_DISTANCE)
        {
            // Split, player one's camera stays at its follow distance, so the views join again only
            // once player two's spider comes into sight of player one's camera.
            Vector3 p = m_CameraOne.GetComponent<Camera>().WorldToViewportPoint(MultiPlayerManager.Singleton.Player2.spider.transform.position);
            bWantsSplit = p.x < 0f || p.x > 1f || p.y < 0f || p.y > 1f;
        }
        if (bWantsSplit != bIsSplitScreenEnabled)
        {
            SetSplitScreen(bWantsSplit);
        }
    }

    private void SetSplitScreen(bool bSplit)
    {
        bIsSplitScreenEnabled = bSplit;
        player_two_camera.gameObject.SetActive(bSplit);
        // Split screen puts player one on the left half and player two on the right.
        m_CameraOne.GetComponent<Camera>().rect = bSplit ? new Rect(0f, 0f, 0.5f, 1f) : new Rect(0f, 0f, 1f, 1f);
        player_two_camera.GetComponent<Camera>().rect = new Rect(0.5f, 0f, 0.5f, 1f);
        if (bSplit)
        {
            m_CameraOne.AssociateWithSpider(MultiPlayerManager.Singleton.Player1.spider);
            player_two_camera.AssociateWithSpider(MultiPlayerManager.Singleton.Player2.spider);
            m_CameraOne.GetComponent<CameraBehavior_FollowSpider>().enabled = true;
            player_two_camera.GetComponent<CameraBehavior_FollowSpider>().enabled = true;
        }
        else
        {
            m_SharedView.enabled = true;
        }
    }

    public CameraManager GetCameraManagerForPlayer(int player_id)
    {
        return (player_id == 2) ? player_two_camera : m_CameraOne;
    }

    public CameraManager GetCameraManagerForSpider(Spider S)
    {
        return GetCameraManagerForPlayer(S.PlayerNumber);
    }
}
