namespace ZenviNix.Core.App
{
    /// <summary>
    /// The ZenviNix Login environments; the registry's Environment value names one.
    /// </summary>
    public enum ZenviNixLoginEnvironment
    {
        Prod,
        Beta,
        Beta2,
        Acpt
    }

    /// <summary>
    /// How the principal of a login token signed in.
    /// </summary>
    public enum ZenviNixLoginClass
    {
        Portal,
        OneTimeAccess
    }
}
