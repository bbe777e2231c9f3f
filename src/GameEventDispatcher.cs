/*
 * Keeps one multicast handler per game event category and fires the matching one for each event.
 * The indexer getter adds a null entry for an unseen category, so "dispatcher[key] += h" works on
 * any key. FireGameEvent hands the category's handler to the base dispatcher, which skips null
 * handlers and passes the event as the only argument.
 */
using System.Collections.Generic;
using Service;


public class GameEventDispatcher : EventDispatcher, IServiceStageInit {

	public delegate void GameEventHandler(GameEvent gameEvent);

    private Dictionary <GameEventCategories, GameEventHandler> _events = new Dictionary<GameEventCategories, GameEventHandler>();

    public GameEventHandler this[GameEventCategories key] {
        get {
            if (!_events.ContainsKey(key)) {
                _events.Add(key, null);
            }
            return _events[key];
        }
        set {
            if (!_events.ContainsKey(key)) {
                _events.Add(key, value);
            } else {
                _events[key] = value;
            }
        }
    }

    public void FireGameEvent(GameEvent gameEvent) {
        _DispatchEvent(this[gameEvent.gameEventCategory], new object[]{gameEvent}, "FireGameEvent");
    }

    protected override void Awake() {
        base.Awake();
    }

    protected override void _InitContext() {
        base._InitContext();
        ContextService.instance.AddStage(this);
    }

    public void ServiceStageInit() {
    }
}
