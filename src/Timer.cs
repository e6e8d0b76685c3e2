using UnityEngine;
using System.Text;

/// <summary>
/// Countable time object
/// </summary>
public class Timer : MonoBehaviour {

	/// <summary>
	/// Delegate to time-over callback
	/// </summary>
	public delegate void TimeIsOverHandler();



	/// <summary>
	/// Called when the time is over.
	/// </summary>
	private event TimeIsOverHandler TimeIsOver;
	


	/// <summary>
	/// If set to <c>true</c> then the timer is currently counting down.
	/// </summary>
	private bool ticking = false;

	/// <summary>
	/// If set to <c>true</c> then the timer has already been initilized.
	/// </summary>
	private bool initialized = false;

	/// <summary>
	/// The time value in seconds when counting down should start.
	/// </summary>
	private float initialTime;

	/// <summary>
	/// The current time value in seconds.
	/// </summary>
	private float currentTime;

	/// <summary>
	/// The current number of minutes to print.
	/// </summary>
	private int minutes;

	/// <summary>
	/// The current number of seconds to print.
	/// </summary>
	private int seconds;

	/// <summary>
	/// Last number of seconds to print, used to update last printed value.
	/// </summary>
	private int lastSeconds;

	/// <summary>
	/// String builder to create the text representing the time
	/// </summary>
	private StringBuilder sb = new StringBuilder(string.Empty);
	


	/// <summary>
	/// Gets a value indicating whether this instance is currently ticking.
	/// </summary>
	/// <value><c>true</c> if this instance is ticking; otherwise, <c>false</c>.</value>
	public bool IsTicking
	{
		get
		{
			return ticking;
		}
		private set
		{
			// Empty
		}
	}

	/// <summary>
	/// Gets a value indicating whether this instance is initialized.
	/// </summary>
	/// <value><c>true</c> if this instance is initialized; otherwise, <c>false</c>.</value>
	public bool IsInitialized
	{
		get
		{
			return initialized;
		}
		private set
		{
			// Empty
		}
	}

	/// <summary>
	/// Update function
	/// </summary>
	void Update()
	{
		if (initialized && ticking)
		{
			currentTime -= Time.deltaTime;

			if (currentTime <= 0.0f)
			{
				OnTimeOver();
			}
		}
	}
	


	/// <summary>
	/// Initializes the timer
	/// </summary>
	/// <param name="initialTime">Initial time.</param>
	/// <param name="start">If set to <c>true</c> the timer will start automatically.</param>
	/// <param name="callback">Callback to call when the timer has ended.</param>
	public void Initialize(float initialTime, bool start, TimeIsOverHandler callback)
	{
		// The stored reset value is clamped to between 1 ms and 100 hours, but the first countdown
		// starts from the unclamped argument.
		this.initialTime = Mathf.Clamp(initialTime, 0.001f, 360000.0f);
		currentTime = initialTime;
		// Callbacks are added, not replaced; each Initialize or Reset adds one more, and all are
		// cleared after the time runs out.
		TimeIsOver += callback;
		initialized = true;
		// A forced update fills minutes and seconds before the first text is built even while not
		// ticking.
		UpdateMinutesAndSeconds(true);
		this.sb = new StringBuilder(string.Format("{0:0}:{1:00}", minutes, seconds));

		if (start)
			StartTicking();
	}



	/// <summary>
	/// Returns timer value in text form
	/// </summary>
	/// <returns>Timer text</returns>
	public override string ToString()
	{
		UpdateMinutesAndSeconds();

		// The text is rebuilt only when the shown second changes, so per-frame calls reuse the
		// builder's contents.
		if (lastSeconds != seconds)
		{
			this.sb.Remove(0, sb.Length);
			this.sb.AppendFormat("{0:0}:{1:00}", minutes, seconds);
			return sb.ToString();
		}
		else
		{
			return sb.ToString();
		}
	}



	/// <summary>
	/// Resets the time.
	/// </summary>
	/// <param name="stop">If set to <c>true</c> then the timer will also stop.</param>
	/// <param name="callback">Callback to call when the timer has ended.</param>
	public void Reset(bool stop, TimeIsOverHandler callback)
	{
		if (initialized)
		{
			TimeIsOver += callback;
			currentTime = initialTime;
			UpdateMinutesAndSeconds(true);

			if (stop)
			{
				StopTicking();
			}

			sb.Remove(0, sb.Length);
			sb.AppendFormat("{0:0}:{1:00}", minutes, seconds);
		}
	}

	/// <summary>
	/// Starts ticking down the time
	/// </summary>
	public void StartTicking()
	{
		// Ticking needs Initialize to have run.
		if (initialized && currentTime >= 0)
			ticking = true;
	}

	/// <summary>
	/// Stops ticking down the time
	/// </summary>
	public void StopTicking()
	{
		ticking = false;
	}

	/// <summary>
	/// Updates the minutes and seconds text.
	/// </summary>
	/// <param name="manualUpdate">If set to <c>true</c> then the mninues and seconds will always be updated.</param>
	private void UpdateMinutesAndSeconds(bool manualUpdate = false)
	{
		if (ticking || manualUpdate)
		{
			this.lastSeconds = seconds;
			// Seconds round up, so 59.2 s left shows 1:00, not 0:59.
			this.seconds = Mathf.CeilToInt(currentTime % 60.0f);
			
			if (lastSeconds != seconds || manualUpdate)
			{
				this.minutes = Mathf.FloorToInt(currentTime / 60.0f);
				
				// Rounding up can give 60, e.g. 119.5 s: 60 seconds and 1 minute become 2:00.
				if (seconds == 60)
				{
					seconds = 0;
					minutes++;
				}
			}
		}
	}

	/// <summary>
	/// Sets the current values and invokes the time-over callback.
	/// </summary>
	private void OnTimeOver()
	{
		// Time is pinned at zero and the display at 0:00 once it runs out, even if the last frame
		// overshot.
		ticking = false;
		currentTime = 0.0f;
		minutes = 0;
		seconds = 0;

		if (TimeIsOver != null)
		{
			TimeIsOver();
			// Clearing the event after firing means callbacks run once per countdown and must be
			// added again through Reset.
			TimeIsOver = null;
		}
	}
}
