/// <summary>
/// Carrier for a loading coroutine: Name goes in, Result is set when done.
/// </summary>
public class ResourceRequest<T>
{
	public string Name;
	public T Result;
}
