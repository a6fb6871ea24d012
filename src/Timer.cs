using UnityEngine;
using System;
using CasualUtilities;

/// <summary>
/// Timer for a countdown.
/// </summary>
public class Timer : MonoBehaviour
{
    /// <summary>
    /// Getter for static int Duration.
    /// </summary>
    public static int Duration { get; private set; }

    /// <summary>
    /// Getter for static float ElapsedTime.
    /// </summary>
    public static float ElapsedTime { get; private set; }

    /// <summary>
    /// Getter for static int ElapsedTime as an int.
    /// </summary>
    public static int ElapsedTimeAsInt { get { return Mathf.FloorToInt(ElapsedTime); } }

    /// <summary>
    /// Getter for static float RemainingTime.
    /// </summary>
    public static float RemainingTime { get { return (Duration - ElapsedTime); } }

    /// <summary>
    /// Set only by Stop. It keeps the whole seconds left at that moment, for the score bonus.
    /// </summary>
    public static int RemainingTimeForBonus { get; private set; }

    /// <summary>
    /// Getter for static int RemainingTime as an int.
    /// </summary>
    public static int RemainingTimeAsInt { get { return (Duration - ElapsedTimeAsInt); } }

    /// <summary>
    /// Getter for static bool Running.
    /// </summary>
    public static bool Running { get; private set; }

    /// <summary>
    /// Getter and Setter for static bool Paused.
    /// </summary>
    public static bool Paused { get; set; }

    public static int AdditionalTime
    {
        get { return m_additionalTime; }
        set
        {
            // A change during a running countdown shifts Duration by the difference. When stopped,
            // it applies at the next start.
            int delta = value - m_additionalTime;
            m_additionalTime = value;
            if (Running)
            {
                Duration += delta;
            }
        }
    }

    private static int m_additionalTime = 0;
    private static Action Callback;

    private void Awake()
    {
        Running = false;
        Duration = -1;
        // Timer state is static, so a new instance resets it for the scene.
        m_additionalTime = 0;
    }

    private void FixedUpdate()
    {
        if (!Running || Paused)
            return;

        // Counts fixed steps, so time does not advance while paused or when physics stops.
        ElapsedTime += Time.fixedDeltaTime;
        if (RemainingTime <= 0)
        {
            // The callback runs once, because Running is cleared first.
            Running = false;
            if (Callback != null)
                Callback();
        }
    }

    /// <summary>
    /// Function to start a countdown with a callback for when the timer has expired.
    /// </summary>
    /// <param name="callback">The callback for when the timer has expired.</param>
    public static void StartCountDown(int duration, Action callback)
    {
        // Ignored while a countdown runs; Stop must be called before starting a new one.
        if (Running)
            return;

        Duration = duration + AdditionalTime;
        Callback = callback;
        ElapsedTime = 0;
        Running = true;
        Paused = false;
    }

    /// <summary>
    /// Stops the timer.
    /// Does not trigger the set callback.
    /// </summary>
    public static void Stop()
    {
        Running = false;
        // Taken before Duration is reset, or the value would be based on -1.
        RemainingTimeForBonus = RemainingTimeAsInt;
        Duration = -1;
        ElapsedTime = 0;
    }
}
