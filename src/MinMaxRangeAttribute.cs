/*
 * Property attribute holding a lower and an upper float limit, set once in the constructor.
 */
using UnityEngine;

public class MinMaxRangeAttribute : PropertyAttribute
{

	public float minLimit, maxLimit;
	
	public MinMaxRangeAttribute(float minLimit, float maxLimit)
	{
		this.minLimit = minLimit;
		this.maxLimit = maxLimit;
	}
}
