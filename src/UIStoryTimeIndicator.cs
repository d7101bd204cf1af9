/*
 * Shows the time left in the running stories as a countdown: Start waits for a story to exist and
 * sets the value directly, then each FixedUpdate eases the shown value toward the smallest time
 * left among all story instances.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Linq;
using TDCore;

public class UIStoryTimeIndicator : MonoBehaviour
{
	public Text text;

	[SerializeField]
	float _timeLeft = 300f;

	float TimeLeft
	{
		get
		{
			return _timeLeft;
		}

		set
		{
			_timeLeft = Mathf.Max(0f, value);

			if(text)
			{
				// Whole seconds only; for example 125.7 shows as 2:05, while 45 shows just 45 with
				// no minutes.
				int seconds = Mathf.FloorToInt(_timeLeft);
				int minutes = seconds / 60;
				seconds = seconds % 60;
				text.text = minutes > 0 
					? string.Format("{0}:{1:00}", minutes, seconds) 
					: seconds.ToString();
			}
		}
	}

	protected virtual void Awake ()
	{
		if(text == null)
		{
			text = GetComponentInChildren<Text>();
		}
	}

	protected virtual IEnumerator Start ()
	{
		yield return new WaitWhile (() => StoryController.GetStory () == null);

		StoryController story = StoryController.GetStory();

		TimeLeft = story.Duration - story.StoryTime;
	}

	protected virtual void FixedUpdate ()
	{
		float minTimeLeft = float.MaxValue;

		foreach(StoryController story in StoryController.Instances.Values)
		{
			float timeLeft = story.Duration - story.StoryTime;

			if(timeLeft < minTimeLeft)
			{
				minTimeLeft = timeLeft;
			}
		}

		if(StoryController.Instances.Count > 0)
		{
			// Moves by at most 1.618034 per second, so a large jump in story time is shown
			// gradually rather than at once.
			TimeLeft = Mathf.MoveTowards(TimeLeft, minTimeLeft, Time.deltaTime * 1.618034f);
		}
	}
}
