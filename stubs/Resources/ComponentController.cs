// Stand-in for the host application: the list of components the version page shows.
using System.Collections.Generic;

namespace Brimeto.SCS900.Framework.Utilities
{
    public class ComponentController : IComponentController
    {
        public List<IComponentObject> Components { get; } = new List<IComponentObject>();

        public void RegisterComponent(IComponentObject component)
        {
            if (!Components.Contains(component))
            {
                Components.Add(component);
            }
        }

        public void UnregisterComponent(IComponentObject component)
        {
            Components.Remove(component);
        }
    }
}
