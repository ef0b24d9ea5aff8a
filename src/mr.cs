/// <summary>
/// A decoration and its building.
/// </summary>
public class mr<T1, T2>
{
	public T1 decor;
	public T2 cd;

	public mr(T1 decor, T2 cd)
	{
		this.decor = decor;
		this.cd = cd;
	}
}
