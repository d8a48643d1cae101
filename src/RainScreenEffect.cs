/*
 * Spawns sprites in bands along the edges of the UI camera's screen. Each sprite fades in and out
 * over a random lifetime while it drifts under a shared constant acceleration, and is then
 * destroyed. Awake clamps the edge margins once. Update caches the camera it finds by tag, spawns
 * at most one sprite per frame, then advances every sprite held in createdSprites, the list of
 * sprites spawned and not yet destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class RainScreenEffect : MonoBehaviour 
{
    private tk2dCamera uiCamera = null;
    public tk2dSprite[] spriteOptions;
    public bool AppearSuddenly;
    public Vector2 acceleration;
    public float MINparticleLifeTime = 10;
    public float MAXparticleLifeTime = 20;
    /// <summary>
    /// Minimum seconds between spawns, not a count per second; with 1, at most one sprite appears
    /// each second while the count is below maxOnScreen.
    /// </summary>
    public float rate = 1;
    public int maxOnScreen = 10;
    /// <summary>
    /// Fraction of the screen width, measured in from the left or right edge, where sprites may
    /// appear; Awake clamps it into 0.01–0.49 so the two bands cannot meet.
    /// </summary>
    public float WidthMarginAllowed = 0.2f;
    public float HeightMarginAllowed = 0.1f;
    
    /// <summary>
    /// Per-sprite state: currentLifetime counts down from lifeTime, velocity starts at zero and
    /// accumulates acceleration, and origAlpha keeps the prefab alpha that the fade scales.
    /// </summary>
    private class CreatedSprite
    {
        public tk2dSprite sprite;
        public float lifeTime;
        public float currentLifetime;
        public Vector2 velocity;
        public float origAlpha;
    }
        
    private float lastCreatedTime = 0;
    private List<CreatedSprite> createdSprites = new List<CreatedSprite>();
    
    private void Awake()
    {
        if(WidthMarginAllowed <= 0)
        {
            WidthMarginAllowed = 0.01f;
            Debug.LogWarning("RainScreenEffect - WidthMarginAllowed set to invalid value, slamming to valid value.");   
        }
        if(WidthMarginAllowed >= 0.5f)
        {
            WidthMarginAllowed = 0.49f;
            Debug.LogWarning("RainScreenEffect - WidthMarginAllowed set to invalid value, slamming to valid value.");   
        }
        if(HeightMarginAllowed <= 0)
        {
            HeightMarginAllowed = 0.01f;
            Debug.LogWarning("RainScreenEffect - HeightMarginAllowed set to invalid value, slamming to valid value.");   
        }
        if(HeightMarginAllowed >= 0.5f)
        {
            HeightMarginAllowed = 0.49f;
            Debug.LogWarning("RainScreenEffect - HeightMarginAllowed set to invalid value, slamming to valid value.");   
        }
    }
    
    private void Update()
    {
        // Find the UI camera that the sprites are placed against
        if (uiCamera == null)
        {
            uiCamera = GameObject.FindGameObjectWithTag("tk2dCamera").GetComponent<tk2dCamera>();
        }
        
        // Check to see if we should create a new sprite
        if (createdSprites.Count < maxOnScreen && (Time.time - lastCreatedTime) > rate)
        {
            // Reset only when a sprite spawns, so after waiting at maxOnScreen a new sprite can
            // appear as soon as one dies.
            lastCreatedTime = Time.time;
            
            // Create the sprite
            int randIndex = Random.Range(0,spriteOptions.Length);
            tk2dSprite createdSprite = (tk2dSprite) Instantiate(spriteOptions[randIndex]);
            createdSprite.transform.parent = transform;
            
            // Randomly set the location of the sprite within our GUI camera screen extents
            
            float x = uiCamera.ScreenExtents.width * Random.value * WidthMarginAllowed;
            // If we are to the right of the screen measure from the right edge
            if(Random.value >= 0.5f)
            {
                // For example, width 1000, margin 0.2 and random 0.5 give 100, flipped here to
                // 900, so x falls in 0–200 or 800–1000.
                x = uiCamera.ScreenExtents.width - x;
            }
            
            float y = uiCamera.ScreenExtents.height * Random.value * HeightMarginAllowed;
            
            // If we are to the top of the screen measure from the top edge
            if(Random.value >= 0.5f)
            {
                y = uiCamera.ScreenExtents.height - y;
            }
            
            Vector2 createPoint = new Vector2(x, y);
            
            createdSprite.transform.localPosition = createPoint;
            
            // Set the lifetime
            CreatedSprite newSprite = new CreatedSprite();
            newSprite.sprite = createdSprite;
            // Uniform between the two bounds: 10 and 20 with random 0.3 give 13 seconds.
            float particleLifeTime = (MAXparticleLifeTime - MINparticleLifeTime) * Random.value + MINparticleLifeTime;
            newSprite.lifeTime = particleLifeTime;
            newSprite.currentLifetime = particleLifeTime;
            newSprite.origAlpha = createdSprite.color.a;
            
            // Add to list
            createdSprites.Add(newSprite);
        }
        
        // Update the lifetime of each spray
        float dt = Time.deltaTime * Time.timeScale;
        
        for (int i = 0; i < createdSprites.Count; ++i)
        {
            CreatedSprite createdSprite = createdSprites[i];
            createdSprite.currentLifetime -= dt;
            
            // The remaining-life ratio runs from 1 to 0, so the sine rises from 0 to 1 at mid-life
            // and falls back to 0; 7.5 of 10 seconds left gives about 0.71.
            float alpha = Mathf.Sin((createdSprite.currentLifetime/createdSprite.lifeTime)*Mathf.PI);
            
            // Holds the first half of the lifetime at full alpha, so only the fade-out remains.
            if(AppearSuddenly && createdSprite.currentLifetime/createdSprite.lifeTime > 0.5f)
            {
                alpha = 1;
            }
            
            alpha *= createdSprite.origAlpha;
            
            Color col  = createdSprite.sprite.color;
            col.a = alpha;
            createdSprite.sprite.color = col;
            
            createdSprite.velocity += acceleration*dt;
            createdSprite.sprite.transform.localPosition += new Vector3(createdSprite.velocity.x,createdSprite.velocity.y)*dt;
            
            // If the lifetime has expired, then destroy the element
            if (createdSprite.currentLifetime <= 0)
            {
                Destroy(createdSprite.sprite.gameObject);
                // Remove drops the entry by reference, and stepping i back keeps the next sprite
                // from being skipped.
                createdSprites.Remove(createdSprite);
                --i; // Step back to account for the removed element
            }
        }
    }
}
