/// <summary>
/// Builds a Twitter follow-intent URL, appending name as screen_name without encoding.
/// </summary>
public static class ExternalService 
{
    public static string CreateTwitterFollowUrl(string name)
    {
        return "https://twitter.com/intent/follow?screen_name=" + name;
    }
}
