/*
 * Holds running totals and lists of hired and fired staff names, registered in Global on Awake.
 * Clear resets all of it to zero or empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class Statistics : MonoBehaviour 
{
	//Stores various statistics
	public int visitors;
	public int expenditure;
	public int income;
	public int staffWage;

	public List<string> staffHired = new List<string>();
	public List<string> staffFired = new List<string>();

	void Awake()
	{
		Global.statistics = this;
	}

	public void Clear()
	{
		visitors = 0;
		expenditure = 0;
		income = 0;
		staffWage = 0;

		staffHired.Clear();
		staffFired.Clear();
	}
}
