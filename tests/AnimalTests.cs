/*
 * Drives Animal through simulated frames with Engine.Update and Engine.Run, watching its animator
 * flags, audio clip and position. Helpers spawn an animal from its prefab, build a vehicle
 * collider on the Vehicle layer, and poll the IsMoving flag or the clip that is playing. The tests
 * cover wandering and speech timing, reactions to sounds and panic, camera focus, flattening by
 * running vehicles, and behaviour while the animal is off screen.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class AnimalTests : GameTest
{
	/// <summary>
	/// Its 20-unit range reaches an animal 5 units away, yet the test expects no flight, so range
	/// alone doesn't make an animal flee.
	/// </summary>
	private class Moo : Sound
	{
		public override float GetRange() { return 20; }
	}

	private static Animal NewAnimal(Vector3 position)
	{
		// Each call instantiates a fresh copy of the prefab, so animals in one test share no
		// state.
		var animal = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Animals/Animal")).GetComponent<Animal>();
		animal.transform.position = position;
		animal.animator.parameters = new[] { new AnimatorControllerParameter { name = "IsRunning" } };
		return animal;
	}

	private static Collider NewVehicle(Vector3 position, bool engineOn)
	{
		var tractor = new GameObject("Tractor");
		tractor.layer = LayerMask.NameToLayer("Vehicle");
		tractor.AddComponent<Vehicle>().engineOn = engineOn;
		tractor.transform.position = position;
		// The returned collider is what OnTriggerEnter and OnTriggerExit receive; its Vehicle
		// component holds the engine flag.
		return tractor.AddComponent<Collider>();
	}

	private static bool Moving(Animal animal) { return animal.animator.GetBool("IsMoving"); }

	private static bool StartsMovingWithin(Animal animal, float seconds)
	{
		// Steps one frame at a time so the loop stops on the first frame the flag turns on, or
		// when the time runs out.
		for (float end = Time.time + seconds; Time.time < end && !Moving(animal);) Engine.Update();
		return Moving(animal);
	}
	private static string Playing(Animal animal)
	{
		var audio = animal.GetComponent<AudioSource>();
		// Returns the clip name only while it plays, so a finished sound reads as null.
		return audio.isPlaying ? audio.clip.name : null;
	}

	[Fact]
	public void AnimalWandersSpeaksAndFleesBooms()
	{
		StartGame();
		Animal animal = NewAnimal(Vector3.zero);
		Assert.Equal("Animal", Animal.TypeToName(typeof(Animal)));
		float start = Time.time;
		float? moved = null, stopped = null, movedAgain = null, spoke = null, spokeAgain = null;
		Vector3 stop = Vector3.zero;
		string lastSound = null;
		// 62 simulated seconds leaves room for a second call, which counts only after a silent
		// frame, since just null-to-animal changes are recorded.
		while (Time.time - start < 62)
		{
			Engine.Update();
			float t = Time.time - start;
			if (moved == null && Moving(animal)) moved = t;
			if (moved != null && stopped == null && !Moving(animal)) { stopped = t; stop = animal.transform.position; }
			if (stopped != null && movedAgain == null && Moving(animal)) movedAgain = t;
			string sound = Playing(animal);
			if (sound == "Sounds/animal" && lastSound == null) { if (spoke == null) spoke = t; else spokeAgain = spokeAgain ?? t; }
			lastSound = sound;
		}
		// Expected: first move at about 5 s, wandering within 11 units, a 4 to 8 s pause before
		// moving again, and the first call between 10 and 30 s.
		Assert.InRange(moved.Value, 4.95f, 5.1f);
		Assert.InRange(Vector3.Distance(Vector3.zero, stop), 0, 11);
		Assert.InRange(movedAgain.Value - stopped.Value, 3.95f, 8.1f);
		Assert.InRange(spoke.Value, 9.95f, 30.1f);
		Assert.NotNull(spokeAgain);

		SoundManager.instance.Stop(animal.gameObject);
		// Stop clears the idle sound first, so the clip seen next must come from the click.
		animal.OnClick(new PointerEventData());
		Assert.Equal("Sounds/animal", Playing(animal));

		foreach (Sound sound in new Sound[] { new BoomSound(), new FallingTreeSound(), new Moo() })
		{
			animal.movement.OnReset();
			Vector3 before = animal.transform.position;
			// The source lies 5 units to the right, so flight shows as x dropping by more than 1
			// within a second.
			sound.Trigger(before + new Vector3(5, 0, 0));
			Engine.Run(1);
			Assert.Equal(!(sound is Moo), animal.movement.running);
			Assert.Equal(!(sound is Moo), animal.transform.position.x < before.x - 1);
		}

		// Read by reflection because the flag is private; the two checks bracket the end of the
		// panic at about 5 s.
		FieldInfo panic = typeof(Animal).GetField("_inPanic", BindingFlags.Instance | BindingFlags.NonPublic);
		animal.Panic();
		Engine.Run(4.9f);
		Assert.True((bool) panic.GetValue(animal));
		Engine.Run(0.2f);
		Assert.False((bool) panic.GetValue(animal));

		animal.FocusOnCamera(new Rect(0, 0, 1080, 1920));
		Engine.Run(1.1f);
		Camera camera = Camera.main;
		// Focus puts the camera 0.2 left of the animal at size 0.8, and restore brings back 5.
		Assert.Equal(animal.transform.position.x - 0.2f, camera.transform.position.x, 3);
		Assert.Equal(0.8f, camera.orthographicSize, 3);
		animal.RestoreCamera();
		Engine.Run(1.1f);
		Assert.Equal(5, camera.orthographicSize, 3);
		// A second restore without a new focus keeps a size set by hand, here 3.
		camera.orthographicSize = 3;
		animal.RestoreCamera();
		Engine.Run(1.1f);
		Assert.Equal(3, camera.orthographicSize, 3);
	}

	[Fact]
	public void SoundReachesOnlyAnimalsInRangeOnTheAnimalsLayer()
	{
		StartGame();
		Animal near = NewAnimal(new Vector3(3, 0, 0)), far = NewAnimal(new Vector3(30, 0, 0)), other = NewAnimal(new Vector3(0, 0, 3));
		other.gameObject.layer = 0;
		var boom = new BoomSound();
		boom.Trigger(Vector3.zero);
		// Only near is counted: distance rules out far at 30 units, and layer 0 rules out other.
		Assert.Equal(1, boom.hearCount);
		Assert.True(near.movement.running);
		Assert.False(far.movement.running);
		Assert.False(other.movement.running);
	}

	[Fact]
	public void RunningVehiclesFlattenTheAnimalUntilTheyLeave()
	{
		StartGame();
		Animal animal = NewAnimal(Vector3.zero);
		Assert.True(StartsMovingWithin(animal, 5.1f));
		while (Moving(animal)) Engine.Update();
		// A vehicle with its engine off does nothing.
		animal.gameObject.SendMessage("OnTriggerEnter", NewVehicle(animal.transform.position, false));
		Engine.Run(0.2f);
		Assert.False(animal.animator.GetBool("Flatten"));

		Collider tractor = NewVehicle(animal.transform.position, true);
		animal.gameObject.SendMessage("OnTriggerEnter", tractor);
		// Flattening lags the trigger: still off at 0.05 s, on by 0.15 s.
		Engine.Run(0.05f);
		Assert.False(animal.animator.GetBool("Flatten"));
		Engine.Run(0.1f);
		Assert.True(animal.animator.GetBool("Flatten"));
		Assert.Equal("Sounds/animalFlatten", Playing(animal));
		Vector3 flat = animal.transform.position;
		Engine.Run(8);
		Assert.False(Moving(animal));
		Assert.Equal(flat, animal.transform.position);

		animal.gameObject.SendMessage("OnTriggerExit", tractor);
		// After the vehicle leaves, the animal stays flat about 2 s, then stretches with its own
		// sound and walks within 0.7 s.
		Engine.Run(1.9f);
		Assert.True(animal.animator.GetBool("Flatten"));
		Engine.Run(0.2f);
		Assert.False(animal.animator.GetBool("Flatten"));
		Assert.Equal("Sounds/animalStretch", Playing(animal));
		Assert.True(StartsMovingWithin(animal, 0.7f));

		animal.gameObject.SendMessage("OnTriggerEnter", tractor);
		Engine.Run(0.2f);
		// Deactivating it mid-flatten clears both the Flatten and the moving flag.
		animal.gameObject.SetActive(false);
		Assert.False(animal.animator.GetBool("Flatten"));
		Assert.False(Moving(animal));
	}

	[Fact]
	public void OffScreenStopsTheAnimatorAndRestoresAFlatAnimalWithNoVehicleOnIt()
	{
		StartGame();
		Animal animal = NewAnimal(Vector3.zero);
		var renderer = animal.GetComponentInChildren<MeshRenderer>();
		Collider tractor = NewVehicle(Vector3.zero, true);
		animal.gameObject.SendMessage("OnTriggerEnter", tractor);
		Engine.Run(0.2f);
		// Setting isVisible by hand fakes leaving the screen; after 3 s the animator is off but
		// the flat state is kept.
		renderer.isVisible = false;
		Engine.Run(3);
		Assert.False(animal.animator.enabled);
		Assert.True(animal.animator.GetBool("Flatten"));

		renderer.isVisible = true;
		Engine.Run(0.1f);
		Assert.True(animal.animator.enabled);
		// With the vehicle 50 units away and the animal off screen again, the flat state clears
		// within 2.1 s.
		tractor.transform.position = new Vector3(50, 0, 0);
		renderer.isVisible = false;
		Engine.Run(2.1f);
		Assert.False(animal.animator.GetBool("Flatten"));
	}
}
