namespace proSmallPusher
{
    /// <summary>
    /// Marks a panel. BasePanel implements it; nothing calls through it, so it has no members.
    /// </summary>
    public interface IBasePanel
    {
    }
}
