/// <summary>
/// The int that holds score, combo and submitted score.
/// </summary>
public class MemoryInt
{
    int value;

    public MemoryInt()
    {
    }

    public MemoryInt(int _value)
    {
        value = _value;
    }

    public int GetValue()
    {
        return value;
    }

    public void SetValue(int _value)
    {
        value = _value;
    }

    public void AddValue(int _value)
    {
        value += _value;
    }
}
