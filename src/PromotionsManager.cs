/*
 * Times the in-app VIP offer and the promotion button from the game loop. Update adds frame time
 * to dtvip, which ShowVipPackPopup reads when it is called. Update also keeps PromotionUI switched
 * off for two minutes after the last rewarded ad.
 */
using UnityEngine;
using System;

public class PromotionsManager : ASingleton<PromotionsManager>
{
    private float dtvip = 0;
    private float vipCount = 0;
    public bool isVisible = false;

    float SecToVipPack = 7 * 60;
    float SecButtonAds = 2 * 60f;
    void Start()
    {
    }
    public void ShowVipPackPopup()
    {
        // The popup needs more than 420 seconds since the last showing or since load, no input
        // held, the tutorial done, no VIP bundle owned and the popup not already open; showing it
        // resets the timer.
        if (dtvip > SecToVipPack && !GameInput.IsDown() && MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.isTutorialCompleted && !MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.VipBundle && !MonoBehaviourSingleton<UIManager>.Instance.InAppVipPackPopupUI.activeSelf)
        {
            vipCount++;
            dtvip = 0;
            // The first two showings offer the regular bundle; the third and later ones offer the
            // promo bundle.
            if (vipCount > 2)
            {
                MonoBehaviourSingleton<UIManager>.Instance.ShowInAppVipPackPopup(IAPurchase.IAP_TYPE.IAP_VIPBUNDLE_PROMO_1);
            }
            else
            {
                MonoBehaviourSingleton<UIManager>.Instance.ShowInAppVipPackPopup(IAPurchase.IAP_TYPE.IAP_VIPBUNDLE);
            }
        }
    }
    void Update()
    {
        dtvip += Time.deltaTime;
        DateTime adButtonShowTime = ASingleton<AdsManager>.Instance.LastRewardAds.AddSeconds(SecButtonAds);
        if (adButtonShowTime.CompareTo(DateTime.Now) < 0)
        {
            // Past the cooldown, the button stays hidden while both a current car and a selected
            // unit exist.
            if (MonoBehaviourSingleton<GameLogic>.Instance.currentCar != null && MonoBehaviourSingleton<GameLogic>.Instance.carBrinenex.selectedUnit != null)
            {
                MonoBehaviourSingleton<UIManager>.Instance.PromotionUI.SetActive(false);
            }
            else
            {
                MonoBehaviourSingleton<UIManager>.Instance.PromotionUI.SetActive(MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.isTutorialCompleted && isVisible);
            }
        }
        else
        {
            MonoBehaviourSingleton<UIManager>.Instance.PromotionUI.SetActive(false);
        }

    }

}
