/*
 * Keeps a visitor's affection score, linked both ways with its FarmVisitor, and maps it to a
 * relationship level that picks localized speech phrases. Saved state is a reserved string
 * followed by the love value; loading subtracts a penalty for hours away.
 */
using System;
using PathologicalGames;
using UnityEngine;

public class Person : SerializableObject
{
	private FarmVisitor _vehicle;
	private string _categoryName;
	private int _love;

	public Person(string categoryName, FarmVisitor vehicle)
	{
		_vehicle = vehicle;
		vehicle.person = this;
		_categoryName = categoryName;
	}

	/// <summary>
	/// A love value of 0 gives level 1, 1 to 4 give level 2, and 5 or more give level 3.
	/// </summary>
	private int GetRelationLevel()
	{
		if (_love == 0)
		{
			return 1;
		}
		else if (_love > 0 && _love < 5)
		{
			return 2;
		}
		else
		{
			return 3;
		}
	}
	
	public void OnLove(int amount)
	{
		_love += amount;
		_love = Mathf.Clamp(_love, 0, Values.VISITOR_LOVE_MAX);
	}

	public void WriteState(ES2Writer writer)
	{
		string reserved = string.Empty;
		writer.Write(reserved);
		writer.Write(_love);
	}

	public void ReadState(StateReader reader)
	{
		string reserved = reader.Read<string>();
		_love = reader.Read<int>();
		
		int hoursSincePlayedLast = GameController.hoursFromLastPlay;
		int absenceDivisor = Params.GetGeneralGameParam<int>("ABSENCE_HOURS_LOVE_PENALTY");
		// Integer division: with a divisor of 24, 50 hours away costs 2 love, and OnLove clamps
		// the result at 0.
		int lovePenalty = hoursSincePlayedLast / absenceDivisor;
		OnLove(-lovePenalty);
	}

	public string visitorName
	{
		get
		{
			return Utils.GetLocalized("Quests.VisitorName." + categoryName);
		}
	}

	public int love
	{
		get
		{
			return _love;
		}
	}

	public string categoryName
	{
		get
		{
			return _categoryName;
		}
	}

	public FarmVisitor vehicle
	{
		get
		{
			return _vehicle;
		}
	}

	public string randomPhrase
	{
		get
		{
			// The integer Random.Range excludes its upper bound, so the phrase number is 1, 2 or
			// 3.
			return Utils.GetLocalized(string.Format("Quests.{0}.BubblePhrase.Level{1}.{2}", _categoryName, GetRelationLevel(), UnityEngine.Random.Range(1, 4)));
		}
	}

}
