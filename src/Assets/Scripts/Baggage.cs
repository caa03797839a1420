/*
 * Serializable entry pairing a bag type with a spawning month and probability.
 */
using System;

[Serializable]
public class Baggage
{
	public int spawningMonth;

	public float spawnProbability;

	public BaggageController.bType bagToSpawn;
}
