/// <summary>
/// One event of Group_Events.
/// </summary>
public class EventData
{
	public ViewableItem data;
	public bool active;
}
