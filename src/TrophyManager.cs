/*
 * Grants in-game trophies in up to three steps based on saved progress. Once the player has opted
 * in, it also connects to the platform game service and reports achievements. The GP_LOGIN
 * preference holds that opt-in: Initialize stops while the key is missing or 0, and Open sets it
 * to 1 before connecting and showing the achievements screen.
 */
using UnityEngine;
using SA.Common.Pattern;

public class TrophyManager : ASingleton<TrophyManager>
{
	bool wasInit;

	public void Initialize()
	{
		if(PlayerPrefs.HasKey("GP_LOGIN"))
		{
			if(PlayerPrefs.GetInt("GP_LOGIN") == 0)
			{
				return;
			}
		}
		else
		{
			// On first launch the key is created as 0 and no connection is made, so the service
			// connects only after the player opens achievements.
			PlayerPrefs.SetInt("GP_LOGIN", 0);
			return;
		}


		Singleton<UM_GameServiceManager>.Instance.Connect();
		UM_GameServiceManager.OnPlayerConnected += OnPlayerConnected;
		UM_GameServiceManager.OnPlayerDisconnected += OnPlayerDisconnected;
		// Covers a connection that was already made before the handlers were attached.
		if(Singleton<UM_GameServiceManager>.Instance.ConnectionSate == UM_ConnectionState.CONNECTED)
		{
			OnPlayerConnected();
		}
		wasInit = true;
	}


	protected override void Awake()
	{
		base.Awake();
		Initialize();
	}


	public void OnTrophy(TrophyType trophyType)
	{
		int trophyInt = (int)trophyType;
		// The platform achievement, named after the enum value, is unlocked whenever progress
		// reaches the step-2 threshold, whatever in-game step has been granted.
		if(MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.trophyList[trophyInt] >= GameLogic.GameLogicManager.trophyValues[trophyInt].step2Value)
		{
			Singleton<UM_GameServiceManager>.Instance.UnlockAchievement(trophyType.ToString());
		}

		// trophyAchieved holds the steps already granted, 0 to 3, and each call advances at most
		// one step. Progress past step 2 with none granted awards step 1 now and step 2 on a later
		// call.
		switch (MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.trophyAchieved[trophyInt])
		{
		case 0:
			if(MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.trophyList[trophyInt] >= GameLogic.GameLogicManager.trophyValues[trophyInt].step1Value )
			{
				MonoBehaviourSingleton<UIManager>.Instance.trophyElementPopup.SetTrophyType(trophyType , 1);
				MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.trophyAchieved[trophyInt] = 1;
	
				MonoBehaviourSingleton<GameLogic>.Instance.Gold += GameLogic.GameLogicManager.trophyValues[trophyInt].step1Reward;
			}
			break;
		case 1:
			
			if(MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.trophyList[trophyInt] >= GameLogic.GameLogicManager.trophyValues[trophyInt].step2Value)
			{
				MonoBehaviourSingleton<UIManager>.Instance.trophyElementPopup.SetTrophyType( trophyType , 2);
				MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.trophyAchieved[trophyInt] = 2;
				MonoBehaviourSingleton<GameLogic>.Instance.Gold += GameLogic.GameLogicManager.trophyValues[trophyInt].step2Reward;

			}
			break;
		case 2:
			if(MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.trophyList[trophyInt] >= GameLogic.GameLogicManager.trophyValues[trophyInt].step3Value)
			{
				MonoBehaviourSingleton<UIManager>.Instance.trophyElementPopup.SetTrophyType(trophyType, 3);
				MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.trophyAchieved[trophyInt] = 3;
				MonoBehaviourSingleton<GameLogic>.Instance.Gold += GameLogic.GameLogicManager.trophyValues[trophyInt].step3Reward;

			}
			break;
		default:
			break;
		}
	}

	void OnPlayerConnected()
	{
	}
	
	void OnPlayerDisconnected()
	{
	}


	public void ResetAll()
	{
		GameCenterManager.ResetAchievements();
	}


	public void Open()
	{
		if(PlayerPrefs.HasKey("GP_LOGIN"))
		{
			if(PlayerPrefs.GetInt("GP_LOGIN") == 0)
			{
				PlayerPrefs.SetInt("GP_LOGIN", 1);
				Initialize();
			}
		}
		Singleton<UM_GameServiceManager>.Instance.ShowAchievementsUI();
	}

}
