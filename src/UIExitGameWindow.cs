/*
 * Shows a quit confirmation when the back button is pressed and no other listener is registered.
 * Start subscribes Open to that "empty" back event once. Open then registers Close as a back
 * listener, so a second back press dismisses the window.
 */
using UnityEngine;

public class UIExitGameWindow : MonoBehaviour
{
	public GameObject containerWindow;

	/// <summary>
	/// Guards against subscribing Open more than once if SetExitGameWindow is called again.
	/// </summary>
	private bool init;

	private void Start()
	{
		SetExitGameWindow();
	}

	public void SetExitGameWindow()
	{
		if (!init)
		{
			init = true;
			containerWindow.SetActive(false);
			ASingleton<HardwareButtonService>.Instance.OnBackWhileEmptyListeners += Open;
		}
	}

	private void OnDestroy()
	{
		ASingleton<HardwareButtonService>.Instance.OnBackWhileEmptyListeners -= Open;
	}

	public void OnClickYes()
	{
		QuitApplication();
	}

	public void OnClickNo()
	{
        Close();
	}

	public void Open()
	{
		containerWindow.SetActive(true);
        // While the window is open, back closes it instead of reopening it.
        HardwareButtonService.AddListener(Close);
	}

	public void Close()
	{
		containerWindow.SetActive(false);
        HardwareButtonService.RemoveListener(Close);
    }

	public bool IsOpen()
	{
		// Both the window container and this object must be active to count as open.
		return containerWindow.activeSelf && base.gameObject.activeSelf;
	}

	private void QuitApplication()
	{
		Debug.Log("QuitApplication");
		Application.Quit();
	}
}
