/*
 * Shows a count in a text mesh and sizes a sliced sprite behind it to fit. Outside play mode,
 * Start only picks up the sprite and Update keeps resizing it, so the badge can be laid out in the
 * editor. In play with fake notifications on, Start turns the minutes since a time stored in
 * PlayerPrefs into a count, and Clear stores the current time again, which restarts that count.
 */
using UnityEngine;

[ExecuteInEditMode]
public class NotificationBadge : MonoBehaviour {
	
	public tk2dTextMesh theText;
	public tk2dSlicedSprite theSprite;
	public float minimumWidth;
	public float spritePadding;
	public bool useFakeNotifications = false;
	public float minutesUntilFirstTick = 10;
	public float minutesPerTickAfter = 20;
	public int maximumNotifications = 9;
	public string uniqueFakeId = "qwe123";
	
	void Start() {
		
		if(!Application.isPlaying && !Application.isLoadingLevel) {
			theSprite = GetComponent<tk2dSlicedSprite>();
			return;
		}
		
		if(useFakeNotifications) {
			string lastTime = PlayerPrefs.GetString(uniqueFakeId, "01/01/2010");
			System.DateTime oldTime = System.Convert.ToDateTime(lastTime);
			System.TimeSpan diff = System.DateTime.Now - oldTime;
			float timeLeft = (float)diff.TotalMinutes;
			int i = 0;
			// Turns elapsed minutes into ticks, capped at maximumNotifications: with 10 and 20, 55
			// minutes gives 10 (45 left), then 20 (25 left), then 20 (5 left), and stops at a
			// count of 3.
			while(i < maximumNotifications) {
				if(i == 0 && timeLeft >= minutesUntilFirstTick) {
					timeLeft -= minutesUntilFirstTick;
					i ++;
					continue;
				} else if(i > 0 && timeLeft >= minutesPerTickAfter) {
					timeLeft -= minutesPerTickAfter;
					i ++;
					continue;
				}
				break;	
			}
			text = i.ToString();
		} else {
			Clear();
		}
	}
	void Update() {
		if(!Application.isPlaying && !Application.isLoadingLevel) {
			AdjustSpriteForTextWidth();
		}
	}
	
	public string text {
		get { return theText.text; }
		set {
			SetText(value);
		}
	} 
	
	
	public void SetText(string str) {	
		theText.text = str;
		theText.Commit();
		// Empty or "0" text hides the whole badge.
		if(theText.text.Length <= 0 || theText.text == "0")
			gameObject.SetActive(false);
		else
			gameObject.SetActive(true);
		AdjustSpriteForTextWidth();
	}
	
	void AdjustSpriteForTextWidth() {
		if(theText == null)
			return;
		
        Vector2 vec = theText.GetMeshDimensionsForString(theText.text);
        // Width is the text width plus spritePadding, raised to minimumWidth if smaller; the
        // height stays as it was.
        theSprite.dimensions = new Vector2(vec.x + spritePadding, theSprite.dimensions.y);
		if(theSprite.dimensions.x < minimumWidth)
			theSprite.dimensions = new Vector2(minimumWidth, theSprite.dimensions.y);
	}
	
	public void Clear() {
		text = string.Empty;
		if(useFakeNotifications) {
			string curTime = System.DateTime.Now.ToString();
			PlayerPrefs.SetString(uniqueFakeId, curTime);
			PlayerPrefs.Save();
		}
	}
}
