/*
 * On the game-over screen, starts a looping pulse on the title text, logs the level reached as an
 * analytics design event, and may schedule a "death_screen" content request after a delay.
 * Continue goes straight to play at level 0; otherwise it reloads saved variables and opens the
 * upgrade scene. The title tween is tagged by id so OnDestroy can kill it when the scene unloads.
 */
using UnityEngine;

using Holoville.HOTween;
using Galrovio;

public class GameOverScene : MonoBehaviour
{
    public tk2dTextMesh theTitle;
    
    void Start()
    {
        this.StartTitleAnimation();

        GA.API.Design.NewEvent("DeathLevel:" + GameManager.SharedManager().levelNum);
        // The ad shows only when ads are on and the "_deathScreenAd" timer allows it, at most once
        // per 2 minutes.
        if (!GameManager.SharedManager().isNoAds && Util2.TimerCheckMin("_deathScreenAd", 2) == true)
        {
            Debug.Log("TRYING TO SHOW CHARTBOOST");
            // The request is deferred by Constants.chartBoostDelay through Util2.ScheduleOnce
            // instead of being sent at once.
            Util2.ScheduleOnce(() =>
            {
                Upsight.sendContentRequest("death_screen", true, true, null);
            }, Constants.chartBoostDelay, false, true);
        }
    }

    void Update()
    {
    }

    void ContinueBtn()
    {
        // Level 0 skips the upgrade scene and returns straight to play.
        if(GameManager.SharedManager().levelNum == 0)
        {
            Util2.TransitionScene("PlayScene");
        }
        else
        {
            GameManager.SharedManager().LoadVariables();
            Util2.TransitionScene("UpgradeScene");
        }
    }
    
    void MoreBtn()
    {
        Upsight.sendContentRequest("more_games", true, true, null);
        GlobalSystem.GetName<NotificationBadge>("NotificationBadge").Clear();
        GA.API.Design.NewEvent("ClickedMoreGames:GameOverScene");
    }

    void StartTitleAnimation()
    {
        float tf_base = 1.15f;

        // Start scale is 0.975*1.15 ≈ 1.121 by 0.93*1.15 ≈ 1.070, and the tween targets 1.025*1.15
        // ≈ 1.179 by 0.98*1.15 = 1.127, so width and height stretch by different amounts; z comes
        // from the text mesh's own scale.
        theTitle.transform.localScale = new Vector3(0.975f * tf_base, 0.93f * tf_base, theTitle.scale.z);

        TweenParms TSParentParms0 = new TweenParms()
            .Prop("localScale", new Vector3(1.025f * tf_base, 0.98f * tf_base, theTitle.scale.z))
            .Ease(EaseType.Linear);

        // Yoyo loops with a count of int.MaxValue - 1 repeat the 0.5 s grow and 0.5 s shrink for
        // as long as the scene lasts.
        Sequence TSParentSeq = new Sequence(new SequenceParms().Loops(int.MaxValue - 1, LoopType.Yoyo));
        TSParentSeq.Append(HOTween.To(theTitle.transform, 0.5f, TSParentParms0));
        TSParentSeq.id = "titleanimation";
        TSParentSeq.Play();
    }

    void OnDestroy()
    {
        HOTween.Kill("titleanimation");
    }
    
}
