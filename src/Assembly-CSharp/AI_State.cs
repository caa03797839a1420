/*
 * Holds one movement phase per character, defaulting to None.
 */
using UnityEngine;

public class AI_State : MonoBehaviour
{
	public enum State
	{
		None,
		EnteringTavern,
		ExitingTavern,
		FreeRoaming
	}

	public State state;
}
