/*
 * Horizontal item pager. Each item is wrapped in an "Item Holder" child spaced itemDistanceVar
 * apart, and scrolling moves this object's own x into negative values. The current item is derived
 * as -x divided by that spacing. TouchBegan, TouchMoved and TouchEnded follow a single finger and
 * drag the content. On release they estimate the swipe speed from time-stamped samples, then pick
 * a target item or leave a momentum velocity dx. MoveMe and MoveToItem settle on an item with a
 * HOTween tween tagged "MoveTo", or by a direct jump. HandleEnterFrame decays dx each frame.
 * scrollType chooses among paged tweens, momentum, free scrolling with a fading scroll bar, and
 * one-item instant steps.
 */
using UnityEngine;
using Galrovio;
using System;
using System.Collections.Generic;
using Holoville.HOTween;

[AddComponentMenu("My Components/ScrollingItems")]
[RequireComponent (typeof (TouchReceiver))]
[ExecuteInEditMode]
public class ScrollingItems : MonoBehaviour
{
    public enum ScrollType {
        NaturalAcceleration,
        TweenWithBounceBack,
        TweenWithEaseOut,
        ScrollView,
        InstantMove
    }
    
    public enum ItemDistanceType {
        StagePixels,
        StagePercentage
    }
    
    public bool isTouchEnabled = true; 
    /// <summary>
    /// Upper limit on how many items a single release may move in TouchEnded.
    /// </summary>
    public int maximumItemsPerScroll = 1;    
    public Boolean itemIndicatorVisible;
    /// <summary>
    /// Spacing between items, in units or in percent of the screen width depending on
    /// itemDistanceType.
    /// </summary>
    public float itemDistance = 100F;
    public List<GameObject> itemArray = new List<GameObject>();
    public ScrollType scrollType;
    public ItemDistanceType itemDistanceType;
    /// <summary>
    /// Momentum velocity in x units per second, applied in HandleEnterFrame; 0 means no coasting.
    /// </summary>
    private float dx;
    /// <summary>
    /// Item chosen by TouchEnded, NextItem or PrevItem and then used by MoveMe.
    /// </summary>
    private int targetItem;
    /// <summary>
    /// Horizontal distance the finger must travel from its first sample before a touch counts as a
    /// drag.
    /// </summary>
    public const float deadzoneVar = 3F;
    /// <summary>
    /// Time-stamped touch positions for the current gesture, used to estimate speed.
    /// </summary>
    private NSTimeArray<Vector2> touchPointArray;
    /// <summary>
    /// Finger that owns the current gesture, or null when none does; every other finger is ignored.
    /// </summary>
    private int? activeTouchId;
    private List<GameObject> alreadyDisabledButtons;
    private bool disabledAllButtons = false;
    /// <summary>
    /// Becomes true once the deadzone is crossed; a release before that is treated as a tap.
    /// </summary>
    private bool isMoving;
    /// <summary>
    /// Used only in ScrollView mode. Its name doubles as a state flag, "ScrollBar - Visible" or
    /// "ScrollBar - Fading".
    /// </summary>
    private tk2dSlicedSprite theScrollBar;
    /// <summary>
    /// This object's x from the previous frame, used to detect motion in ScrollView mode.
    /// </summary>
    private float savedX;
    private ItemDistanceType savedItemDistanceType;
    /// <summary>
    /// x is the scroll extent; valid positions run from -contentSize.x to 0.
    /// </summary>
    private Vector2 contentSize;
    private GameObject indicatorHolder;
    
    /// <summary>
    /// Spacing in units. For example, StagePercentage with itemDistance 25 on a 1000-wide screen
    /// gives 250.
    /// </summary>
    private float itemDistanceVar
    {
        get
        {
            float _ret = 0F;
            if(itemDistanceType == ItemDistanceType.StagePixels){
                _ret = itemDistance;
            }else if(itemDistanceType == ItemDistanceType.StagePercentage){
                _ret = itemDistance/100.0f*Galrovio.Util2.screenWidth;
            }
            return _ret;
        }
    }
    
    #region Properties

    private int _itemNum;
    
    /// <summary>
    /// Rounds the fractional position, then clamps it to 0..Count-1; with an empty itemArray the
    /// clamp ends at -1. When the value differs from the previous read, the getter rebuilds the
    /// indicators and sends OnScrollingItemsChanged upward, so merely reading it can have side
    /// effects.
    /// </summary>
    public int itemNum {
        get {
            int _savedNum = _itemNum;
            _itemNum = (int)Math.Round(itemNumberDecimal);
            _itemNum = Math.Max(0, _itemNum);
            _itemNum = Math.Min(itemArray.Count-1, _itemNum);
            if(_savedNum != _itemNum) {
                SetupItemIndicator();
                SendMessageUpwards("OnScrollingItemsChanged", this, SendMessageOptions.DontRequireReceiver);
            }
            return _itemNum;
        }
    }
    
    public float itemNumberDecimal {
        get {
            // For example, with a spacing of 250, x = -500 gives 2.0 and x = -375 gives 1.5.
            return (-gameObject.transform.position.x)/itemDistanceVar;
        }
    }
    
    public GameObject currentItem {
        get {
            return itemArray[itemNum];
        }
    }
    
    #endregion

    #region EnterFrame
    
    void Start()
    {
        savedItemDistanceType = itemDistanceType;
        // The indicators, scroll bar and item holders are built only in play mode; in the editor
        // only the distance-type conversion below runs.
        if(Application.isPlaying||Application.isLoadingLevel)
        {
            SetupItemIndicator();
            SetupScrollBar();
            // The bar starts fully transparent and is shown only once the content moves.
            theScrollBar.color = new Color(theScrollBar.color.r,theScrollBar.color.g,theScrollBar.color.b,0.0F);
            RefreshItems();
        }
    }
    
    void Update()
    {
        if(Application.isPlaying||Application.isLoadingLevel)
        {
            HandleEnterFrame(Time.deltaTime);
        }
        // A change of distance type in the inspector converts itemDistance, so the spacing in
        // units stays the same.
        if(savedItemDistanceType != itemDistanceType)
        {
            AdjustItemDistance();
            savedItemDistanceType = itemDistanceType;
        }
    }
    
    private void AdjustItemDistance()
    {
        if(itemDistanceType == ItemDistanceType.StagePercentage)
        {
            // For example, on a 1000-wide screen 250 units becomes 25 percent, and converting back
            // gives 250 again.
            itemDistance = itemDistance/Galrovio.Util2.screenWidth*100.0f;
        }else{
            itemDistance = itemDistance*Galrovio.Util2.screenWidth/100.0f;
        }
    }
    
    void HandleEnterFrame(float dt)
    {
        // Read every frame, which is what fires the change notification while the content scrolls.
        int num = itemNum;
        if(Math.Abs(dx)>0){
            gameObject.transform.position = new Vector3(gameObject.transform.position.x + dx*dt, gameObject.transform.position.y, gameObject.transform.position.z);
            // Once released past either end, momentum is damped hard and then snaps back to the
            // nearest item when its speed drops below 70.
            if(activeTouchId == null && (gameObject.transform.position.x>0 || gameObject.transform.position.x<-contentSize.x))
            {
                // Raising the factor to 60*dt keeps the decay independent of frame rate: 0.7 per
                // frame at 60 fps, 0.49 per frame at 30 fps.
                dx *= (float)Math.Pow(0.7, 60F*dt);
                if(Math.Abs(dx)<70){
                    dx = 0;
                    targetItem = itemNum;
                    MoveToItem(itemNum, true, 0.8F);
                }
            }
            else if(scrollType == ScrollType.ScrollView)
            {
                // Free scrolling coasts with light damping and simply stops below a speed of 28.
                dx *= (float)Math.Pow(0.973, 60F*dt);
                if(Math.Abs(dx)<28){
                    dx = 0;
                }
            }
            else if(scrollType==ScrollType.NaturalAcceleration){
                // Coasts until the speed drops below 120, then tweens to the nearest item. That
                // takes 0.6 s if it is already within a quarter item, otherwise 0.9 s.
                dx *= (float)Math.Pow(0.973, 60F*dt);
                if(Math.Abs(dx)<120){
                    dx = 0;
                    float dur = 0.9F;
                    if(Math.Abs(Math.Round(itemNumberDecimal)-itemNumberDecimal)<0.25F){
                        dur = 0.6F;
                    }
                    targetItem = (int)Math.Round(itemNumberDecimal);
                    MoveToItem(targetItem, true, dur);
                }
            }
        }
        if(scrollType == ScrollType.ScrollView)
        {
            MoveScrollBar();
            // Starts the fade only once the finger is up, the content is still and the bar is
            // marked visible; the name check stops the fade from restarting every frame.
            if (activeTouchId == null && savedX == gameObject.transform.position.x && theScrollBar.name=="ScrollBar - Visible")
            {
                FadeScrollBar();
            }
            if(savedX != gameObject.transform.position.x)
            {
                ShowScrollBar();
            }
            savedX = gameObject.transform.position.x;
        }
    }
    
    private void ShowScrollBar()
    {
        // With itemIndicatorVisible false the bar is never shown, so it stays transparent.
        if(itemIndicatorVisible == false) return;
        theScrollBar.name = "ScrollBar - Visible";
        // The fade tween is killed first; otherwise it would keep lowering the alpha that is set
        // to 1 here.
        HOTween.Kill("FadeScrollBar");
        theScrollBar.color = new Color(theScrollBar.color.r,theScrollBar.color.g,theScrollBar.color.b,1);
    }
    
    private void FadeScrollBar()
    {
        theScrollBar.name = "ScrollBar - Fading";
        // The "FadeScrollBar" id is what lets ShowScrollBar cancel this tween.
        TweenParms theParms = new TweenParms().Prop("color", new Color(theScrollBar.color.r, theScrollBar.color.g, theScrollBar.color.b, 0)).Ease(EaseType.Linear).Id("FadeScrollBar");
        HOTween.To(theScrollBar, 0.15F, theParms);
    }
    
    private void SetupScrollBar()
    {
        if(theScrollBar != null)
        {
            Destroy(theScrollBar.gameObject);
            theScrollBar = null;
        }
        // The bar is created from a Resources prefab. Its centre is placed at height 1 plus half
        // its sprite height, so its bottom edge sits 1 unit above y = 0, at z -100.
        var clone = (GameObject)Instantiate(Resources.Load("ScrollViewCircleBlack"));
        theScrollBar = clone.GetComponent<tk2dSlicedSprite>();
        theScrollBar.transform.position = new Vector3(theScrollBar.gameObject.transform.position.x, 1+theScrollBar.spriteHeight()/2, -100);
        FadeScrollBar();
    }
    
    private void MoveScrollBar()
    {
        // The bar width is the visible fraction of the content. For example, a 1000 screen with
        // contentSize.x 4000 gives a ratio of 0.25, so 998*0.25 = 249.5 before dividing by the
        // bar's local x scale.
        float outerWidth = Galrovio.Util2.screenWidth-2;
        float ratio = contentSize.x > 0 ? Galrovio.Util2.screenWidth / contentSize.x : 1;
        float width = outerWidth*ratio/theScrollBar.transform.localScale.x;
        var margin = 70;
        
        // Overscrolling shrinks the bar across a 70-unit margin. For example, 35 units past the
        // left end gives (70-35)/70 = 0.5, halving the width.
        if(gameObject.transform.position.x > 0)
        {
            var xRatio = (margin-gameObject.transform.position.x)/margin;
            xRatio = Math.Min(xRatio, 1);
            xRatio = Math.Max(xRatio, 0);
            width *= xRatio;
        }

        if(gameObject.transform.position.x < -contentSize.x)
        {
            float xRatio = (margin+gameObject.transform.position.x+contentSize.x)/margin;
            xRatio = Math.Min(xRatio, 1);
            xRatio = Math.Max(xRatio, 0);
            width *= xRatio;
        }

        // The bar is never narrower than its own height.
        width = Math.Max(theScrollBar.spriteHeight(), width); //miminmum width
        theScrollBar.dimensions = new Vector2(width, theScrollBar.spriteHeight());
        float extraPaddingX = 1;
        float barWidth = theScrollBar.dimensions.x*theScrollBar.scale.x;
        var minX = extraPaddingX+barWidth/2;
        var maxX = Galrovio.Util2.screenWidth-extraPaddingX-barWidth/2;
        // 0 at the first item and 1 at the last; the bar centre is mapped linearly between minX
        // and maxX and clamped so it stays on screen.
        var ratioX = contentSize.x > 0 ? -gameObject.transform.position.x/contentSize.x : 0;
        var newX = (maxX-minX)*ratioX + minX;
        newX = Math.Max(minX, newX);
        newX = Math.Min(maxX, newX);
        theScrollBar.transform.position = new Vector3(newX, theScrollBar.gameObject.transform.position.y, theScrollBar.transform.position.z);
    }
    
    #endregion
    
    /// <summary>
    /// Wraps each item that is not already under an "Item Holder" in a new holder at
    /// i*itemDistanceVar, then parents that holder to this object. Items that already have a holder
    /// are not moved. Because assigning a parent keeps the world position, the holder's local x
    /// equals i*itemDistanceVar only while this object sits at the origin with unit scale.
    /// </summary>
    public void RefreshItems()
    {
        int i = 0;
        foreach(GameObject item in itemArray)
        {
            if(item.transform.parent == null || item.transform.parent.name != "Item Holder")
            {
                var itemHolder = new GameObject();
                itemHolder.name = "Item Holder";
                item.transform.parent = itemHolder.transform;
                itemHolder.transform.position = new Vector3(i*itemDistanceVar, 0, 0);
                itemHolder.transform.parent = gameObject.transform;
            }
            i++;
        }
        // For example, 5 items with a spacing of 250 give a scroll extent of 1000; the height is
        // fixed at 200.
        contentSize = new Vector2(itemDistanceVar*(itemArray.Count-1), 200.0F);
    }
    
    public void AddItem(GameObject item)
    {
        // Appends the item and wraps it straight away; contentSize is recomputed for the new
        // count.
        itemArray.Add(item);
        RefreshItems();
    }
    
    /// <summary>
    /// Rebuilds every indicator dot from scratch, destroying the previous holder first. Nothing is
    /// built when the dots are hidden or in ScrollView mode. The current item's dot is white and
    /// the others are grey.
    /// </summary>
    private void SetupItemIndicator()
    {
        if(indicatorHolder != null)
        {
            Destroy(indicatorHolder);
            indicatorHolder = null;
        }
        if(itemIndicatorVisible==false||scrollType == ScrollType.ScrollView) return;
        indicatorHolder = new GameObject();
        indicatorHolder.name = "Indicator Holder";
        for(int i=0;i<itemArray.Count;i++)
        {
            var clone = (GameObject)Instantiate(Resources.Load("ScrollingItemCircle"));
            float width = clone.spriteWidth()*1.8F;
            // Dots are 1.8 sprite widths apart and centred on the prefab's own x. For example,
            // with 3 items the offsets are -width, 0 and +width.
            float myX = width*(i-0.5F*(itemArray.Count-1));
            clone.transform.position = new Vector3(myX+clone.GetX(), clone.GetY(), clone.GetZ());
            // When the itemNum getter calls this method, it has already stored the new index, so
            // reading itemNum here returns the same value and does not trigger another rebuild.
            if(i==itemNum){
                clone.sprite().color = new Color(1.0F, 1.0F, 1.0F);
            }else{
                clone.sprite().color = new Color(0.378F, 0.378F, 0.378F);
            }
            clone.name = "ItemIndicator";
            clone.transform.parent = indicatorHolder.transform;
        }
    }
    
    Vector3 PositionForItemNumber (int itemNumber)
    {
        // Item n is in view when this object sits at x = -n*itemDistanceVar; y and z are kept.
        return new Vector3(-itemNumber*itemDistanceVar, gameObject.transform.position.y, gameObject.transform.position.z);
    }
    
    public void MoveToItem (int itemNumber, bool isAnimated, float duration)
    {
        // An out-of-range index is logged and otherwise ignored.
        if(itemNumber<0||itemNumber>= itemArray.Count)
        {
            Debug.Log("CCScrollLayer#moveToItem: " + itemNumber + " - wrong page number, out of bounds. ");
            return;
        }
        // Cancels any running "MoveTo" tween, so that two moves never fight over the position.
        HOTween.Kill("MoveTo");
        if (isAnimated)
        {
            TweenParms theParms = new TweenParms().Prop("position", PositionForItemNumber(itemNumber)).Id("MoveTo");
            // Only TweenWithBounceBack overshoots, using an elastic ease; every other type uses an
            // exponential ease-out.
            if(scrollType == ScrollType.TweenWithBounceBack){
                theParms.Ease(EaseType.EaseOutElastic, 0, 0.58F);
            }else if(scrollType==ScrollType.NaturalAcceleration||scrollType == ScrollType.TweenWithEaseOut){
                theParms.Ease(EaseType.EaseOutExpo);
            }else{
                theParms.Ease(EaseType.EaseOutExpo);
            }
            
            HOTween.To(this.gameObject.transform, duration, theParms);
        }
        else
        {
            this.transform.position = PositionForItemNumber(itemNumber);
        }
    }

    private void TouchBegan(Galrovio._Touch touch)
    {
        // Only one gesture at a time. Starting one stops the momentum and any move tween, so the
        // content halts under the finger.
        if(activeTouchId != null) return;
        if(isTouchEnabled == false) return;
        isMoving = false;
        var location = touch.position;
        activeTouchId = touch.fingerId;
        dx = 0;
        HOTween.Kill("MoveTo");
        // Each gesture starts a fresh sample history.
        touchPointArray = new NSTimeArray<Vector2>();
        touchPointArray.Add(location);
    }
    
    private void TouchMoved(Galrovio._Touch touch)
    {
        // Ignores moves from any finger other than the one that began the gesture.
        if (touch.fingerId != activeTouchId || activeTouchId == null) return;

        var t = touch.position;
        touchPointArray.Add(t);
        float totalDistance;
        var firstT = touchPointArray[0];
        totalDistance = Math.Abs(t.x - firstT.x);
        // The move that first crosses the deadzone only arms dragging, so the content does not
        // jump by the deadzone distance.
        if (totalDistance > deadzoneVar && !isMoving)
        {
            isMoving = true;
            return;
        }
    
        if(!isMoving) return;
    
        var pt = touch.previousPosition;
        // Scales the distance moved since an earlier sample to an 80 ms window. For example, a
        // sample 0.1 s old gives -0.08/-0.1 = 0.8, so 50 units becomes 40. That is over 30, so
        // PrevItem runs. Clearing activeTouchId then ends the gesture, so one swipe steps only one
        // item.
        if(scrollType == ScrollType.InstantMove){
            float changeIn80MillisecondInterval = 1.0f;
            var firstAvailableT = Vector2.zero;
            if(touchPointArray.timeLength.TotalSeconds>=0.08F){
                firstAvailableT = touchPointArray.ObjectAtSecondsAgo(0.08F); //time T
                var firstAvailableTime = touchPointArray.DateForObject(firstAvailableT); // date of time T
                changeIn80MillisecondInterval = -0.08F/(float)(firstAvailableTime.Subtract(DateTime.Now)).TotalSeconds;
            }else{
                // When the history is shorter than 80 ms, the first sample is used and the factor
                // is reduced by 0.8.
                firstAvailableT = touchPointArray[0];
                var firstAvailableTime = touchPointArray.DateForObject(firstAvailableT); // date of time T
                changeIn80MillisecondInterval = -0.08F/(float)(firstAvailableTime.Subtract(DateTime.Now)).TotalSeconds;
                changeIn80MillisecondInterval *= 0.8F;
            }
            var realDx = (t.x-firstAvailableT.x)*changeIn80MillisecondInterval;
            if(realDx > 30F){
                this.PrevItem();
                activeTouchId = null;
            }else if(realDx < -30F){
                this.NextItem();
                activeTouchId = null;
            }
        }else{
            // This local dx shadows the momentum field; the content follows the finger's step
            // since its previous position.
            var dx = t.x-pt.x;
            var gap = 300;
            // Rubber band past the left end. For example, at x = 60: (300-60)/300 - 0.6 = 0.2, so
            // the drag moves at 20 percent. From x = 120 onward it stops completely.
            if(gameObject.transform.position.x>0)
            {
                var xRatio = (gap-gameObject.transform.position.x)/gap-0.6F;
                xRatio = Math.Min(xRatio, 1);
                xRatio = Math.Max(xRatio, 0);
                dx *= xRatio;
            }
            if(gameObject.transform.position.x<-contentSize.x)
            {
                float xRatio = (gap+gameObject.transform.position.x+contentSize.x)/gap-0.6F;
                xRatio = Math.Min(xRatio, 1);
                xRatio = Math.Max(xRatio, 0);
                dx *= xRatio;
            }
            gameObject.transform.position = new Vector3(gameObject.GetX()+dx, gameObject.GetY(), gameObject.GetZ());
            if(!disabledAllButtons){
                disabledAllButtons = true;
            }
        }
    }
    
    private void TouchEnded(Galrovio._Touch touch)
    {
        // Only the owning finger can end the gesture. A tap that never crossed the deadzone just
        // lets MoveMe settle with the current targetItem.
        if (touch.fingerId != activeTouchId || activeTouchId == null) return;
        activeTouchId = null;
        if(!isMoving){
            MoveMe(); 
            return;
        }else{
            var pt = touch.previousPosition;
            var previousPoint = Vector2.zero;
            var secondsPast = 1.0f;
            bool amIAbnormal = false;
            // Scales the travel to a 0.1 s window; for example, a sample 0.2 s old gives a factor
            // of 0.5. Shorter histories use the first sample, reduce the factor by 0.91, and are
            // flagged so their speed is capped at 250.
            if(touchPointArray.timeLength.TotalSeconds>=0.1F){
                previousPoint = touchPointArray.ObjectAtSecondsAgo(0.1F); //time T
                var previousDate = touchPointArray.DateForObject(previousPoint); // date of time T
                secondsPast = -0.1F/(float)(previousDate.Subtract(DateTime.Now)).TotalSeconds;
            }else{
                previousPoint = touchPointArray[0];
                var firstDate = touchPointArray.DateForObject(previousPoint); // date of time T
                secondsPast = -0.1F/(float)(firstDate.Subtract(DateTime.Now)).TotalSeconds;
                secondsPast *= 0.91F; //nerf a little
                amIAbnormal = true;
            }
            // Measured from the finger's previous position, not from its final one.
            var realDx = (pt.x-previousPoint.x)*secondsPast;
            var sign = Math2.IsPositive(realDx);
            if(Math.Abs(realDx)>250F){
                if(amIAbnormal){
                    realDx = 250F*sign;
                }
            }
            // Speed is compressed by the power 0.85 and amplified by 20. For example, a realDx of
            // magnitude 100 gives about 100^0.85*20 ≈ 1002.
            dx = (float)Math.Pow(Math.Abs(realDx), 0.85)*20F*Math2.IsPositive(realDx);
            // A release with no measured speed still gets a tiny momentum. That sends
            // NaturalAcceleration into MoveMe's momentum branch, and HandleEnterFrame then settles
            // it.
            if(dx==0) dx = 0.01F;
            float itemJumpDecimal = itemNumberDecimal;
            // Whole items to jump is |dx|/(1.85*spacing), floored. For example, dx of 1000 with a
            // spacing of 250 gives 2.16, so 2 items. A negative dx raises the index.
            float realItemJumpDecimal = Math.Abs(dx/(itemDistanceVar*1.85F));
            if(dx<0){
                itemJumpDecimal += (float)Math.Floor(realItemJumpDecimal);
            }else{
                itemJumpDecimal -= (float)Math.Floor(realItemJumpDecimal);
            }
            targetItem = (int)Math.Floor(itemJumpDecimal);
            // Below 0.2 of an item the target stays the current item; below 1 it goes to the next
            // item in the swipe direction.
            if(realItemJumpDecimal<0.2){
                targetItem = itemNum;
            }else if(realItemJumpDecimal<1)
            {
                if(dx<0){
                    targetItem = (int)Math.Round(itemNumberDecimal+0.5);
                }else{
                    targetItem = (int)Math.Round(itemNumberDecimal-0.5);
                }
            }
            // Paged types replace the momentum estimate. A fast swipe over 200 moves
            // maximumItemsPerScroll from the current fractional position. A slow one follows the
            // drag direction with a 0.15 bias; for example, at 1.4 moving left gives Round(1.55) =
            // 2.
            if(scrollType != ScrollType.NaturalAcceleration && scrollType != ScrollType.ScrollView)
            {
                if(Math.Abs(dx)>200)
                {
                    if(targetItem>itemNumberDecimal)
                    {
                        targetItem = (int)Math.Floor(itemNumberDecimal)+maximumItemsPerScroll;
                    }else{
                        targetItem = (int)Math.Ceiling(itemNumberDecimal)-maximumItemsPerScroll;
                    }    
                }else{
                    //Small swipe….
                    var firstT = touchPointArray[0];
                    if(firstT.x>pt.x){
                        targetItem = (int)Math.Round(itemNumberDecimal+0.15);
                    }else{
                        targetItem = (int)Math.Round(itemNumberDecimal-0.15);
                    }
                }
            }

            // The target is clamped to a valid index, then kept within maximumItemsPerScroll of
            // the current position.
            targetItem = Math.Min(itemArray.Count-1, targetItem);
            targetItem = Math.Max(0, targetItem);
            if(Math.Abs(targetItem-itemNumberDecimal)>maximumItemsPerScroll)
            {
                if(targetItem>itemNumberDecimal)
                {
                    targetItem = (int)Math.Floor(itemNumberDecimal)+maximumItemsPerScroll;
                }else{
                    targetItem = (int)Math.Ceiling(itemNumberDecimal)-maximumItemsPerScroll;
                }
            }
            MoveMe();
        }
        if(!disabledAllButtons) return;
        disabledAllButtons = false;
    }
    
    void MoveMe()
    {
        // ScrollView never snaps to items; it only coasts.
        if(scrollType == ScrollType.ScrollView)
        {
            return;
        }
        // Outside the item range, momentum is dropped and the content returns to the clamped
        // nearest item. InstantMove jumps there without a tween.
        if(itemNumberDecimal<0||itemNumberDecimal>itemArray.Count-1)
        {
            dx = 0;
            if(scrollType==ScrollType.TweenWithBounceBack){
                MoveToItem(itemNum, true, 1.2F);
            }else if(scrollType == ScrollType.InstantMove)
            {
                MoveToItem(itemNum, false, 0);
            }else{
                MoveToItem(itemNum, true, 0.9F);
            }
        }else if((scrollType!=ScrollType.NaturalAcceleration || dx==0) && itemNumberDecimal>=0&&itemNumberDecimal<=itemArray.Count-1){
            dx = 0;
            if(scrollType==ScrollType.TweenWithBounceBack){
                MoveToItem(targetItem, true, 0.85F);
            }else if(scrollType==ScrollType.TweenWithEaseOut || scrollType==ScrollType.NaturalAcceleration){
                MoveToItem(targetItem, true, 0.7F);
            }else if(scrollType == ScrollType.InstantMove)
            {
                MoveToItem(targetItem, false, 0);
            }
        }else if(scrollType==ScrollType.NaturalAcceleration){
            // Natural mode keeps its momentum and corrects only when it is moving away from the
            // current item; without momentum it moves to the target like the paged types above.
            if(targetItem==itemNum){
                // For example, at 1.3 with dx <= 0 the position is drifting further past item 1,
                // so it is pulled back to 1.
                if((itemNumberDecimal>itemNum && dx<=0)||(itemNumberDecimal<itemNum && dx>=0)){
                    dx = 0;
                    MoveToItem(itemNum, true, 0.7F);
                }
            }
        }
    }
    
    public void NextItem()
    {
        // Steps from the rounded current item and clamps to the valid range; MoveMe then applies
        // the scrollType rules, so ScrollView does not move.
        targetItem = itemNum+1;
        if(targetItem<0) targetItem = 0;
        if(targetItem>itemArray.Count-1) targetItem = itemArray.Count-1;
        MoveMe();
    }
    
    public void PrevItem()
    {
        // Same as NextItem, one item lower.
        targetItem = itemNum-1;
        if(targetItem<0) targetItem = 0;
        if(targetItem>itemArray.Count-1) targetItem = itemArray.Count-1;
        MoveMe();
    }
    
}
