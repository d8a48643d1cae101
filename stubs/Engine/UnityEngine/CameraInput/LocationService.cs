// Stand-in for the Unity engine's LocationService, LocationInfo and LocationServiceStatus (outside code): the
// player or a test says whether the user allows location and where the device is (Input.SetLocationEnabled,
// Input.SetLocation). Start asks for it: Initializing, then Running from the next frame, or Failed when not allowed.
namespace UnityEngine
{
    public enum LocationServiceStatus
    {
        Stopped = 0,
        Initializing = 1,
        Running = 2,
        Failed = 3
    }

    public struct LocationInfo
    {
        internal float m_Latitude;
        internal float m_Longitude;

        public float latitude { get { return m_Latitude; } }
        public float longitude { get { return m_Longitude; } }
    }

    public class LocationService
    {
        internal bool m_EnabledByUser;
        internal LocationServiceStatus m_Status = LocationServiceStatus.Stopped;
        internal LocationInfo m_Data;

        public bool isEnabledByUser
        {
            get { return m_EnabledByUser; }
        }

        public LocationServiceStatus status
        {
            get { return m_Status; }
        }

        // The last location while the service runs; zeros before that.
        public LocationInfo lastData
        {
            get { return m_Status == LocationServiceStatus.Running ? m_Data : default(LocationInfo); }
        }

        public void Start()
        {
            Start(10f, 10f);
        }

        public void Start(float desiredAccuracyInMeters, float updateDistanceInMeters)
        {
            if (m_Status == LocationServiceStatus.Running || m_Status == LocationServiceStatus.Initializing)
            {
                return;
            }
            m_Status = m_EnabledByUser ? LocationServiceStatus.Initializing : LocationServiceStatus.Failed;
        }

        internal void FrameBegin()
        {
            if (m_Status == LocationServiceStatus.Initializing)
            {
                m_Status = m_EnabledByUser ? LocationServiceStatus.Running : LocationServiceStatus.Failed;
            }
        }
    }
}
