/// <summary>
/// A Sound whose GetRange always gives 20, twice FallingTreeSound's range.
/// </summary>
public class BoomSound : Sound
{
    public override float GetRange()
    {
        return 20;
    }
}
