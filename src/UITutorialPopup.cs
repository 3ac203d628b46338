/*
 * Runs one tutorial step as a popup. Each enable locks its OK button and can log the step to
 * FlurryLogic. It then slides a character in and fades the text in, and unlocks the button when
 * the fade ends. On the first unlocked tap it forwards the click to a linked action button, can
 * select a car unit and can invoke a callback. Then it plays its tweens in reverse and destroys
 * its own GameObject. SetActionButton and OnEnable lay the OK button over the action button, so a
 * tap on the highlighted control reaches this popup first.
 */
using UnityEngine;

public class UITutorialPopup : MonoBehaviour {

	/// <summary>
	/// If LogFlurryStep is set, OnEnable sends FlurryDescription and FlurryStep to FlurryLogic.
	/// </summary>
	[Header("Flurry")]
	public bool LogFlurryStep;
	public string FlurryDescription;
	public int FlurryStep;

	[Header("Local values")]
	public GameObject Person;
	/// <summary>
	/// showPersonOnStart moves Person to its tween's start point and brings it in, and
	/// hidePersonOnExit sends it back there on exit. instantShowHide makes both moves jump instead
	/// of tween.
	/// </summary>
	public bool showPersonOnStart;
	public bool hidePersonOnExit;
	public bool instantShowHide;

	[Header("Show Condition")]
	public GameObject ShowCondidion;
	private UIButton OKButton;
	

	private TweenAlpha textAlpha;
	private TweenTransform personTransform;


	/// <summary>
	/// True while the intro tween is still running, and again from the first tap on; OnClickAction
	/// returns early while it is set.
	/// </summary>
	private bool lockButton;

	[Header("After Click Actions")]
	public bool LockButtonOnClick;
	public UIButton actionButton;
	public UnitBrinenex actionPart;
	/// <summary>
	/// Invoked after the action button's handlers and the unit selection, before the exit fade
	/// begins.
	/// </summary>
	public System.Action ClickAction;

	/// <summary>
	/// Unity runs Awake before the first OnEnable. The text therefore starts at alpha 0 with its
	/// tween disabled, and only OnEnable starts it.
	/// </summary>
	void Awake () {
		textAlpha = GetComponentInChildren<TweenAlpha>(true);
		if (Person != null) {
			personTransform = Person.GetComponentInChildren<TweenTransform>(true);
		}

		OKButton = GetComponentInChildren<UIButton> (true);
		if(OKButton!=null)
		{
			// Set replaces any handlers already on the OK button, so OnClickAction is the only one
			// that runs on a tap.
			EventDelegate.Set (OKButton.onClick, OnClickAction);
		}
			if (textAlpha != null) {
				textAlpha.gameObject.GetComponent<UIWidget> ().alpha = 0;
				textAlpha.enabled = false;
			}
	if (personTransform != null && personTransform.from != null && showPersonOnStart) {
			Person.transform.position = personTransform.from.position;
	}
	}

	/// <summary>
	/// Resets the action button's collider and visual state, then moves the OK button to the action
	/// button's position and gives it the same widget size.
	/// </summary>
	public void SetActionButton(UIButton actButton)
	{
		this.actionButton=actButton;
		if(this.actionButton!=null)
		{
			this.actionButton.enabled = false;//incjalizacja obszaru wyklikiwania
			var box=this.actionButton.GetComponent<BoxCollider2D>();
			if(box!=null)
			{
				box.enabled=true;
			}
			this.actionButton.SetState(UIButtonColor.State.Normal,true);

			this.actionButton.enabled = true;

			if(OKButton!=null)
			{
				this.OKButton.transform.position = this.actionButton.transform.position;
				this.OKButton.GetComponent<UIWidget>().width = this.actionButton.GetComponent<UIWidget>().width;
				this.OKButton.GetComponent<UIWidget>().height = this.actionButton.GetComponent<UIWidget>().height;
			}
		
		}
		

	}

	void OnEnable()
	{
		// The flag stays set until OnTweenActionEnd runs at the end of the text fade-in, so early
		// taps are ignored.
		lockButton = true;

		if(LogFlurryStep)
		{
			FlurryLogic.Instance.LogTutorialStep(FlurryDescription, FlurryStep);
		}

		// This branch reads personTransform.from/to and textAlpha without null checks, so Person
		// needs a TweenTransform and the popup needs a TweenAlpha here.
		if (Person != null && showPersonOnStart) {//postac na pasku

				Person.transform.position = personTransform.from.position;
				Person.SetActive (true);
				if(instantShowHide){
						Person.transform.position = personTransform.to.position;

					textAlpha.enabled = true;
					textAlpha.AddOnFinished(OnTweenActionEnd);
					textAlpha.PlayForward();
				}
				else
				{
				personTransform.PlayForward ();
				textAlpha.AddOnFinished(OnTweenActionEnd);
				// Chain: the person slide finishes, then the text fades in, and its finish handler
				// unlocks the button.
				personTransform.SetOnFinished (textAlpha.PlayForward);
				}

		} else if (textAlpha != null) {
			textAlpha.enabled = true;
			textAlpha.AddOnFinished(OnTweenActionEnd);
			textAlpha.PlayForward();
		}
		else
		{
			// With no text tween to wait for, the button unlocks at once.
			OnTweenActionEnd();
		}

		if(actionButton!=null)
		{
			this.actionButton.enabled = false;//incjalizacja obszaru wyklikiwania
			var box=this.actionButton.GetComponent<BoxCollider2D>();
			if(box!=null)
			{
				box.enabled=true;
			}
			this.actionButton.SetState(UIButtonColor.State.Normal,true);
			
			this.actionButton.enabled = true;
			
			if(OKButton!=null)
			{
				this.OKButton.transform.position = this.actionButton.transform.position;
				this.OKButton.GetComponent<UIWidget>().width = this.actionButton.GetComponent<UIWidget>().width;
				this.OKButton.GetComponent<UIWidget>().height = this.actionButton.GetComponent<UIWidget>().height;
			}
			
		}

	}

	void OnTweenActionEnd()
	{
		lockButton = false;
	}
	
	public void OnClickAction()
	{
		if(lockButton)
		{
			return;
		}
		// Taps during the exit fade are ignored, so the actions below run once.
		lockButton = true;

		if(actionButton!=null)
		{
			EventDelegate.Execute(actionButton.onClick);
			// Deactivates the object, disables the collider and component, marks it Disabled, then
			// reactivates it. The button stays visible but can no longer be clicked.
			if(actionButton.gameObject.activeSelf && LockButtonOnClick)
			{

				actionButton.gameObject.SetActive(false);
				var box=actionButton.GetComponent<BoxCollider2D>();
				if(box!=null)
				{
					box.enabled=false;
				}
				actionButton.SetState(UIButtonColor.State.Disabled,true);
				actionButton.enabled = false;

				actionButton.gameObject.SetActive(true);
			}
		}

		if(actionPart != null)
		{
			GameLogic.Instance.carBrinenex.SelectUnit(actionPart);
		}
		if (ClickAction != null) 
		{
			ClickAction();
		}

		// SetOnFinished replaces the fade-in handler, so the reverse fade leads to destruction and
		// never unlocks the button. The instant path snaps the person back, then fades the text.
		// The tweened path fades the text, then slides the person back, then destroys.
		if (textAlpha != null) {

			
			if (personTransform != null && hidePersonOnExit) {

				if(instantShowHide){
					Person.transform.position = personTransform.from.position;
					textAlpha.SetOnFinished(OnDestroy);}
				else
				{
					textAlpha.SetOnFinished (personTransform.PlayReverse);
					personTransform.SetOnFinished (OnDestroy);
				}
			} else {
				textAlpha.SetOnFinished (OnDestroy);
			}
			textAlpha.PlayReverse ();
		} else {

			OnDestroy();
		}

	}


	/// <summary>
	/// Used as the final tween callback. It removes the whole popup object.
	/// </summary>
	public void OnDestroy()
	{
		Destroy (gameObject);
	}
}
