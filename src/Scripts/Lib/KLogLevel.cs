/*
 * Levels that KLog writes as a bracketed name in front of each message.
 */
namespace XiaWorld
{
    public enum KLogLevel
    {
        None,
        Default,
        Common,
        Config,
        Env,
        Init,
        Load,
        Log,
        Information,
        System,
        Debug,
        Warning,
        Error,
    }
}
