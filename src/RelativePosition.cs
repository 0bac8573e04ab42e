/*
 * Keeps a transform's local position tied to the screen, so the object can be laid out again when
 * the screen size changes. The fields x and y hold the offset. With StagePercentage they are
 * percentages of the screen width and height, measured from the origin. With a corner anchor they
 * are raw units measured from that corner. The first Awake reads x and y from where the object
 * already sits, and every Awake then lays it out from them. In the editor, while not playing,
 * Update keeps x, y, anchor and the transform in step whichever of them was edited.
 */
using UnityEngine;


[AddComponentMenu("My Components/RelativePosition")]
[ExecuteInEditMode] 
public class RelativePosition : MonoBehaviour
{
    public enum Anchor {
        StagePercentage,
        LowerLeft,
        LowerRight,
        UpperLeft,
        UpperRight
    }
    
    /// <summary>
    /// Decides how x and y are read, in both UpdateTransform and AdjustXAndY.
    /// </summary>
    public Anchor anchor;
    /// <summary>
    /// Public, so Unity serializes it; once true, later Awakes skip the step that reads x and y
    /// from the current position.
    /// </summary>
    public bool isAlreadyStarted;
    /// <summary>
    /// Snapshots from the previous editor frame, which Update compares against to tell which input
    /// changed.
    /// </summary>
    private Anchor _savedAnchor;
    private Vector2 _savedResolution;
    private Vector3 _savedPosition;
    private Vector2 _savedXAndY;
    
    public float x = 50F;
    public float y = 50F;
    
    #region Properties
    
    /// <summary>
    /// Writing this property moves the object at once, so a tween that drives it repositions the
    /// object on every step.
    /// </summary>
    public float tweenX {
        get { return x; }
        set
        {
            x = value;
            UpdateTransform();
        }
    }
    
    public float tweenY {
        get { return y; }
        set {
            y = value;
            UpdateTransform();
        }
    }
    
    #endregion
    
    #region EnterFrame
    
    private void Awake(){
        // Only the first Awake reads x and y back from the placed position; after that the stored
        // values are treated as authoritative.
        if(!isAlreadyStarted){
            AdjustXAndY();
            _savedResolution = new Vector2(screenWidth, screenHeight);
            _savedPosition = transform.position;
            _savedXAndY = new Vector2(x, y);
            _savedAnchor = anchor;
            isAlreadyStarted = true;
        }
        UpdateTransform();
    }
    
    private void Update () {
        // Runs only in the editor while not playing; at runtime the object is placed only by Awake
        // and the tween properties.
        if(Application.isPlaying||Application.isLoadingLevel) return;
        if(_savedXAndY != new Vector2(x, y)){
            _savedXAndY = new Vector2(x, y);
            UpdateTransform();
        }
        // An anchor change keeps the object where it is and reads x and y again for the new
        // anchor. For example, on a 1000x800 screen with a local position of (250,400), switching
        // to UpperRight gives x = -750 and y = -400.
        if(_savedAnchor != anchor){
            _savedAnchor = anchor;
            AdjustXAndY();
            _savedXAndY = new Vector2(x,y);
        }
        // With an unchanged screen size, the current position is read back into x and y. When the
        // size has changed, only the new size is stored, and the UpdateTransform call below lays
        // the object out again from the old x and y.
        if(_savedResolution == new Vector2(screenWidth, screenHeight)){
            AdjustXAndY();
        }else{
            _savedResolution = new Vector2(screenWidth, screenHeight);
        }
        if(_savedPosition != transform.position){
            _savedPosition = transform.position;
            AdjustXAndY();
        }
        UpdateTransform();
    }
    
    #endregion
    
    /// <summary>
    /// Inverse of UpdateTransform. With a 1000-wide screen and StagePercentage, a local x of 250
    /// gives x = 25.
    /// </summary>
    private void AdjustXAndY(){
        if(anchor == Anchor.StagePercentage){
            x = (transform.localPosition.x-anchoredPosition.x)/screenWidth*100.0f;
            y = (transform.localPosition.y-anchoredPosition.y)/screenHeight*100.0f;
        }else{
            x = transform.localPosition.x-anchoredPosition.x;
            y = transform.localPosition.y-anchoredPosition.y;
        }
    }
    
    private float screenWidth {
        get { return Galrovio.Util2.screenWidth;}
    }
    
    
    private float screenHeight {
        get { return Galrovio.Util2.screenHeight;}
    }
    
    /// <summary>
    /// Corner point in screen units, for example (screenWidth, screenHeight, z) for UpperRight.
    /// StagePercentage and LowerLeft both use the origin. The current local z is kept so that
    /// adding the offset never changes depth.
    /// </summary>
    private Vector3 anchoredPosition {
        get {
            var hh = Galrovio.Util2.screenHeight;
            float hz = 0F;
            float wz = 0F;
            var ww = Galrovio.Util2.screenWidth;
            Vector3 _z = transform.localPosition;
            Vector3 _retPos = Vector3.zero;
            switch(anchor){
            case Anchor.UpperLeft :
                _retPos = new Vector3(wz,hh,_z.z);
                break;
            case Anchor.UpperRight :
                _retPos = new Vector3(ww,hh,_z.z);
                break;
            case Anchor.LowerLeft :
                _retPos = new Vector3(wz,hz,_z.z);
                break;
            case Anchor.LowerRight :
                _retPos = new Vector3(ww,hz,_z.z);
                break;
            case Anchor.StagePercentage :
                _retPos = new Vector3(wz,hz,_z.z);
                break;
            }

            return _retPos;
        }
    }

    public void UpdateTransform()
    {
        // px and py are used only with StagePercentage. For example, a 1000x800 screen with x=50
        // and y=25 gives (500,200).
        float px = screenWidth*x/100.0f;
        float py = screenHeight*y/100.0f;
        Vector3 _newPos = anchoredPosition;
        
        if(anchor == Anchor.StagePercentage){
            _newPos += new Vector3(px,py,0);
        }else{
            _newPos += new Vector3(x,y,0);
        }
        
        transform.localPosition = _newPos;
        // Records the resulting world position, so that Update does not mistake this move for a
        // manual edit of the transform.
        _savedPosition = transform.position;
    }
}
