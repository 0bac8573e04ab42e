/*
 * Runs the main menu: Awake reloads saved game variables, and Start hides the Game Center and
 * achievement buttons, starts the title pulse, plays menu music only when startNewMusic is set,
 * and may schedule a menu content request. Play sets startNewMusic and routes to the upgrade scene
 * once a level has been reached, or to play at level 0.
 */
using UnityEngine;

using Holoville.HOTween;
using Galrovio;

public class MenuViewController : MonoBehaviour
{
    public tk2dSprite theTitle;
    
    void Awake()
    {
        GameManager.SharedManager().LoadVariables();
    }

    void AlertBtnAtIndex(int index)
    {
        // Index 0 does nothing; any other index only logs.
        if (index == 0)
        {
        }
        else
        {
            Debug.Log("Loading save..");
        }
    }
    
    void Start()
    {
        GlobalSystem.GetName<GameObject>("GameCenterBtn").SetActive(false);
        GlobalSystem.GetName<GameObject>("AchievementBtn").SetActive(false);

        StartTitleAnimation();
        
        if (GameManager.SharedManager().startNewMusic)
        {
            SoundSystem.PlaySoundTrack((AudioClip)Resources.Load("MenuLoop_Blender_01"), 1, Constants.musicHigh, Constants.musicHigh, 0, 0, 0);
            // Clearing the flag stops a later menu visit from restarting the track unless
            // something sets it again.
            GameManager.SharedManager().startNewMusic = false;
        }
        
        // The request is skipped on the very first launch because notFirstLoad is only written as
        // 1 after this check; later launches also need ads enabled and the 2-minute "_mainMenuAd"
        // timer to pass.
        if(PlayerPrefs.GetInt("notFirstLoad", 0) != 0 && !GameManager.SharedManager().isNoAds && Util2.TimerCheckMin("_mainMenuAd", 2) == true)
        {
            Debug.Log("TRYING TO SHOW CHARTBOOST");
            Util2.ScheduleOnce(() =>
            {
                Upsight.sendContentRequest("menu_screen", true, true, null);
            }, Constants.chartBoostDelay, false, true);
        }
        PlayerPrefs.SetInt("notFirstLoad", 1);
        PlayerPrefs.Save();
    }
    
    void StartTitleAnimation()
    {
        // Narrower screens shrink the title's transform and shift it left. With r =
        // screenWidthRatio / iPhone5WidthRatio, scale = 1 - 2.072(1-r)^2 and x = 169 -
        // 1890(1-r)^3; r = 0.9 gives scale ≈ 0.979 and x ≈ 167.1, and r = 1 leaves 1 and 169.
        if (Util2.screenWidthRatio <= Util2.iPhone5WidthRatio)
        {
            float tf_shrinkScale = 1 - 2.072f * Mathf.Pow(1f - Util2.screenWidthRatio / Util2.iPhone5WidthRatio, 2);
            float tf_moveXPose = 169 - 1890 * Mathf.Pow(1f - Util2.screenWidthRatio / Util2.iPhone5WidthRatio, 3);

            theTitle.transform.localScale = new Vector3(tf_shrinkScale, tf_shrinkScale, 1);
            theTitle.transform.position = new Vector3(tf_moveXPose, theTitle.GetY(), theTitle.GetZ());

        }

        // The sprite's own scale, separate from the transform scale above, is what pulses between
        // 0.975 and 1.025.
        theTitle.scale = new Vector3(0.975f, 0.975f, theTitle.scale.z);

        TweenParms TSParentParms0 = new TweenParms()
            .Prop("scale", new Vector3(1.025f, 1.025f, theTitle.scale.z))
            .Ease(EaseType.Linear);

        Sequence TSParentSeq = new Sequence(new SequenceParms().Loops(int.MaxValue - 1, LoopType.Yoyo));
        TSParentSeq.Append(HOTween.To(theTitle, 0.5f, TSParentParms0));
        TSParentSeq.id = "titleanimation";
        TSParentSeq.Play();
    }

    public void PlayBtnClicked()
    {
        GameManager.SharedManager().LoadVariables();

        GameManager.SharedManager().startNewMusic = true;

        // A level above 0 opens upgrades; otherwise play starts directly.
        if (GameManager.SharedManager().levelNum > 0)
        {
            Util2.TransitionScene("UpgradeScene");
        }
        else
        {
            Util2.TransitionScene("PlayScene");
        }
    }
    void OnDestroy()
    {
        HOTween.Kill("titleanimation");
    }
    public void OptionBtnClicked()
    {
        Util2.TransitionScene("OptionScene");
    }

    public void MoreBtnClicked()
    {
        Upsight.sendContentRequest("more_games", true, true, null);
        GlobalSystem.GetName<NotificationBadge>("NotificationBadge").Clear();
        GA.API.Design.NewEvent("ClickedMoreGames:MenuScene");
    }

    /// <summary>
    /// Both handlers are empty, and their buttons are deactivated in Start.
    /// </summary>
    public void GameCenterBtn()
    {

    }

    public void AchievementBtn()
    {

    }
}
