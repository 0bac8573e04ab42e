/*
 * Keeps a tk2dSlicedSprite's dimensions as a percentage of the screen size, with a minimum size in
 * units. The first Awake reads the percentages from the sprite's current dimensions, and every
 * Awake then applies them. In the editor, while not playing, resizing the sprite by hand is
 * converted back into percentages, and the percentages are applied again each frame. When
 * relativeDimensions is false, UpdateTransform leaves the sprite alone.
 */
using UnityEngine;

[RequireComponent (typeof (tk2dSlicedSprite))]
[AddComponentMenu("My Components/SlicedSpriteHelper")]
[ExecuteInEditMode] 
public class SlicedSpriteHelper : MonoBehaviour
{
    public float x;
    public float y;
    public bool isAlreadyStarted;
    public bool relativeDimensions = true;
    public tk2dSlicedSprite theSprite;
    /// <summary>
    /// Floors in sprite units, applied after the percentage is scaled to the screen.
    /// </summary>
    public float minimumX;
    public float minimumY;
    
    private Vector2 _savedDimensions;
   
    
    void Awake()
    {
        theSprite = gameObject.GetComponent<tk2dSlicedSprite>();
        if(!isAlreadyStarted){
            isAlreadyStarted = true;

            AdjustXAndY();
            _savedDimensions = theSprite.dimensions;
        }
        UpdateTransform();
    }
    
    
    void AdjustXAndY()
    {
        // For example, a width of 500 on a 1000-wide screen gives x = 50.
        x = theSprite.dimensions.x/Galrovio.Util2.screenWidth*100.0f;
        y = theSprite.dimensions.y/Galrovio.Util2.screenHeight*100.0f;
    }
       
    
    void UpdateTransform()
    {
        if(!relativeDimensions) return;
        theSprite.dimensions = new Vector2(x/100.0f*Galrovio.Util2.screenWidth, y/100.0f*Galrovio.Util2.screenHeight);
        // The floors are checked separately for each axis after scaling, so one axis can be
        // clamped while the other still follows the screen.
        if(theSprite.dimensions.x < minimumX)
        {
            theSprite.dimensions = new Vector2(minimumX, theSprite.dimensions.y);
        }
        if(theSprite.dimensions.y < minimumY)
        {
            theSprite.dimensions = new Vector2(theSprite.dimensions.x, minimumY);
        }
        _savedDimensions = theSprite.dimensions;
    }

    void Update()
    {
        if(!Application.isPlaying && !Application.isLoadingLevel)
        {        
            if(_savedDimensions != theSprite.dimensions)
            {
                // Checked before UpdateTransform, so a manual resize becomes the new percentages
                // instead of being overwritten.
                _savedDimensions = theSprite.dimensions;
                AdjustXAndY();
            }
            UpdateTransform();
        }
    }
}
