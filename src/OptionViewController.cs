/*
 * Runs the options screen: it starts the title pulse, then sets the sound and music labels from
 * SoundSystem's mute flags. Each toggle flips its flag through SoundSystem and refreshes both
 * labels via MusicBtnCheck. Reset asks for confirmation in an Android dialog and, on yes, deletes
 * all saves, saves, and reloads GameManager variables; AlertBtnAtIndex resets for any non-zero
 * index. Credits instantiates the CreditMenu resource, and Back returns to the menu.
 */
using UnityEngine;

using Holoville.HOTween;
using Galrovio;

public class OptionViewController : MonoBehaviour
{
    public tk2dSprite theTitle;
    public tk2dTextMesh soundBtnText;
    public tk2dTextMesh musicBtnText;

    void Start()
    {
        StartTitleAnimation();

        MusicBtnCheck();
    }

    void OnDestroy()
    {
        HOTween.Kill("titleanimation");
    }

    void StartTitleAnimation()
    {
        // Only screens at or below iPhone4WidthRatio are adjusted, but the curve uses r =
        // screenWidthRatio / iPhone5WidthRatio: scale = 1 - 2.072(1-r)^2, x = 105.3742 -
        // 540(1-r)^3. For example, r = 0.8 gives scale ≈ 0.917 and x ≈ 101.05.
        if (Util2.screenWidthRatio <= Util2.iPhone4WidthRatio)
        {
            float tf_shrinkScale = 1 - 2.072f * Mathf.Pow(1f - Util2.screenWidthRatio / Util2.iPhone5WidthRatio, 2);
            float tf_moveXPose = 105.3742f - 540 * Mathf.Pow(1f - Util2.screenWidthRatio / Util2.iPhone5WidthRatio, 3);

            theTitle.transform.localScale = new Vector3(tf_shrinkScale, tf_shrinkScale, 1);
            theTitle.transform.position = new Vector3(tf_moveXPose, theTitle.GetY(), theTitle.GetZ());

        }

        // The sprite scale pulses between 0.975 and 1.025 in a yoyo loop that OnDestroy kills by
        // its id.
        theTitle.scale = new Vector3(0.975f, 0.975f, theTitle.scale.z);
        
        TweenParms TSParentParms0 = new TweenParms()
            .Prop("scale", new Vector3(1.025f, 1.025f, theTitle.scale.z))
            .Ease(EaseType.Linear);
        
        Sequence TSParentSeq = new Sequence(new SequenceParms().Loops(int.MaxValue - 1, LoopType.Yoyo));
        TSParentSeq.Append(HOTween.To(theTitle, 0.5f, TSParentParms0));
        TSParentSeq.id = "titleanimation";
        TSParentSeq.Play();
    }

    void BackBtnClicked()
    {
        Util2.TransitionScene("MenuScene");
    }

    void SoundBtn()
    {
        if(SoundSystem.soundMuted)
        {
            SoundSystem.SetSoundMuted(false);
        }
        else
        {
            SoundSystem.SetSoundMuted(true);
        }
        // Both labels are refreshed after either toggle, so they always match the current flags.
        MusicBtnCheck();
    }

    void MusicBtn()
    {
        if (SoundSystem.musicMuted)
        {
            SoundSystem.SetMusicMuted(false);
        }
        else
        {
            SoundSystem.SetMusicMuted(true);
        }
        MusicBtnCheck();
    }

    /// <summary>
    /// Each label is set from its flag, and Commit applies the changed text to the text mesh.
    /// </summary>
    void MusicBtnCheck()
    {
        if (SoundSystem.soundMuted)
        {
            soundBtnText.text = "Sound Off";
            soundBtnText.Commit();
        }
        else
        {
            soundBtnText.text = "Sound On";
            soundBtnText.Commit();
        }

        if (SoundSystem.musicMuted)
        {
            musicBtnText.text = "Music Off";
            musicBtnText.Commit();
        }
        else
        {
            musicBtnText.text = "Music On";
            musicBtnText.Commit();
        }
    }

    void CreditBtn()
    {
        GA.API.Design.NewEvent("ClickedCredits");
        Instantiate(Resources.Load("CreditMenu"));
    }

    void ResetBtn()
    {
        // The "\r\r" puts a blank line between the two sentences of the dialog text.
        var message = "All your upgrades, money, achievements, and game progress will be reset.\r\r"
                    + " Are you sure you want to continue?";
        var alertDialog = AndroidDialog.Create("Reset Current Game", message, "Yes", "No");
        // The result arrives later through OnComplete; only YES resets, and NO leaves everything
        // as it was.
        alertDialog.OnComplete += delegate (AndroidDialogResult result)
        {
            switch (result)
            {
                case AndroidDialogResult.YES:
                    ResetGame();
                    break;
                case AndroidDialogResult.NO:
                    break;
            }
        };

    }

    void ResetGame()
    {
        // Save writes the emptied store, and LoadVariables then pulls the cleared values into
        // GameManager so the running game reflects the reset.
        SaveSystem.DeleteAllSaves();
        SaveSystem.Save();

        GameManager.SharedManager().LoadVariables();
    }

    void AlertBtnAtIndex(int index)
    {
        // Index 0 is ignored; any other index resets with no further prompt.
        if (index == 0)
        {
        }
        else
        {
            Debug.Log("Resetting Game..");
            ResetGame();
        }
    }
}
