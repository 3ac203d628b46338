/*
 * Trophy row or popup for one TrophyType with three thresholds. As a list row, it picks its tier
 * from saved progress against step1–step3; as a popup, SetTrophyType forces a tier and re-enables
 * it so OnEnable refills it and restarts the move tween. Each tier lights that many stars, shows
 * progress toward the next threshold and a reward: the list shows the reward still to earn, the
 * popup the one just earned. OnAnimFinish later fades the object out and hides it.
 */
using UnityEngine;
using System.Collections;

public class UITrophyElement : MonoBehaviour
{
    public bool isTrophyPopup;

    public TrophyType trophyType;

    public UILabel trophyTitle;
    public UILabel trophyCounter;
    public UILabel trophyDescription;
    public UI2DSprite[] trophyStars;
    public UILabel trophyPrize;

    /// <summary>
    /// Config entry found by type, in Awake for rows placed in the scene and again in
    /// SetTrophyType.
    /// </summary>
    private TrophyValues trophyValues;

    public UITweener moveTween;
    public UITweener alphaTween;

    /// <summary>
    /// -1 means the tier comes from saved progress; 0, 1 or 2 forces a tier, and any higher value
    /// falls to the last branch.
    /// </summary>
    private int setStep = -1;

    void Awake()
    {
        this.trophyValues = GameLogic.GameLogicManager.trophyValues.Find(p => p.trophyType == this.trophyType);
    }

    public void SetTrophyType(TrophyType newtrophyType, int step)
    {
        this.trophyType = newtrophyType;
        this.setStep = step;
        this.trophyValues = GameLogic.GameLogicManager.trophyValues.Find(p => p.trophyType == this.trophyType);
        // Hidden first, so a popup still showing an earlier trophy is filled again by OnEnable.
        gameObject.SetActive(false);
        gameObject.SetActive(true);
    }

    Color starcol = new Color(1f, 0.760f, 0.145f);

    void OnEnable()
    {
        if (moveTween != null)
        {
            moveTween.ResetToBeginning();
            moveTween.enabled = true;
            moveTween.PlayForward();
        }

        if (alphaTween != null)
        {
            // The widget is made fully visible and the fade stopped, so a fade left from the last
            // showing does not carry over.
            alphaTween.gameObject.GetComponent<UIWidget>().alpha = 1;
            alphaTween.enabled = false;
        }

        long trophyTypeValue = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.trophyList[(int)trophyType];

        this.trophyTitle.text = Localization.Get("trophy_title_" + (int)trophyType);
        if (this.trophyDescription != null)
        {
            this.trophyDescription.text = Localization.Get("trophy_desc_" + (int)trophyType);
        }

        // E.g. thresholds 10/50/100 with saved 30 and setStep -1: this test fails since 30 ≥ 10,
        // and the next one passes, giving one star, "30/50" and step2Reward in the list. A popup
        // forced to step 1 takes that branch too but shows step1Reward.
        if ((setStep < 0 && trophyTypeValue < trophyValues.step1Value) || setStep == 0)
        {
            for (int i = 0; i < 3; i++)
            {
                this.trophyStars[i].color = new Color(0.3f, 0.3f, 0.3f);
            }

            if (this.trophyCounter != null)
            {
                this.trophyCounter.text = trophyTypeValue + "/" + trophyValues.step1Value;
            }

            if (isTrophyPopup)
            {
                this.trophyPrize.text = "--";
            }
            else
            {
                this.trophyPrize.text = trophyValues.step1Reward.ToString();
            }

        }
        else if ((setStep < 0 && trophyTypeValue < trophyValues.step2Value) || setStep == 1)
        {
            for (int i = 0; i < 3; i++)
            {
                if (i >= 1)
                {
                    this.trophyStars[i].color = new Color(0.3f, 0.3f, 0.3f);
                }
                else
                {
                    this.trophyStars[i].color = starcol;
                }
            }

            if (this.trophyCounter != null)
            {
                this.trophyCounter.text = trophyTypeValue + "/" + trophyValues.step2Value;
            }

            if (isTrophyPopup)
            {
                this.trophyPrize.text = trophyValues.step1Reward.ToString();
            }
            else
            {
                this.trophyPrize.text = trophyValues.step2Reward.ToString();
            }
        }
        else if ((setStep < 0 && trophyTypeValue < trophyValues.step3Value) || setStep == 2)
        {
            for (int i = 0; i < 3; i++)
            {
                if (i >= 2)
                {
                    this.trophyStars[i].color = new Color(0.3f, 0.3f, 0.3f);
                }
                else
                {
                    this.trophyStars[i].color = starcol;
                }
            }

            if (this.trophyCounter != null)
            {
                this.trophyCounter.text = trophyTypeValue + "/" + trophyValues.step3Value;
            }

            if (isTrophyPopup)
            {
                this.trophyPrize.text = trophyValues.step2Reward.ToString();
            }
            else
            {
                this.trophyPrize.text = trophyValues.step3Reward.ToString();
            }
        }
        else
        {
            // All thresholds passed: three stars and the raw count with no target.
            for (int i = 0; i < 3; i++)
            {
                this.trophyStars[i].color = starcol;
            }
            if (this.trophyCounter != null)
            {
                this.trophyCounter.text = trophyTypeValue + "";
            }

            // The popup, having just earned the last step, and the list both show its reward.
            this.trophyPrize.text = trophyValues.step3Reward.ToString();
        }
    }

    public void OnAnimFinish()
    {
        StartCoroutine(HideEnum());
    }

    /// <summary>
    /// The object hides about four seconds after the call: two seconds still, then the fade starts,
    /// then two more seconds.
    /// </summary>
    private IEnumerator HideEnum()
    {
        yield return new WaitForEndOfFrame();

        yield return new WaitForSeconds(2);

        if (alphaTween != null)
        {
            alphaTween.ResetToBeginning();
            alphaTween.enabled = true;
            alphaTween.PlayForward();
        }

        yield return new WaitForSeconds(2);

        gameObject.SetActive(false);
    }
}
