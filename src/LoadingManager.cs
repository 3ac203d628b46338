/*
 * Picks the UI language while the loading screen is shown, then loads the Main scene after a short
 * delay.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class LoadingManager : MonoBehaviour {

	// Use this for initialization

	void Start()
	{
		LanguageSetup();
		// The coroutine is started by name, so renaming LoadScene stops the scene load without a
		// compile error.
		StartCoroutine("LoadScene");
	}

	void LanguageSetup() {
		string language;
        string previousLanuage = PlayerPrefs.GetString("Language", string.Empty);

        // With no stored choice, a listed system language is used by its enum name, so French
        // becomes "French"; any other, such as Dutch, becomes English.
        if (string.IsNullOrEmpty(previousLanuage)) {
            switch (Application.systemLanguage) {
                case SystemLanguage.French:
                case SystemLanguage.German:
                case SystemLanguage.Russian:
                case SystemLanguage.Spanish:
                case SystemLanguage.Polish:
                case SystemLanguage.Portuguese:
                case SystemLanguage.Japanese:
                case SystemLanguage.ChineseSimplified:
                case SystemLanguage.Italian:
                    previousLanuage = Application.systemLanguage.ToString();
                    Debug.Log("Language start: "+previousLanuage);
                    break;
                default:
                    previousLanuage = "English";
                    break;
            }
		} else {
            // A stored value outside the ten accepted names, for example "Korean", is replaced
            // with English, so Localization always receives an accepted name.
            switch (previousLanuage) {
                case "French":
                case "German":
                case "Russian":
                case "Spanish":
                case "Polish":
                case "Portuguese":
                case "Japanese":
                case "ChineseSimplified":
                case "Italian":
                case "English":
                    Debug.Log("Language: "+previousLanuage);
				break;
			default:
                Debug.Log("Language FIX: "+previousLanuage);
                previousLanuage = "English";
				break;
			}
		}
		language = previousLanuage;
		Localization.language = language;
		// Writing the result back makes the first-launch choice, or the correction, persist for
		// later launches.
		PlayerPrefs.SetString("Language", language);
		Debug.Log("Current Language: " + language);
	}

	IEnumerator LoadScene()
	{

		yield return new WaitForSeconds(0.5f);
		yield return new WaitForEndOfFrame();
		SceneManager.LoadScene("Main");

        yield return null;
	}
}
