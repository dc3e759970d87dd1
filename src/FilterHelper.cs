/*
 * Smooths angles with a moving average over numberOfSamples values. The list keeps the previous
 * numberOfSamples-1 values. angle() appends the new value, averages the window and drops the
 * oldest value. init fills the history with one value.
 */
using System.Collections.Generic;

public class FilterHelper
{
	const int NUMBER_OF_SAMPLES = 25;

	private int numberOfSamples = NUMBER_OF_SAMPLES;
	List<float> angleArchivedList = new List<float>(new float[NUMBER_OF_SAMPLES - 1]);


	public FilterHelper() { }

	public FilterHelper(float angle)
	{
		init(angle);
	}

	public float angle(float currentAngle)
	{
		angleArchivedList.Add(currentAngle);

		float min = 360f;
		float max = 0f;
		float sum = 0f;
		float sumWithSign = 0f;

		foreach (float k in angleArchivedList)
		{
			min = (k < min ? k : min);
			max = (k > max ? k : max);
			sum += k;
			sumWithSign += (k <= 180 ? k : k - 360);
		}

		sum /= numberOfSamples;
		sumWithSign /= numberOfSamples;

		angleArchivedList.RemoveAt(0);

		// A spread over 300 means the window straddles 0/360. For example, 24 samples of 350 and
		// one of 10 give a signed mean of -9.2, which is returned as 350.8.
		if (max - min > 300)
		{
			return (sumWithSign >= 0 ? sumWithSign : sumWithSign + 360);
		}
		return sum;
	}

	public void init(float angle)
	{
		for (int i = 0; i < angleArchivedList.Count; i++)
		{
			angleArchivedList[i] = angle;
		}
	}

	public void init(float angle, int numberOfSamples)
	{
		this.numberOfSamples = numberOfSamples;
		angleArchivedList = new List<float>(new float[this.numberOfSamples - 1]);
		init(angle);
	}
}
