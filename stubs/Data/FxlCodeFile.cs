// Stand-in for the host application: the job's feature code list (FXL file) and the code picked for the next measurement.
namespace Brimeto.SCS900.Framework.Data
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>A named group of feature codes (a category or a local group of the code list).</summary>
    public class FxlGroup
    {
        public FxlGroup(string name)
        {
            m_sGroupName = name;
        }

        public string m_sGroupName { get; set; }

        public string GetGroupName()
        {
            return m_sGroupName;
        }

        public List<FxlCode> m_GroupFeatureCodes { get; } = new List<FxlCode>();

        public void AddGroupFeatureCode(FxlCode code)
        {
            if (!m_GroupFeatureCodes.Contains(code))
            {
                m_GroupFeatureCodes.Add(code);
            }
        }
    }

    /// <summary>
    /// The code list: the codes and groups put into it, the code attribute picked for the next
    /// measurement (current) and the one the measure features start with (default).
    /// </summary>
    public partial class FxlFile
    {
        public List<FxlCode> m_CodeLists { get; } = new List<FxlCode>();

        public List<FxlGroup> m_CategoryGroupList { get; } = new List<FxlGroup>();

        public List<FxlGroup> m_GroupLists { get; } = new List<FxlGroup>();

        public FxlCodeAttribute CurrentCodeAttribute { get; set; }

        public FxlCodeAttribute DefaultCodeAttribute { get; set; }

        public bool FindCode(string codeName, out FxlCode code)
        {
            code = m_CodeLists.FirstOrDefault(c => c.GetCodeName() == codeName);
            return code != null;
        }

        /// <summary>Makes the named code the current one; an unknown or empty name clears it.</summary>
        public void SetCodeAttribute(string codeName)
        {
            CurrentCodeAttribute = FindCode(codeName, out FxlCode code) ? new FxlCodeAttribute(code) : null;
        }

        public void SetCodeAttribute(FxlCode code)
        {
            CurrentCodeAttribute = code == null ? null : new FxlCodeAttribute(code);
        }

        /// <summary>The default attribute starts again from its code's empty values.</summary>
        public void ResetDefaultCodeAttributes()
        {
            if (DefaultCodeAttribute != null && DefaultCodeAttribute.GetFxlCode() is FxlCode code)
            {
                DefaultCodeAttribute = new FxlCodeAttribute(code);
            }
        }

        /// <summary>The current attribute starts again from its code's empty values.</summary>
        public void RePopulateCurrentCodeAttribute()
        {
            if (CurrentCodeAttribute != null && CurrentCodeAttribute.GetFxlCode() is FxlCode code)
            {
                CurrentCodeAttribute = new FxlCodeAttribute(code);
            }
        }

        public FxlGroup GetCategoryGroup(string name)
        {
            return m_CategoryGroupList.FirstOrDefault(g => g.m_sGroupName == name);
        }

        public FxlGroup GetGroup(string name)
        {
            return m_GroupLists.FirstOrDefault(g => g.m_sGroupName == name);
        }
    }
}

namespace Brimeto.SCS900.Data.DataManagement
{
    using Brimeto.SCS900.Framework.Data;

    public partial class SCS900ShapeObjectDB
    {
        /// <summary>The job's code list (GetFxlFile).</summary>
        public FxlFile CodeFile { get; set; } = new FxlFile();
    }
}
