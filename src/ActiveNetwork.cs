/// <summary>
/// Picks, once per run, which network setting entry the app uses: the first entry whose env matches
/// the Android network environment from cBuildMasterSetting, or the list's first entry when none
/// match. ENV, URL and Client all read that cached entry.
/// </summary>
public static class ActiveNetwork
{
    private static cNetworkMasterSetting.Item _activeItem;
    private static cNetworkMasterSetting.Item activeItem
    {
        get
        {
            // The result is cached after the first read, so later changes to either setting are
            // not picked up.
            if (_activeItem == null)
            {
                var env = GetNetworkEnvironment();
                var items = cNetworkMasterSetting.Instance.Items;
                _activeItem = items.Find(n => n.env == env);
                if (_activeItem == null)
                {
                    _activeItem = items[0];
                }
            }
            return _activeItem;
        }
    }

    private static cNetworkMasterSetting.Environment GetNetworkEnvironment()
    {
        return cBuildMasterSetting.Instance.AndroidNetworkEnv;
    }

    public static cNetworkMasterSetting.Environment ENV { get { return activeItem.env; } }
    public static string URL { get { return activeItem.url; } }
    public static string Client { get { return activeItem.client.ToString(); } }
}
