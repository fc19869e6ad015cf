using UnityEngine;
using System;

/// <summary>
/// All dates are fixed, so once a whole range is in the past the check keeps turning the holiday
/// off.
/// </summary>
public class CheckHolidayDataDay : MonoBehaviour {
	
	private DateTime stpatrikStart = new DateTime(2016, 3, 16);
	private DateTime stpatrikEnd = new DateTime(2016, 3, 20);

	private DateTime RUEasterStart = new DateTime(2016, 4, 25);
	private DateTime RUEasterEnd = new DateTime(2016, 5, 1);

	private DateTime EasterStart = new DateTime(2016, 3, 21);
	private DateTime EasterEnd = new DateTime(2016, 3, 27);
    
	void Start () {
		CheckPatrickDay();

		// Players using "ru" or "uk" get their own Easter dates; everyone else gets the other
		// Easter dates.
		if (SavesManager.getI.getCurrentLang() == "ru" || SavesManager.getI.getCurrentLang() == "uk")
		{
			CheckRuEasterDay();
		}
		else
		{
			CheckEasterDay();
		}
	}


	private void CheckPatrickDay()
	{
		// After the end date the holiday flag is cleared. Between start and end the costume is set
		// once and the holiday is marked.
		if (getTrueDate(stpatrikStart) && getTrueDate(stpatrikEnd) && SavesManager.getI.isHoliday)
		{
			reverseHoliday();
		}
		else if (getTrueDate(stpatrikStart) && !getTrueDate(stpatrikEnd))
		{
			if (!SavesManager.getI.isWearPCostume)
			{
				Debug.Log("SDFSDFDSF");
				SavesManager.getI.setCurrentSkin("slot8");
				SavesManager.getI.isWearPCostume = true;
			}
			SavesManager.getI.holidayName = "patrik";
			SavesManager.getI.isHoliday = true;
		}
	}

	void CheckEasterDay()
	{
		if (getTrueDate(EasterStart) && getTrueDate(EasterEnd) && SavesManager.getI.isHoliday)
		{
			reverseHoliday();
		}
		else if (getTrueDate(EasterStart) && !getTrueDate(EasterEnd))
		{
			if (!SavesManager.getI.isWearECostume)
			{
				Debug.Log("SDFSDFDS33333F");
				SavesManager.getI.setCurrentSkin("slot9");
				SavesManager.getI.isWearECostume = true;
			}
			SavesManager.getI.holidayName = "easter";
			SavesManager.getI.isHoliday = true;
		}
	}

	void CheckRuEasterDay()
	{
		if (getTrueDate(RUEasterStart) && getTrueDate(RUEasterEnd) && SavesManager.getI.isHoliday)
		{
			reverseHoliday();
		}
		else if (getTrueDate(RUEasterStart) && !getTrueDate(RUEasterEnd))
		{
			if (!SavesManager.getI.isWearECostume)
			{
				Debug.Log("SDFSDFDS3332222F");
				SavesManager.getI.setCurrentSkin("slot9");
				SavesManager.getI.isWearECostume = true;
			}
			SavesManager.getI.holidayName = "easter";
			SavesManager.getI.isHoliday = true;
		}
	}

	void reverseHoliday()
	{
		SavesManager.getI.isHoliday = false;
		SavesManager.getI.holidayName = string.Empty;
	}

	/// <summary>
	/// True only when the date is strictly before the local DateTime.Now.
	/// </summary>
	private bool getTrueDate(DateTime time)
	{
		if(DateTime.Compare(time, DateTime.Now) < 0)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	void Update () {
	
	}
}
