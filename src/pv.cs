/// <summary>
/// A quest entry and its quest.
/// </summary>
public class pv<T1, T2>
{
	public T1 entry;
	public T2 quest;

	public pv(T1 entry, T2 quest)
	{
		this.entry = entry;
		this.quest = quest;
	}
}
