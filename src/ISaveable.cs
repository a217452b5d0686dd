/// <summary>
/// A part of the game save; Load must read exactly what Save writes, in order.
/// </summary>
public interface ISaveable
{
    void Load(ES2Reader reader);
    void Save(ES2Writer writer);
}
