/// <summary>
/// Carries one public mutable flag, IsCancel, which starts false until set.
/// </summary>
public class CancellationToken{
	public bool IsCancel;
}
