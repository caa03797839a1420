/*
 * Registers itself globally and turns research mead quality, range distance and gym equipment type
 * into happiness values, reading curves, multipliers and thresholds from data.
 */
using UnityEngine;

public class LevelHappiness : MonoBehaviour
{
	public LevelHappinessData data;

	private void Awake()
	{
		Global.levelHappiness = this;
	}

	/// <summary>
	/// Compares mead quality with the curve's norm for the current year. Quality 12 against a norm
	/// of 10 with multiplier 5 gives 10, capped at 100; below the norm the negative multiplier
	/// applies, capped at -100.
	/// </summary>
	public float GetBarHappiness()
	{
		float ret = 0;
		float meadNorm = data.meadCurve.Evaluate(Global.date.ReturnTimeInYears());
		if (Global.research.meadQuality >= meadNorm)
		{
			ret = (Global.research.meadQuality - meadNorm) * data.meadPositiveMultiplier;
			ret = Mathf.Clamp(ret, 0f, 100f);
		}
		else if (Global.research.meadQuality <= meadNorm)
		{
			ret = (Global.research.meadQuality - meadNorm) * data.meadNegativeMultiplier;
			ret = Mathf.Clamp(ret, -100f, 0f);
		}
		return ret;
	}

	public int GetBarResponseForHistory()
	{
		int ret = 0;
		float meadNorm = data.meadCurve.Evaluate(Global.date.ReturnTimeInYears());
		float meadDiff = Global.research.meadQuality - meadNorm;
		if (meadDiff >= 0)
		{
			ret = 2;
			if (meadDiff > 5f)
			{
				ret = 3;
			}
		}
		else if (meadDiff < 0)
		{
			ret = 1;
			if (meadDiff < -5f)
			{
				ret = 0;
			}
		}

		return ret;
	}

	/// <summary>
	/// Counts thresholds reached in order, stopping at the first one missed. With thresholds 5, 10,
	/// 20, distance 12 gives 2, and distance 25 gives 3, which is clamped to 2.
	/// </summary>
	public int GetRangeResponseForHistory(float _dist)
	{
		int ret = 0;
		for (int i = 0; i < data.rangeDistanceHappiness.Length; i++)
		{
			if (_dist >= data.rangeDistanceHappiness[i])
			{
				ret = i + 1;
			}
			else if (_dist < data.rangeDistanceHappiness[i])
			{
				break;
			}
		}
		ret = Mathf.Clamp(ret, 0, data.rangeDistanceHappiness.Length - 1);
		return ret;
	}

	public float GetGymResponseForHistory(int _type)
	{
		float ret = data.gymDummyHappiness;
		if (_type == 1)
		{
			ret = data.gymBenchHappiness;
		}
		if (_type == 2)
		{
			ret = data.gymMatHappiness;
		}
		return ret;
	}
}
