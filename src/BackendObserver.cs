/// <summary>
/// Receives BackendManager's reachability changes, starting with the first state it sees.
/// </summary>
public interface BackendObserver
{
	void OnBackendAvailable();
	void OnBackendUnreachable();
}
