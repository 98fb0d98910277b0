namespace Engine.DependencyTree
{
    /// <summary>
    /// Lifecycle of a Dependency and of the tree: created by parsing, started by the tree's
    /// Start, destroyed with the tree.
    /// </summary>
    public enum DependencyState
    {
        Created,
        Started,
        Destroyed
    }
}
