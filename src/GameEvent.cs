/// <summary>
/// The payload every observer receives; senders fill only the fields their event carries.
/// </summary>
public class GameEvent
{
    public GameEvent() { }

    public Entity Entity { get; set; }
    public bool BoolValue { get; set; }
    public int IntValue { get; set; }
    public string StringValue { get; set; }
    public object Cookie { get; set; }
}
