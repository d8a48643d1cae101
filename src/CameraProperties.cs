/*
 * Holds per-area camera settings and the rectangle the camera is clamped to on a game plane.
 * Distances are stored in meters and turned into world units through
 * GameEngine.Singleton.MetersToWorldSpace each time a property is read. The clamp rectangle is
 * kept in plane-local 2D coordinates, meaning world position minus the plane's position with z
 * dropped. It can be filled from graph nodes under the plane or from a box collider, grown by
 * merging other areas and later restored, and tested against points. The screen size category,
 * worked out from the platform and screen, decides whether the rectangle is shrunk or widened.
 */
using UnityEngine;

[AddComponentMenu( "Camera/Camera Properties" )]
public class CameraProperties : MonoBehaviour
{
   /// <summary>
   /// Used by FollowInterpAlpha and ZoomInterpAlpha whenever the matching override flag is false,
   /// so the hidden alpha fields only matter once their flag is set.
   /// </summary>
   public const float kDefaultFollowAlpha = 0.125f;
   public const float kDefaultZoomAlpha = 0.05f;

   [SerializeField]
   private float m_FollowDistance = 0.7f;

   [SerializeField]
   private float m_MaxCameraDistance = 2.0f;

   [SerializeField]
   private float m_ActivateSplitScreenDistance;

   public SplitScreenStrategy m_SplitScreenStrategy;

   public Vector3 m_PositionOffset = Vector3.zero;

   [HideInInspector]
   public float m_FollowInterpAlpha = kDefaultFollowAlpha;
   [HideInInspector]
   public bool m_bOverrideFollowAlpha = false;
   [HideInInspector]
   public float m_ZoomInterpAlpha = kDefaultZoomAlpha;
   [HideInInspector]
   public bool m_bOverrideZoomAlpha = false;

   /// <summary>
   /// Plane-local clamp rectangle. If both corners are nearly zero, the gizmo drawing treats it as
   /// unset. The Init methods and MergeCameraProperties overwrite these values.
   /// </summary>
   public Vector2 m_ClampMin = new Vector2( 0, 0 );
   public Vector2 m_ClampMax = new Vector2( 0, 0 );

   /// <summary>
   /// Small-screen offsets pull the clamp rectangle inward and large-screen offsets push it
   /// outward; see ScreenAdjustedClampMin and ScreenAdjustedClampMax.
   /// </summary>
   public float m_SmallScreenOffset_Top = 0;
   public float m_SmallScreenOffset_Bottom = 0;
   public float m_SmallScreenOffset_Left = 0;
   public float m_SmallScreenOffset_Right = 0;

   public float m_LargeScreenOffset_Top = 0;
   public float m_LargeScreenOffset_Bottom = 0;
   public float m_LargeScreenOffset_Left = 0;
   public float m_LargeScreenOffset_Right = 0;

   public bool m_Indoor = true;

   [HideInInspector]
   public Vector3 m_RotationOffset = Vector3.zero;
   [HideInInspector]
   public float m_LookWeight = 0.18f;

   [HideInInspector]
   public float m_FOV = 45;
   [HideInInspector]
   public float m_FOVInterpAlpha = 0.1f;

   [HideInInspector]
   [SerializeField]
   private float m_NormalOffsetDistance = 0.025f;

   public GamePlane m_AssociatedGamePlane;
   [HideInInspector]
   public float m_ZoomFitHeight;
   [HideInInspector]
   public float m_ZoomFitWidth;

   /// <summary>
   /// Set by the first MergeCameraProperties call, so the clamp values from before any merge are
   /// saved once and ResetMergedCameraProperties can restore them.
   /// </summary>
   private bool bMerged = false;
   private Vector2 saved_clamp_min;
   private Vector2 saved_clamp_max;

   /// <summary>
   /// Stored in meters and converted on every read, so a change to MetersToWorldSpace is picked up
   /// without touching these fields.
   /// </summary>
   public float FollowDistance { get { return m_FollowDistance * GameEngine.Singleton.MetersToWorldSpace; } }
   public float MaxCameraDistance { get { return m_MaxCameraDistance * GameEngine.Singleton.MetersToWorldSpace; } }
   public float ActivateSplitScreenDistance
   {
      get
      {
         // Values under 0.0001 count as unset. With the default 0 the result is MaxCameraDistance,
         // which is 2.0 times MetersToWorldSpace and is already in world units, so it is not
         // scaled again.
         if ( m_ActivateSplitScreenDistance < 0.0001f )
         {
            return MaxCameraDistance;
         }
         return m_ActivateSplitScreenDistance * GameEngine.Singleton.MetersToWorldSpace;
      }
   }
   public float FollowInterpAlpha {  get {  return m_bOverrideFollowAlpha ? m_FollowInterpAlpha : kDefaultFollowAlpha; } }
   public float ZoomInterpAlpha { get {  return m_bOverrideZoomAlpha ? m_ZoomInterpAlpha : kDefaultZoomAlpha; } }

   public Vector2 ScreenAdjustedClampMin 
   {
      get
      {
         // The screen category is recomputed on every read. Example: m_ClampMin (0, 0) with left 1
         // and bottom 2 gives (1, 2) on a small screen. Medium and big screens use the large
         // offsets instead, so large left 1 and bottom 2 give (-1, -2).
         return IsSmallScreen() ? m_ClampMin + new Vector2( m_SmallScreenOffset_Left, m_SmallScreenOffset_Bottom ) : m_ClampMin - new Vector2( m_LargeScreenOffset_Left, m_LargeScreenOffset_Bottom );
      }
   }

   public Vector2 ScreenAdjustedClampMax
   {
      get
      {
         // Mirrors the min side: a small screen moves the max corner down and left, and any other
         // category moves it up and right, so small screens shrink the rectangle from both ends.
         return IsSmallScreen() ? m_ClampMax - new Vector2( m_SmallScreenOffset_Right, m_SmallScreenOffset_Top ) : m_ClampMax + new Vector2( m_LargeScreenOffset_Right, m_LargeScreenOffset_Top );
      }
   }

   public static ScreenSizeCategory GetScreenSizeCategory()
   {
      // PSVita and PS4 get a fixed category, iOS and Android go by physical size, and anything
      // else goes by pixel resolution.
      switch ( SwitchOnPlatform.GetCurrentPlatform() )
      {
      case SpiderPlatform.PSVita:
         return ScreenSizeCategory.SMALL;
      case SpiderPlatform.PS4:
         return ScreenSizeCategory.BIG;
      case SpiderPlatform.iOS:
      case SpiderPlatform.Android:
      {
         // A dpi below 1 is treated as no usable value. Returning early here also avoids dividing
         // by it below.
         if ( Screen.dpi < 1.0f )
         {
            return ScreenSizeCategory.SMALL;
         }

         // Use the height as that is the more useful long edge on a phone, width is side to side movement
         var diagonalInches = ( Screen.height / Screen.dpi );
         // Here the math works out such the 3.5inch iPhones are treated as small and the 4inch iPhone is considered medium.
         if ( diagonalInches > 3.5f )
         {
            // Example: 1400 pixels tall at 350 dpi is 4.0 inches, so MEDIUM; 1050 pixels at 350
            // dpi is 3.0 inches, so SMALL.
            return ScreenSizeCategory.MEDIUM;
         }
         return ScreenSizeCategory.SMALL;
      }
      default:
         // Both dimensions must fit a tier. 1024 x 600 fails the first test on width and is
         // MEDIUM, while 800 x 800 fails both tests on height and is BIG.
         if ( Screen.width <= 960 && Screen.height <= 640 )
         {
            return ScreenSizeCategory.SMALL;
         }
         else if ( Screen.width <= 1024 && Screen.height <= 768 )
         {
            return ScreenSizeCategory.MEDIUM;
         }
         else
         {
            return ScreenSizeCategory.BIG;
         }
      }
   }

   /// <summary>
   /// Used by the screen-adjusted clamp properties; MEDIUM and BIG both count as not small.
   /// </summary>
   public static bool IsSmallScreen()
   {
      return GetScreenSizeCategory() == ScreenSizeCategory.SMALL;
   }
   public float NormalOffsetDistance { get { return m_NormalOffsetDistance * GameEngine.Singleton.MetersToWorldSpace; } }

   void Start()
   {
   }

   void Reset()
   {
   }

   /// <summary>
   /// Sets the clamp rectangle to the bounding box of every TSGraphNode under the plane, in
   /// plane-local coordinates. Starting from +infinity and -infinity lets the first node set both
   /// corners. With no nodes the rectangle stays inverted, so IsPointWithinBounds rejects every
   /// point. Without a plane the clamps are left as they were.
   /// </summary>
   public void InitClampValuesToGamePlane()
   {
      GamePlane gamePlane = GetGamePlane();
      if ( gamePlane != null )
      {
         // find bounds of all graph nodes under our game plane
         m_ClampMin = new Vector2( float.PositiveInfinity, float.PositiveInfinity );
         m_ClampMax = new Vector2( float.NegativeInfinity, float.NegativeInfinity );
         foreach ( TSGraphNode graphNode in gamePlane.gameObject.GetComponentsInChildren< TSGraphNode >() )
         {
            Vector2 localPos = WorldToLocalPosition( gamePlane, graphNode.transform.position );
            m_ClampMin.Set( Mathf.Min( m_ClampMin.x, localPos.x ), Mathf.Min( m_ClampMin.y, localPos.y ) );
            m_ClampMax.Set( Mathf.Max( m_ClampMax.x, localPos.x ), Mathf.Max( m_ClampMax.y, localPos.y ) );
         }
      }
   }

   /// <summary>
   /// Uses the BoxCollider on this object, not on the plane. The corners of its world bounds are
   /// mapped to plane-local space and sorted per axis. Nothing changes if either the plane or the
   /// collider is missing.
   /// </summary>
   public void InitClampValuesToBoxCollider()
   {
      GamePlane gamePlane = GetGamePlane();
      if ( gamePlane != null )
      {
         BoxCollider boxCollider = gameObject.GetComponent<BoxCollider>();
         if ( boxCollider != null )
         {
            Bounds bounds = boxCollider.bounds;
            Vector3 min = bounds.center - bounds.extents;
            Vector3 max = bounds.center + bounds.extents;
            Vector2 localMin = WorldToLocalPosition( gamePlane, min );
            Vector2 localMax = WorldToLocalPosition( gamePlane, max );
            m_ClampMin = new Vector2( Mathf.Min( localMin.x, localMax.x ), Mathf.Min( localMin.y, localMax.y ) );
            m_ClampMax = new Vector2( Mathf.Max( localMin.x, localMax.x ), Mathf.Max( localMin.y, localMax.y ) );
         }
      }
   }

   // Update is called once per frame
   void Update()
   {
   }

   /// <summary>
   /// Fills m_AssociatedGamePlane from a GamePlane on this object when none was assigned. It
   /// returns null when neither exists, and every caller here checks for that.
   /// </summary>
   private GamePlane GetGamePlane()
   {
      if ( m_AssociatedGamePlane == null )
      {
         m_AssociatedGamePlane = gameObject.GetComponent<GamePlane>();
      }
      return m_AssociatedGamePlane;
   }

   void OnDrawGizmosSelected()
   {
      // Skips drawing when this object's layer is culled by the camera rendering the gizmos.
      if ( ( Camera.current.cullingMask & ( 1 << gameObject.layer ) ) == 0 )
      {
         return;
      }

      // Draws only when the clamp rectangle is set, taken as at least one corner not being nearly
      // zero.
      if ( !TSMath.IsNearlyZero( m_ClampMin ) || !TSMath.IsNearlyZero( m_ClampMax ) )
      {
         GamePlane gamePlane = GetGamePlane();
         if ( gamePlane != null )
         {
            // The names are swapped here: max holds the world point of m_ClampMin and min holds
            // that of m_ClampMax, and all the drawing below uses these names.
            Vector3 max = LocalToWorldPosition( gamePlane, m_ClampMin );
            Vector3 min = LocalToWorldPosition( gamePlane, m_ClampMax );
            Vector3 right = min - max; right.Normalize();
            Vector3 left = -right;
            Vector3 flatLeft = new Vector3( left.x, 0, left.z );
            Vector3 flatRight = new Vector3( right.x, 0, right.z );
            Vector3 up = new Vector3( 0, right.y, 0 );
            Vector3 down = new Vector3( 0, left.y, 0 );
            const float d = 128;
            flatLeft.Normalize();
            flatRight.Normalize();
            up.Normalize();
            down.Normalize();
            // Each green ray starts at a corner and runs 128 units along x or along y toward the
            // other corner.
            Vector3 maxRight = min + flatLeft * d;
            Vector3 maxDown = min + down * d;
            Vector3 minLeft = max + flatRight * d;
            Vector3 minUp = max + up * d;
            Gizmos.color = Color.yellow;
            // The far ends of the yellow edges pass through Vector2 and so sit at z 0, while min
            // and max keep the plane's z.
            Gizmos.DrawLine( min, ( Vector3 )new Vector2( min.x, max.y ) );
            Gizmos.DrawLine( min, ( Vector3 )new Vector2( max.x, min.y ) );
            Gizmos.DrawLine( max, ( Vector3 )new Vector2( max.x, min.y ) );
            Gizmos.DrawLine( max, ( Vector3 )new Vector2( min.x, max.y ) );
            Gizmos.color = Color.green;
            Gizmos.DrawLine( min, maxRight );
            Gizmos.DrawLine( min, maxDown );
            Gizmos.DrawLine( max, minLeft );
            Gizmos.DrawLine( max, minUp );
            // Each offset above 0.0001 gets a lemon line parallel to an edge and moved by that
            // offset. These lines are also built from Vector2 and lie at z 0.
            Gizmos.color = MoreColors.Lemon;
            if ( m_SmallScreenOffset_Right > 0.0001f )
            {
               Vector2 top = new Vector2( min.x - m_SmallScreenOffset_Right, min.y );
               Vector2 bottom = new Vector2( min.x - m_SmallScreenOffset_Right, max.y );
               Gizmos.DrawLine( top, bottom );
            }
            if ( m_SmallScreenOffset_Left > 0.0001f )
            {
               Vector2 top = new Vector2( max.x + m_SmallScreenOffset_Left, min.y );
               Vector2 bottom = new Vector2( max.x + m_SmallScreenOffset_Left, max.y );
               Gizmos.DrawLine( top, bottom );
            }
            if ( m_SmallScreenOffset_Top > 0.0001f )
            {
               Vector2 leftEnd = new Vector2( max.x, min.y - m_SmallScreenOffset_Top );
               Vector2 rightEnd = new Vector2( min.x, min.y - m_SmallScreenOffset_Top );
               Gizmos.DrawLine( leftEnd, rightEnd );
            }

            if ( m_SmallScreenOffset_Bottom > 0.0001f )
            {
               Vector2 leftEnd = new Vector2( max.x, max.y + m_SmallScreenOffset_Bottom );
               Vector2 rightEnd = new Vector2( min.x, max.y + m_SmallScreenOffset_Bottom );
               Gizmos.DrawLine( leftEnd, rightEnd );
            }
            if ( m_LargeScreenOffset_Right > 0.0001f )
            {
               Vector2 top = new Vector2( min.x + m_LargeScreenOffset_Right, min.y );
               Vector2 bottom = new Vector2( min.x + m_LargeScreenOffset_Right, max.y );
               Gizmos.DrawLine( top, bottom );
            }
            if ( m_LargeScreenOffset_Left > 0.0001f )
            {
               Vector2 top = new Vector2( max.x - m_LargeScreenOffset_Left, min.y );
               Vector2 bottom = new Vector2( max.x - m_LargeScreenOffset_Left, max.y );
               Gizmos.DrawLine( top, bottom );
            }
            if ( m_LargeScreenOffset_Top > 0.0001f )
            {
               Vector2 leftEnd = new Vector2( max.x, min.y + m_LargeScreenOffset_Top );
               Vector2 rightEnd = new Vector2( min.x, min.y + m_LargeScreenOffset_Top );
               Gizmos.DrawLine( leftEnd, rightEnd );
            }

            if ( m_LargeScreenOffset_Bottom > 0.0001f )
            {
               Vector2 leftEnd = new Vector2( max.x, max.y - m_LargeScreenOffset_Bottom );
               Vector2 rightEnd = new Vector2( min.x, max.y - m_LargeScreenOffset_Bottom );
               Gizmos.DrawLine( leftEnd, rightEnd );
            }
         }
      }
   }

   /// <summary>
   /// Tests against the raw clamp values, not the screen-adjusted ones. The comparisons are strict,
   /// so a point exactly on an edge counts as outside.
   /// </summary>
   public bool IsPointWithinBounds( Vector3 worldPoint )
   {
      GamePlane gamePlane = GetGamePlane();
      if ( !gamePlane )
      {
         Debug.LogWarning( "CameraProperties not properly set to a GamePlane" );
         return false;
      }

      Vector2 localPoint = WorldToLocalPosition( gamePlane, worldPoint );
      bool bWithinX = localPoint.x > m_ClampMin.x && localPoint.x < m_ClampMax.x;
      bool bWithinY = localPoint.y > m_ClampMin.y && localPoint.y < m_ClampMax.y;
      return bWithinX && bWithinY;
   }

   /// <summary>
   /// Only translation is taken into account: the plane's rotation and scale are ignored and the z
   /// difference is dropped. Example: world (5, 3, 7) with the plane at (1, 1, 0) gives (4, 2).
   /// </summary>
   public static Vector2 WorldToLocalPosition( GamePlane gamePlane, Vector3 worldPosition )
   {
      return ( Vector2 )( worldPosition - gamePlane.transform.position );
   }

   public static Vector3 LocalToWorldPosition( GamePlane gamePlane, Vector2 localPosition )
   {
      // Reverses WorldToLocalPosition for x and y, and the result takes the plane's own z.
      return gamePlane.transform.position + new Vector3( localPosition.x, localPosition.y, 0 );
   }

   /// <summary>
   /// Grows this rectangle to the union of both rectangles. Example: own (0, 0)-(10, 5) merged with
   /// (-2, 1)-(8, 9) becomes (-2, 0)-(10, 9). Only the first merge since the last reset saves the
   /// originals, so repeated merges keep accumulating.
   /// </summary>
   public void MergeCameraProperties( CameraProperties from )
   {
      if ( !bMerged )
      {
         bMerged = true;
         saved_clamp_min = m_ClampMin;
         saved_clamp_max = m_ClampMax;
      }

      m_ClampMin.Set( Mathf.Min( m_ClampMin.x, from.m_ClampMin.x ), Mathf.Min( m_ClampMin.y, from.m_ClampMin.y ) );
      m_ClampMax.Set( Mathf.Max( m_ClampMax.x, from.m_ClampMax.x ), Mathf.Max( m_ClampMax.y, from.m_ClampMax.y ) );
   }

   /// <summary>
   /// Restores the clamps saved at the first merge and drops any clamp changes made since then.
   /// Does nothing if no merge has happened.
   /// </summary>
   public void ResetMergedCameraProperties()
   {
      if ( bMerged )
      {
         bMerged = false;
         m_ClampMin = saved_clamp_min;
         m_ClampMax = saved_clamp_max;
      }
   }
}
