/*
 * Trigger volume that tells the camera manager for a spider to use this area's CameraProperties
 * while the spider is inside. A collider counts as a spider when its parent is tagged Spider. The
 * per-spider manager comes from the CameraManager on the main camera, which is looked up in Start.
 */
using UnityEngine;

[AddComponentMenu( "Camera/Camera Shift Area" )]
public class CameraShiftArea : MonoBehaviour
{
   private CameraManager m_PrimaryCameraManager;
   
   public CameraProperties m_CameraProperties;

   public bool m_bIsPermanentShift = false;
   public bool m_bOnlyShiftWhenSpiderNotJumping;

   void Start()
   {
      m_PrimaryCameraManager = Camera.main.GetComponent<CameraManager>();
   }

   void OnTriggerEnter( Collider other )
   {
      if ( other.transform.parent != null && other.transform.parent.tag == "Spider" )
      {
         Spider theSpider = other.transform.parent.GetComponent<Spider>();
         // With this flag set, entering mid-air or during a top-down jump sends nothing.
         // OnTriggerStay then sends the notice on each physics step once the spider is grounded
         // inside.
         if ( m_bOnlyShiftWhenSpiderNotJumping )
         {
            if ( !theSpider.IsInAir && !theSpider.IsTopDownJumping )
            {
               m_PrimaryCameraManager.GetCameraManagerForSpider( theSpider ).NotifyEnterSpecialArea( this );
            }
         }
         else
         {
            m_PrimaryCameraManager.GetCameraManagerForSpider( theSpider ).NotifyEnterSpecialArea( this );
         }
      }
   }

   void OnTriggerStay( Collider other )
   {
      // Only the jump-gated mode needs repeated checks; the other mode notifies once, on enter.
      if ( !m_bOnlyShiftWhenSpiderNotJumping )
      {
         return;
      }
      if ( other.transform.parent != null && other.transform.parent.tag == "Spider" )
      {
         Spider theSpider = other.transform.parent.GetComponent<Spider>();
         if ( !theSpider.IsInAir && !theSpider.IsTopDownJumping )
         {
            m_PrimaryCameraManager.GetCameraManagerForSpider( theSpider ).NotifyEnterSpecialArea( this );
         }
      }
   }

   void OnTriggerExit( Collider other )
   {
      // A permanent shift sends no exit notice, so the camera keeps this area's settings after the
      // spider leaves.
      if ( m_bIsPermanentShift )
      {
         return;
      }
      // if spider leaves, lerp to defaults after some seconds
      if ( other.transform.parent != null && other.transform.parent.tag == "Spider" )
      {
         Spider theSpider = other.transform.parent.GetComponent<Spider>();
         m_PrimaryCameraManager.GetCameraManagerForSpider( theSpider ).NotifyExitSpecialArea( this );
      }

   }
}
