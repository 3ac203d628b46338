/*
 * Handler for the task list button; its click handler is empty.
 */
using UnityEngine;

public class UIMainButtons : MonoBehaviour
{
	public void OnTaskListClick()
	{
	}
}
