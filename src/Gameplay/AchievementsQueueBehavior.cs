/*
 * Shows achievement messages one at a time in a sliding label. Messages raised through
 * AchievementsService.OnAchievementEvent are queued. A single coroutine slides the label up, holds
 * it, slides it back down and then starts the next queued message. achievementCoroutine doubles as
 * the busy flag, so a new message starts a coroutine only when none is running. The component
 * switches itself off when the session is not a valid play.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
	/// <summary>
	/// Class that implements a queue of achievements. Showing multiple achievements, with some time for each to inform the user.
	/// </summary>
	public class AchievementsQueueBehavior : MonoBehaviour
	{
		[SerializeField]
		private TMP_Text text;

		/// <summary>
		/// Messages wait here while another is on screen. The queue is kept across disabling, so
		/// OnEnable resumes with whatever is left.
		/// </summary>
		private Queue<string> achievementsToDisplay = new Queue<string>();

		private Coroutine achievementCoroutine;

		private RectTransform cachedRectTransform;
		private float initialPositionY;
		private float finalPositionY;

		private const float ShowVelocity = 0.7f;
		private const float TimeToShow = 4;

		private void Awake()
		{
			cachedRectTransform = GetComponent<RectTransform>();
			// The label rises from y = 0 to 98% of its own height; e.g. a label 50 units tall
			// stops at 49.
			finalPositionY = cachedRectTransform.rect.height * 0.98f;
			initialPositionY = 0;
		}

		private void OnEnable()
		{
			if (!GameSessionConfiguration.IsValidPlay)
			{
				gameObject.SetActive(false);
			}
			else
			{
				AchievementsService.OnAchievementEvent += OnAchievement;
				if (achievementCoroutine == null)
					ProcessNextAchievement();
			}
		}

		private void OnDisable()
		{
			AchievementsService.OnAchievementEvent -= OnAchievement;
			// Disabling stops the running coroutine, so clear its handle and hide the label again.
			achievementCoroutine = null;
			cachedRectTransform.anchoredPosition = new Vector2(cachedRectTransform.anchoredPosition.x, initialPositionY);
		}

		private void OnAchievement(string description)
		{
			achievementsToDisplay.Enqueue(description);
			if (achievementCoroutine == null)
				ProcessNextAchievement();
		}

		private void ProcessNextAchievement()
		{
			if (achievementsToDisplay.Count <= 0)
				return;
			// Dequeuing before the coroutine starts ensures each message is shown only once.
			achievementCoroutine = StartCoroutine(DisplauAchievementEnumerator(achievementsToDisplay.Dequeue()));
		}

		private IEnumerator DisplauAchievementEnumerator(string description)
		{
			string soundName = "SE9";
			// ToLower makes the match case-insensitive, so unlock messages from
			// AchievementsService such as "Mania Unlocked" get the other sound.
			if (description.ToLower().Contains("unlocked"))
			{
				soundName = "SE8";
			}
			AudioEffect.PlaySound(soundName);

			text.SetText(description);

			while (cachedRectTransform.anchoredPosition.y < finalPositionY)
			{
				// The label moves only while a session exists and is not paused; otherwise the
				// loop just waits a frame and the label stays where it is.
				if (GameSessionBehavior.Instance != null && !GameSessionBehavior.Instance.IsGamePaused)
				{
					cachedRectTransform.Translate(new Vector3(0, ShowVelocity * Time.deltaTime, 0));
				}

				yield return null;
			}

			yield return new WaitForSeconds(TimeToShow);

			while (cachedRectTransform.anchoredPosition.y > initialPositionY)
			{
				if (GameSessionBehavior.Instance != null && !GameSessionBehavior.Instance.IsGamePaused)
				{
					cachedRectTransform.Translate(new Vector3(0, -ShowVelocity * Time.deltaTime, 0));
				}

				yield return null;
			}

			// The handle is cleared before ProcessNextAchievement, so OnAchievement can start a
			// new coroutine once the queue has run empty.
			achievementCoroutine = null;

			ProcessNextAchievement();
		}


	}
}
