/// <summary>
/// Empty internal class whose only member is an empty constructor.
/// </summary>
internal class resourceFinder
{
    public resourceFinder()
    {
    }
}
