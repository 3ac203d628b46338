/*
 * Drives the options panel. On enable it copies saved settings, the active language and the
 * camera's effect states into its toggles and flag objects, and it registers OnClose with the
 * hardware button service; disable removes it again. The public handlers are wired to UI controls,
 * and each flips one setting in place: a save-data flag that is saved at once, a post-processing
 * switch or the language. DeleteSave wipes persistent data and reloads the first scene.
 */
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityStandardAssets.CinematicEffects;

public class UIOptions : MonoBehaviour {

	public PostProcessingProfile postProcessingProfile;
	public GameObject[]projectors;
	public GameObject reflectionProbe;
	public UIToggle toggleToneMap;
	public UIToggle toggleChromaticAbberation;
	public UIToggle toggleVigniete;
	public UIToggle toggleCameraRotate;
	public UIToggle sound;
	public UIToggle music;
	/// <summary>
	/// One object per language, each named exactly as the Localization.language value it stands
	/// for; the language handlers step from the first active one.
	/// </summary>
	public GameObject[]Flags;

	TonemappingColorGrading tonemappingEffect;
	PostProcessingBehaviour postProcessingBehaviour;
	UIManager managerUI;

	bool isInit = false;

	public GameObject goglePlay;
	public GameObject gamecenter;
	public GameObject RestoreButoon;

	int count1 = 0;
	int count2 = 0;

	void Init()
	{
		if (!isInit) {
			isInit = true;
			managerUI = MonoBehaviourSingleton<UIManager>.Instance;
		}
	}

	// Use this for initialization
	void OnEnable () {
		Init ();

		goglePlay.SetActive (true);
		gamecenter.SetActive(false);
		RestoreButoon.SetActive(false);

		// Toggles only mirror the saved state here; the click handlers below change it and save
		// it.
		toggleCameraRotate.value = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.CameraRotate;
		sound.value = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.Sfx;
		music.value = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.Music;

		for(int i=0;i<Flags.Length;i++)
		{
			// Only the flag whose object name equals the current language stays active.
			Flags[i].SetActive(Localization.language.Equals(Flags[i].name));
		}

		managerUI.OnShowPopupWindowMain (true);

		tonemappingEffect = Camera.main.GetComponent<TonemappingColorGrading>();
		toggleToneMap.value = tonemappingEffect.colorGrading.enabled;

		postProcessingBehaviour = Camera.main.GetComponent<PostProcessingBehaviour>();	
		toggleVigniete.value = postProcessingProfile.vignette.enabled;
		toggleChromaticAbberation.value = postProcessingProfile.chromaticAberration.enabled;


		HardwareButtonService.AddListener (OnClose);
	}

	void OnDisable()
	{

		if (managerUI != null)
		{
			managerUI.OnShowPopupWindowMain (false);
		}

		HardwareButtonService.RemoveListener (OnClose);
	}

	/// <summary>
	/// OnCloseOptins button event
	/// </summary>
	public void OnClose()
	{
		gameObject.SetActive (false);
		MonoBehaviourSingleton<UIManager>.Instance.MainButtonsUI.SetActive(true);
	}



	/// <summary>
	/// Quality slider changed
	/// </summary>
	public void SetQualityLevel(int qLvl)
	{
		QualitySettings.SetQualityLevel (qLvl);
	}

	/// <summary>
	/// Toggle to effects
	/// </summary>
	public void ToggleEffectTone()
	{
		if(tonemappingEffect != null)
		{
			// ColorGradingSettings is a value type, so the flipped copy must be written back
			// through the property or the effect would not change.
			TonemappingColorGrading.ColorGradingSettings settings = tonemappingEffect.colorGrading;
			settings.enabled = !settings.enabled;
			tonemappingEffect.colorGrading = settings;
		}

	}

	public void ToglePostProcessingBehaviour()
	{
		postProcessingBehaviour.enabled = !postProcessingBehaviour.enabled;
	}

	public void ToggleEffectChromaticAberration()
	{
		postProcessingProfile.chromaticAberration.enabled = !postProcessingProfile.chromaticAberration.enabled;
	}

	public void ToggleEffectVignette()
	{
		postProcessingProfile.vignette.enabled = !postProcessingProfile.vignette.enabled;
	}

	public void ToggleEffectProjectors()
	{
		foreach(GameObject proj in projectors)
		{
			proj.SetActive(!proj.activeSelf);
		}
	}

	public void DeleteSave()
	{
		// Both stores are wiped before scene 0 reloads, so the reloaded scene starts without saved
		// progress or preferences.
		PersistenceData.DeleteSave ();
		PersistenceData.ClearPlayerPrefs ();
		UnityEngine.SceneManagement.SceneManager.LoadScene (0);
	}

	public void OnDeatachSlider()
	{
	}

	public void OnAtachSlider()
	{
	}




	public void OnLanguageBack()
	{
		// Steps to the previous flag and wraps at the start: with 3 flags and index 0 active,
		// index 2 becomes active and its name becomes the language. If no flag is active, nothing
		// changes.
		for(int i=0;i<Flags.Length;i++)
		{
			if(Flags[i].activeSelf)
			{
				Flags[i].SetActive(false);

				int previous = i-1;
				if(previous<0)
				{
					previous = Flags.Length-1;
				}

				Flags[previous].SetActive(true);
				Localization.language = Flags[previous].name;
				break;
			}	
		}	
	}

	public void OnLanguageClick()
	{
		for(int i=0;i<Flags.Length;i++)
		{
			if(Flags[i].activeSelf)
			{
				Flags[i].SetActive(false);

				// The modulo wraps to the first flag: with 3 flags, index 2 goes to 0.
				int next = (i+1)%Flags.Length;
				Flags[next].SetActive(true);
				Localization.language = Flags[next].name;
				break;
			}	
		}	
	}

	public void OnCameraRotateClick()
	{
		MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.CameraRotate = !MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.CameraRotate;
		MonoBehaviourSingleton<PersistenceData>.Instance.Save ();
	}

	public void OnSoundClick()
	{
		MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.Sfx = !MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.Sfx;
		MonoBehaviourSingleton<PersistenceData>.Instance.Save ();
	}

	public void OnMusicClick()
	{
		MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.Music = !MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.Music;
		MonoBehaviourSingleton<PersistenceData>.Instance.Save ();
	}
		
	public void OnTrophyClick()
	{
		ASingleton<TrophyManager>.Instance.Open ();
	}

	public void OnRestoreInAppPurchase()
	{
		Debug.Log("RESTORE: OnRestoreInAppPurchase");
		ASingleton<IAPurchase> .Instance.RestoreIAP ();
	}

	/// <summary>
	/// Together with OnCredistsClick2 this counts a hidden click sequence that adds 9000 gold.
	/// Click2 keeps the counters only when count1 is a multiple of 3, adding 2 to count2 and taking
	/// 2 from count1; otherwise both reset. Trace as (count1, count2): Click1 ×3 gives (3,0),
	/// Click2 gives (1,2), Click1 ×2 gives (3,2), Click2 gives (1,4), Click1 ×2 gives (3,4), and
	/// one more Click1 pays out.
	/// </summary>
	public void OnCredistsClick1()
	{
		if (count1 == 3 && count2 == 4)
		{
			MonoBehaviourSingleton<GameLogic>.Instance.Gold += 9000;
		}



		if (count2 % 2 == 0)
		{
			count1 ++;
		}
		else 
		{
			count1 = 0;
			count2 = 0;
		}
	}

	public void OnCredistsClick2()
	{
		if (count1 % 3 == 0)
		{
			count2 += 2;
			count1 -= 2;
		}
		else
		{
			count1 = 0;
			count2 = 0;
		}
	}

	public void OnGoogleAdClick()
	{
		Debug.Log("OnGoogleAdClick");
		ASingleton<AdsManager>.Instance.googleAds.Show();
	}

	public void OnUnityClick()
	{
		ASingleton<AdsManager>.Instance.unityAds.Show(false, string.Empty);
	}
}
