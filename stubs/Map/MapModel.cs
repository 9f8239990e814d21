// Stand-in for the host application: the model behind a map-based task (what it puts on the maps, its report).
using System.Collections.Generic;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.Framework.Map
{
    /// <summary>A task model that shows objects on the plan and cross-section maps and makes a report.</summary>
    public interface IMapModel
    {
        IEnumerable<IMapObject> GetPlanMapObjects(IGCUIFactory uiFactory);
        IEnumerable<IMapObject> GetXSectionMapObjects(IGCUIFactory uiFactory);
        Brimeto.SCS900.Framework.Data.Report GenerateReport();
    }
}
