/*
 * Detects a hidden gesture of repeated taps in one corner of the screen and then invokes
 * onTriggeredConditions. OnTap counts taps inside the current phase's area and resets on any tap
 * elsewhere. Update must be called every frame with the elapsed time, and it resets progress when
 * a phase's time limits run out. Both share the phase index, tap count and timers, and both pause
 * during the cooldown after a trigger.
 */
using System;
using UnityEngine;

public class TapTriggerCustomConditioner
{
	/// <summary>
	/// timeout limits the time to collect targetCount taps; nextPhaseTimeout limits how long the
	/// next tap may wait once the count is reached.
	/// </summary>
	private struct Phase
	{
		public AreaType area;

		public int targetCount;

		public float timeout;

		public float nextPhaseTimeout;

		public Phase(AreaType areaType, int tapCount, float duration = 1f, float nextTimeout = 1f)
		{
			area = areaType;
			targetCount = tapCount;
			timeout = duration;
			nextPhaseTimeout = nextTimeout;
		}
	}

	private enum AreaType
	{
		botLeft,
		botRight,
		topRight,
		topLeft
	}

	public Action onTriggeredConditions;

	private const float _tapTime = 0.5f;

	private const float _nextPhaseTime = 0.8f;

	private Phase[] phases = new Phase[1]
	{
		new Phase(AreaType.topRight, 6, _tapTime, _nextPhaseTime)
	};

	/// <summary>
	/// After the first trigger these replace phases, so later triggers need three taps with
	/// one-second limits.
	/// </summary>
	private Phase[] phasesAfterFirstSuccess = new Phase[1]
	{
		new Phase(AreaType.topRight, 3)
	};

	private int currentPhase;

	private int currentTaps;

	private float phaseTimer;

	private float nextPhaseTimer;

	private float _cooldownTimer;

	private float _cooldownTimeDuration = 3f;

	public void Update(float dt)
	{
		if (_cooldownTimer > 0f)
		{
			_cooldownTimer -= dt;
			return;
		}
		if (currentTaps > phases[currentPhase].targetCount)
		{
			Reset();
		}
		// Only phases after the first have a time limit for collecting their taps.
		if (currentPhase > 0 && currentTaps < phases[currentPhase].targetCount)
		{
			phaseTimer += dt;
			if (phaseTimer > phases[currentPhase].timeout)
			{
				Reset();
			}
		}
		// Once the count is reached, the next tap must follow within nextPhaseTimeout; in the
		// first set, a seventh tap has 0.8 s after the sixth.
		if (currentTaps == phases[currentPhase].targetCount)
		{
			nextPhaseTimer += dt;
			if (nextPhaseTimer > phases[currentPhase].nextPhaseTimeout)
			{
				Reset();
			}
		}
	}

	private void GoNextPhase()
	{
		currentPhase++;
		if (currentPhase >= phases.Length)
		{
			if (onTriggeredConditions != null)
			{
				onTriggeredConditions();
			}
			phases = phasesAfterFirstSuccess;
			// Taps during the 3-second cooldown do not count: OnTap ignores them.
			_cooldownTimer = _cooldownTimeDuration;
			Reset();
		}
		else
		{
			currentTaps = 0;
			phaseTimer = 0f;
			nextPhaseTimer = 0f;
		}
	}

	private void Reset()
	{
		currentPhase = 0;
		currentTaps = 0;
		phaseTimer = 0f;
		nextPhaseTimer = 0f;
	}

	public void OnTap(Vector3 tapPosition)
	{
		if (_cooldownTimer > 0f)
		{
			return;
		}
		// The gesture completes on the tap after the target count, so six counted taps arm it and
		// a seventh calls GoNextPhase.
		if (currentTaps == phases[currentPhase].targetCount)
		{
			GoNextPhase();
		}
		switch (phases[currentPhase].area)
		{
		case AreaType.botLeft:
			if (tapPosition.x < Screen.width / 3f && tapPosition.y < Screen.height / 3f)
			{
				currentTaps++;
			}
			else
			{
				Reset();
			}
			break;
		case AreaType.botRight:
			if (tapPosition.x > Screen.width - Screen.width / 3f && tapPosition.y < Screen.height / 3f)
			{
				currentTaps++;
			}
			else
			{
				Reset();
			}
			break;
		case AreaType.topRight:
			// Screen coordinates start at the bottom left, so on a 1080x1920 screen this area is x
			// > 720 and y > 1280.
			if (tapPosition.x > Screen.width - Screen.width / 3f && tapPosition.y > Screen.height - Screen.height / 3f)
			{
				currentTaps++;
			}
			else
			{
				Reset();
			}
			break;
		case AreaType.topLeft:
			if (tapPosition.x < Screen.width / 3f && tapPosition.y > Screen.height - Screen.height / 3f)
			{
				currentTaps++;
			}
			else
			{
				Reset();
			}
			break;
		default:
			Reset();
			break;
		}
	}
}
