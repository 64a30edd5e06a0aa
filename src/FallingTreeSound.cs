/// <summary>
/// A Sound whose GetRange always returns a fixed 10.
/// </summary>
public class FallingTreeSound : Sound
{
    public override float GetRange()
    {
        return 10;
    }
}
