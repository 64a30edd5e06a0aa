/*
 * Checks that visitor love and shop boxes survive a round trip through ES2Writer and ES2Reader.
 * SaveAndLoad writes into memory, disposes the writer, and opens a reader over a copy of the
 * written bytes.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SaveTests : GameTest
{
	private static StateReader SaveAndLoad(Action<ES2Writer> save)
	{
		var stream = new MemoryStream();
		// The using block closes the writer before ToArray runs, so the copied bytes are complete.
		using (var writer = new ES2Writer(stream)) save(writer);
		return new StateReader(new ES2Reader(new MemoryStream(stream.ToArray())));
	}

	private static string[] Phrases(int level)
	{
		return Enumerable.Range(1, 3).Select(i => Utils.GetLocalized("Quests.Neighbour.BubblePhrase.Level" + level + "." + i)).ToArray();
	}

	[Fact]
	public void VisitorLoveSetsPhrasesAndSurvivesTheSaveLessTheAbsencePenalty()
	{
		StartGame();
		var car = new GameObject("Car").AddComponent<FarmVisitor>();
		var person = new Person("Neighbour", car);
		Assert.Same(person, car.person);
		Assert.Equal("Neighbour", person.visitorName);
		// No phrase may still begin with "Quests.", which would mean a key didn't resolve.
		Assert.DoesNotContain(Phrases(1), p => p.StartsWith("Quests."));
		Assert.Contains(person.randomPhrase, Phrases(1));
		// Love 4 moves to the level-2 phrases; 20 more clamps at the maximum, and -50 clamps at 0.
		person.OnLove(4);
		Assert.Contains(person.randomPhrase, Phrases(2));
		person.OnLove(20);
		Assert.Equal(Values.VISITOR_LOVE_MAX, person.love);
		Assert.Contains(person.randomPhrase, Phrases(3));
		person.OnLove(-50);
		Assert.Equal(0, person.love);

		person.OnLove(5);
		GameController.hoursFromLastPlay = 50;
		var back = new Person("Neighbour", new GameObject("Car").AddComponent<FarmVisitor>());
		back.ReadState(SaveAndLoad(person.WriteState));
		// Saved at 5 and read back as 3 after 50 hours away, so the absence penalty is taken off
		// on load.
		Assert.Equal(3, back.love);
	}

	[Fact]
	public void ShopBoxesComeBackFromTheSave()
	{
		StartGame();
		var full = new ShopBox(new RoadShopItem { type = "Cheese" });
		var empty = new ShopBox();
		// Both boxes share one stream, so they must be read back in the order they were written.
		StateReader reader = SaveAndLoad(w => { full.WriteState(w); empty.WriteState(w); });
		ShopBox fullBack = new ShopBox(), emptyBack = new ShopBox();
		fullBack.ReadState(reader);
		emptyBack.ReadState(reader);
		Assert.False(fullBack.isEmpty);
		Assert.Equal("Cheese", fullBack.item.type);
		Assert.True(emptyBack.isEmpty);
		Assert.Null(emptyBack.item);
	}
}
