/*
 * Runs one numbered tutorial by reading its steps from a csv in Resources and calling
 * ConversationManager methods by name, one step per line. Completion is a bool property on the
 * current user whose name contains the tutorial number. Execute ignores calls while a run is in
 * progress. Tutorials sort by number through CompareTo.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// One line of Resources/Tutorial/Steps_N.csv: call CallBefore, say Speech (Naomi at AvatarX/AvatarY),
/// wait on the IEnumerator WaitFor, then call CallAfter (methods of ConversationManager). Any column may be empty.
/// </summary>
[System.Serializable]
public class TutorialStep
{
	public string CallBefore;
	public string Speech;
	public float AvatarX;
	public float AvatarY;
	public string WaitFor;
	public string CallAfter;
}

public class Tutorial : MonoBehaviour, IComparable
{
	public int TutorialNumber;

	private string m_stepsPath = "Tutorial/Steps_";
	private bool m_isRunning;

	public string PrefsName
	{
		get
		{
			return "ConversationManager.Tutorial" + TutorialNumber;
		}
	}

	public bool IsCompleted
	{
		get
		{
			// A tutorial the user has no property for reads as not completed, because the missing
			// bool defaults to false.
			bool f;
			DatabaseManager.currentUser.GetProperty(PrefsName, out f);
			return f;
		}
		set
		{
			DatabaseManager.currentUser.AddProperty(PrefsName, value);
		}
	}

	public bool IsRunning
	{
		get
		{
			return m_isRunning;
		}
	}

	public int CompareTo(object obj)
	{
		return TutorialNumber.CompareTo(((Tutorial)obj).TutorialNumber);
	}

	public void Execute()
	{
		if(m_isRunning)
		{
			return;
		}
		m_isRunning = true;
		StartCoroutine(RunSteps());
	}

	private IEnumerator RunSteps()
	{
		CSVMap map = new CSVMap(typeof(TutorialStep));
		ArrayList steps = map.loadCsvFromFile(m_stepsPath + TutorialNumber);
		// Drops the object CSVMap builds from the text after the file's last line break.
		steps.RemoveAt(steps.Count - 1);

		foreach(TutorialStep step in steps)
		{
			if(!string.IsNullOrEmpty(step.CallBefore))
			{
				Call(step.CallBefore);
			}
			if(!string.IsNullOrEmpty(step.Speech))
			{
				yield return ConversationManager.InitAvatar(new Vector2(step.AvatarX, step.AvatarY));
				yield return ConversationManager.RunSpeech(step.Speech);
			}
			if(!string.IsNullOrEmpty(step.WaitFor))
			{
				// The named method must return an IEnumerator; the step waits until that routine
				// has finished.
				yield return (IEnumerator)Call(step.WaitFor);
			}
			if(!string.IsNullOrEmpty(step.CallAfter))
			{
				Call(step.CallAfter);
			}
		}
		DatabaseManager.self.UpdateUserStats(); // the save keeps the tutorials' progress
		m_isRunning = false;
	}

	private object Call(string methodName)
	{
		// Finds a public parameterless method of that name and invokes it on
		// ConversationManager.Instance, returning whatever the method returns.
		return typeof(ConversationManager).GetMethod(methodName).Invoke(ConversationManager.Instance, null);
	}
}
