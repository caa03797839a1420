/*
 * Keeps the game calendar. TimeCo adds scaled frame time to timeOfMonth, and each time that passes
 * monthDuration it rolls the month and year and runs the month-end chain of scam check, staff
 * draft, report mail, wages and policy payments. ClimateCo runs beside it on the same month length
 * and schedules at most one rain or snow spell per cycle. UpdateDate turns month and timeOfMonth
 * into the calendar texts and time bar.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Date : MonoBehaviour {

	/// <summary>
	/// Seconds of scaled game time per month. Every fraction below is timeOfMonth divided by this.
	/// </summary>
	public float monthDuration = 110f;

	public float timeOfMonth;

	public string[] monthName; // short name
	public string[] fullMonthName; // full name

	/// <summary>
	/// Zero-based, 0 to 11, indexing monthName, fullMonthName and monthDay.
	/// </summary>
	[HideInInspector]
	public int month = 0;

	public int year = 1;

	public Text monthText, yearText;
	public Text mailboxText;
	public Image timeBar;
 
	public Tip _exactDate;

	public Transform sunObj;
	public Light sun;
	public ParticleSystem rainFX, snowFX;
	public CalendarAnimator calendarAnimator;

	public AnimationCurve lightAmount, giLightAmount;

	/// <summary>
	/// Running month count. Example: year 2, month 3 gives 3 + 12 = 15. TimeCo increments it after
	/// each scam check.
	/// </summary>
	public int recordMonth;

	public Material roomLightMat;

	void Awake() 
    {        
		Global.date = this; // Refer after Awake.       
    }

	// Use this for initialization
	void Start () 
	{
		SetInitial();
	}

	public void GameStart ()
	{
		StartTime();
	}

	void LoadGameStart () 
	{		
		timeOfMonth = Global.currentSaveData.timeOfMonth;
		month = Global.currentSaveData.month;
		year = Global.currentSaveData.year;

		recordMonth = month + (year-1)*12;
		// call start time
		StartTime();
	}  

	public int [] monthDay;

	public float ReturnTimeInYears ()
	{
		// Example: year 2, month 6 gives 1 + 0.5 = 1.5, clamped to 0..5.
		float temp = Global.date.year-1 + Global.date.month/12f;
		temp = Mathf.Clamp(temp, 0f, 5f);
		return temp;
	}

	public float ReturnTimeForCurve () // Convert to unit in total month since 0 AD.
	{
		// Example: year 2, month 3 and timeOfMonth 55 of 110 give 12 + 3 + 0.5 = 15.5.
		float temp = (Global.date.year-1)*12f + Global.date.month + (Global.date.timeOfMonth)/Global.date.monthDuration;
		return temp;
	}

	public float ReturnCommencedTime () // Commenced Time
	{
		// The same instant in seconds: 15 * 110 + 55 = 1705.
		float temp = ((Global.date.year-1)*12f + Global.date.month) * Global.date.monthDuration + Global.date.timeOfMonth;
		return temp;
	}

	public float ReturnWageRatio () // for smooth salary calculation
	{
		// Share of the month still ahead. Example: timeOfMonth 55 of 110 gives 0.5.
		return 1 - timeOfMonth/monthDuration;
	}


	public void StartTime() 
	{		
		StartCoroutine("TimeCo");
		StartCoroutine("ClimateCo");
	}

	// MAIN COROUTINE STARTS HERE
	// ----------

	public IEnumerator ClimateCo() 
	{
		int lastRainCount = 0;
		while (true) 
		{
			float rand = Random.Range(0f,100f);
			// Forces rand to 100 for sunToRainProportion cycles in a row, which makes those cycles
			// dry while rainProbability is below 100. It then resets the counter and draws one
			// random cycle. Example with proportion 2: forced, forced, random, repeat.
			if(lastRainCount < Global.currentLevel.sunToRainProportion)
			{
				rand = 100f;
				lastRainCount++;
			}
			else
			if(lastRainCount >= Global.currentLevel.sunToRainProportion)
			{
				lastRainCount = 0;
			}

			if(rand <= Global.currentLevel.rainProbability)
			{		
				float duration = Global.currentLevel.rainDuration + Random.Range(-3f, 3f);
				// Each cycle lasts about monthDuration. Duration is clamped to [12,
				// monthDuration-12], firstDelay lies in [6, monthDuration-duration], and
				// secondDelay takes the rest. Example: with 110 and a duration of 21, a firstDelay
				// of 40 leaves a secondDelay of 49.
				duration = Mathf.Clamp(duration, 12.0f, monthDuration - 12f);
				float firstDelay = Random.Range(6f, monthDuration-duration);
				float secondDelay = monthDuration - duration - firstDelay;
				yield return null;

				yield return new WaitForSeconds(firstDelay);
				Global.track.StartRainSound();

				if(Global.currentLevel.isRain)
				{
					ParticleSystem.EmissionModule em = rainFX.GetComponent<ParticleSystem>().emission;
					em.rateOverTimeMultiplier = Global.currentLevel.rainVariation;
					SyleTor.EnableEmission(rainFX, true); // Rain!
				}
				else
				if(!Global.currentLevel.isRain)
				{
					SyleTor.EnableEmission(snowFX, true); // Snow!
				}

				yield return new WaitForSeconds(duration);
				SyleTor.EnableEmission(rainFX, false);
				SyleTor.EnableEmission(snowFX, false);
				Global.track.EndRainSound();
				
				yield return new WaitForSeconds(secondDelay);

			} 
			else 
			if(rand > Global.currentLevel.rainProbability)
			{
				yield return new WaitForSeconds(monthDuration);
			}
			yield return null;
		} 
	}
	
	public IEnumerator TimeCo() 
	{
		int threeMonth = 0;
		Global.prospectiveStaff.Draft(); // First Draft -> Second Draft when screen is loaded, for faster iteration for Staff
		UpdateDate(); // not enough to InitialReport
		yield return new WaitForSeconds(2f); // wait for all scripts.
		
		if(Global.tutorialController.midTutorial == true)
		{
			while (Global.tutorialController.midTutorial == true)
			{
				yield return null; // TUTORIAL
			}		 
		}
		

		// INITIAL SCAM! 
		Global.scamController.CheckForScam(recordMonth);
		recordMonth ++;

		
		while (true) 
		{			
			timeOfMonth += Time.deltaTime;

			// LIGHT PATCH
			if(Global.currentLevel.haveSun) 
			{
				// Level
				if(Global.worldDetail.overrideDirectionalLight == true)
				{					
					if(Global.options.globalIllumination == 0)
					{
						// When worldDetail overrides the directional light, its curves replace
						// this component's. The GI variants apply when globalIllumination is above
						// 0, and every curve is sampled at the 0..1 month fraction.
						sun.intensity = Global.worldDetail.lightAmount.Evaluate(timeOfMonth/monthDuration);
					}
					else
					if(Global.options.globalIllumination > 0)
					{
						sun.intensity = Global.worldDetail.giLightAmount.Evaluate(timeOfMonth/monthDuration);	
					}
				}
				else
				if(Global.worldDetail.overrideDirectionalLight == false)
				{									
					if(Global.options.globalIllumination == 0)
					{
						sun.intensity = lightAmount.Evaluate(timeOfMonth/monthDuration);
					}
					else
					if(Global.options.globalIllumination > 0)
					{
						sun.intensity = giLightAmount.Evaluate(timeOfMonth/monthDuration);
					}
				}			
			}	
// PATCH ENDS HERE

			UpdateDate();
				
			if (timeOfMonth >= monthDuration) 
			{
				Global.scamController.CheckForScam(recordMonth);
				recordMonth ++;

				// Subtracting keeps the last frame's overshoot, so months average monthDuration.
				timeOfMonth -= monthDuration;
				month += 1;

				Global.prospectiveStaff.Draft();

				Global.thirdParty.ReviewAgentSpawn();

				Mail newMail = new Mail();
				newMail.type = Mail.Type.StatusReport;

				// prevMonth is the month just ended, e.g. 11 when month has just reached 12.
				int prevMonth = month-1;
				if(prevMonth == -1)
				{
					prevMonth = 11;
				}

				newMail.titleString = "Monthly Report - " + fullMonthName[prevMonth];
				// UpdateDate set this earlier in the frame, before the month changed, so the mail
				// carries the last day of the ending month.
				newMail.dateString = _exactDate.tipText;
				newMail.fromString = "Tavern Management";

				yield return null;

				string mainString =  "Total visitors this month: " + Global.statistics.visitors + "\n" +
									"Total monthly income: " + Global.statistics.income + " Gold\n" +
									"Total monthly expenditure: " + Global.statistics.expenditure + " Gold\n" +
									"Total monthly staff wage: " + Global.staff.TotalWage() + " Gold\n";

				if(Global.statistics.staffHired.Count > 0)
				{
					mainString += "\nStaff hired: ";
					for (int i = 0; i < Global.statistics.staffHired.Count; i++) 
					{
						mainString += Global.statistics.staffHired[i];
						if(i != Global.statistics.staffHired.Count-1)
						{
							mainString += ", ";
						}
					}
				}

				if(Global.statistics.staffFired.Count > 0)
				{
					mainString += "\nStaff fired: ";
					for (int i = 0; i < Global.statistics.staffFired.Count; i++) 
					{
						mainString += Global.statistics.staffFired[i];
						if(i != Global.statistics.staffFired.Count-1)
						{
							mainString += ", ";
						}
					}
				}

				yield return null;

				if(Global.statistics.staffHired.Count == 0 && Global.statistics.staffFired.Count == 0)
				{
					mainString += "\nNo changes to staff this month.";
				}

				newMail.mainString = mainString;

				Global.mailController.AddMail(newMail);				

				// Counts 1, 2, 3 over three rollovers and calls CheckForMagazine on the fourth, so
				// the magazine check runs every fourth month.
				if(threeMonth < 3)
				{
					threeMonth ++;
				}
				else
				if(threeMonth >= 3)
				{
					Global.magazineController.CheckForMagazine();
					threeMonth = 0;
				}		

				Global.statistics.Clear();

				// The wrap must come before the lines below that index the month arrays, which
				// accept only 0..11.
				if (month == 12) // midGameReport
				{					
					month = 0;
					year += 1;
					Global.midGameReport.QueueForAnnualReport();
				}		

				yield return null;
												
				Global.messageCenter.MonthlyUpdate(fullMonthName[month]);

				Global.championController.CheckAppear(month, year);

				Global.competition.Simulate();	

				yield return null;	
				
				calendarAnimator.Play();

				UpdateDate();

				Global.policy.NextMonth(); 

				yield return null;

				Global.staff.PayWage(); 
			
				Global.policy.PayMonthly();

				calendarAnimator.Play();

				Global.competition.WorkTradeOffers();
			}

			yield return null;
		} // WHILE TRUE loop ends here!
	}


	void UpdateDate () 
	{

		monthText.text = 	monthName[month];
		yearText.text = 	"Year " + year;
		float fraction = timeOfMonth/monthDuration;
		timeBar.fillAmount = 	fraction;		
		// Day is fraction*(days-1)+1, rounded by F0. Example: 31 days at fraction 0.49 gives 15.7,
		// shown as 16.
		_exactDate.tipText = 		fullMonthName[month] + " " + (fraction*(monthDay[month]-1) + 1).ToString("F0") + ", Year " + year;
		mailboxText.text = _exactDate.tipText;
	}

	public int GetIntMonth() // 1-12 be noted
	{
		return (month+1);
	}

	public int GetIntDay()
	{
		float frac = timeOfMonth/monthDuration;
		// Same formula but truncated, so the example above returns 15 while the text shows 16.
		return ( (int) (frac*(monthDay[month]-1) + 1) );
	}

	public int GetIntYear()
	{
		return year;
	}



	/// <summary>
	/// The first light level uses only this component's curves. The worldDetail override affects
	/// colour here and intensity only once TimeCo runs.
	/// </summary>
	void SetInitial() 
	{		
		UpdateDate();

		// Light patch
		if(Global.options.globalIllumination == 0)
		{
			sun.intensity = lightAmount.Evaluate(timeOfMonth/monthDuration);
		}
		else
		if(Global.options.globalIllumination > 0)
		{
			sun.intensity = giLightAmount.Evaluate(timeOfMonth/monthDuration);
		}		
		 
		sun.color = Global.currentLevel.sunColor;  
		SetSunColor();
	}

	public void SetSunColor ()
	{				
		if(Global.worldDetail.overrideDirectionalLight == true)
		{					
			if(Global.options.globalIllumination == 0)
			{
				sun.color = Global.worldDetail.lightColor;
				 
			}
			else
			if(Global.options.globalIllumination > 0)
			{
				sun.color = Global.worldDetail.giLightColor;
				 
			}
		}
	}
}
