/*
 * Trophy window that, on its first enable, clones TrophyPrefab 19 times beside the prefab and
 * gives the clones car ids 1 to 19. While shown, it keeps UIManager told of the open popup and
 * listens for the back button.
 */
using UnityEngine;


public class UITrophy : MonoBehaviour
{	
	private UIManager managerUI;
    private bool isInit = false;

    public GameObject TrophyPrefab;

    private void Init()
    {
        if (!isInit)
        {
            isInit = true;
            managerUI = MonoBehaviourSingleton<UIManager>.Instance;
                for (int i = 1; i <= 19; i++)
                {
                    // Each copy is added under the prefab's parent, so it sits beside the prefab
                    // in the same layout.
                    UITrophyCarElement carElement = NGUITools.AddChild(TrophyPrefab.transform.parent.gameObject, TrophyPrefab).GetComponent<UITrophyCarElement>();
                    carElement.SetCarId(i);
                }
        }
    }

	void OnEnable()
	{
        Init();
        HardwareButtonService.AddListener(OnClose);
		managerUI.OnShowPopupWindowMain(true);
	}
	
	public void OnClose()
	{
		MonoBehaviourSingleton<UIManager>.Instance.LoadingScreen.SetEnabled(OnCloseExecute);
	}
	
	private void OnCloseExecute()
	{
		gameObject.SetActive(false);
	}
	
	void OnDisable()
	{
        HardwareButtonService.RemoveListener(OnClose);
		if (managerUI != null) 
		managerUI.OnShowPopupWindowMain(false);
	}
}
