using System.Collections.Generic;

namespace Engine.DependencyTree
{
    /// <summary>
    /// A &lt;template&gt; of the tree XML: the identifier ("#" is replaced by the iteration
    /// value), the class name (null for plain Dependency) and the properties ("[#]" replaced) of
    /// the children that auto-gen-template builds.
    /// </summary>
    public sealed class DependencyTemplate
    {
        public DependencyTemplate(string identifier, string className, Dictionary<string, string> properties)
        {
            Identifier = identifier;
            ClassName = className;
            Properties = properties;
        }

        public string Identifier { get; private set; }

        public string ClassName { get; private set; }

        public Dictionary<string, string> Properties { get; private set; }
    }
}
