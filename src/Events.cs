/*
 * Keeps a list of handlers for each event type. Trigger builds one GameEvent and passes that same
 * object to every handler of the type in registration order. It does nothing when the type has no
 * handlers.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The game's event bus: handlers registered per event type.
/// </summary>
public static class Events {

	private static Dictionary<GameEvent.Type, List<Action<GameEvent>>> _handlers = new Dictionary<GameEvent.Type, List<Action<GameEvent>>>();

	public static void Register(Action<GameEvent> handler, params GameEvent.Type[] types) {
		foreach (GameEvent.Type type in types) {
			if (!_handlers.ContainsKey(type)) {
				_handlers[type] = new List<Action<GameEvent>>();
			}
			// A handler registered twice runs twice on each Trigger.
			_handlers[type].Add(handler);
		}
	}

	public static void UnregisterAll(params GameEvent.Type[] types) {
		foreach (GameEvent.Type type in types) {
			_handlers.Remove(type);
		}
	}

	public static void Trigger(GameEvent.Type type, object obj) {
		List<Action<GameEvent>> handlers;
		if (_handlers.TryGetValue(type, out handlers)) {
			GameEvent e = new GameEvent(type, obj);
			// The copy lets handlers register others during dispatch; those new handlers run from
			// the next Trigger on.
			foreach (Action<GameEvent> handler in handlers.ToArray()) {
				handler(e);
			}
		}
	}
}
