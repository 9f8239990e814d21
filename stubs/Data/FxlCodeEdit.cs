// Stand-in for the host application: adding codes to the job's feature code list (FXL file) and saving it.
namespace Brimeto.SCS900.Framework.Data
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>What a new feature code is described by: its name, category and whether it goes into surfaces.</summary>
    public class FxlCodeProperty
    {
        public string sName;

        public string sCategory;

        public bool bIncludeInSurface;
    }

    public partial class FxlFile
    {
        /// <summary>The file the code list is saved to (empty until the start or a test names one).</summary>
        public string FileName { get; set; } = string.Empty;

        public bool FindCodeIndex(string codeName, out int index)
        {
            index = m_CodeLists.FindIndex(c => c.GetCodeName() == codeName);
            return index >= 0;
        }

        /// <summary>Finds a code by its name (description).</summary>
        public bool FindCodeDescriptionIndex(string name, out int index)
        {
            index = m_CodeLists.FindIndex(c => c.GetName() == name);
            return index >= 0;
        }

        /// <summary>Adds the code at the end of the list.</summary>
        public bool InsertCode(FxlCode code, out int index)
        {
            m_CodeLists.Add(code);
            index = m_CodeLists.Count - 1;
            return true;
        }

        public FxlGroup GetOrAddCategoryGroup(string name)
        {
            FxlGroup group = GetCategoryGroup(name);
            if (group == null)
            {
                group = new FxlGroup(name);
                m_CategoryGroupList.Add(group);
            }

            return group;
        }

        /// <summary>The codes in memory are the source data already: there is nothing else to bring in line.</summary>
        public void SyncFeatureSourceData(int index)
        {
            if (index < 0 || index >= m_CodeLists.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }
        }

        /// <summary>
        /// Writes the codes to FileName, one a line: code, point or line, name, category, in surface
        /// (tab separated). False when no file is named.
        /// </summary>
        public bool SaveToFile()
        {
            if (string.IsNullOrEmpty(FileName))
            {
                return false;
            }

            File.WriteAllLines(FileName, m_CodeLists.Select(c => string.Join("\t",
                c.GetCodeName(),
                c.IsPointFeatureCode() ? FXLFILE_FEATURE.FXLFT_POINT : FXLFILE_FEATURE.FXLFT_LINESTRING,
                c.GetName(),
                c.GetCategory() ?? string.Empty,
                c.IsCodeInSurface())));
            return true;
        }

        /// <summary>Reads back a file that SaveToFile wrote: its codes replace the list, their categories are added.</summary>
        public void LoadFromFile(string fileName)
        {
            m_CodeLists.Clear();
            foreach (string line in File.ReadAllLines(fileName).Where(l => l.Length > 0))
            {
                string[] fields = line.Split('\t');
                var code = new FxlCode(fields[0], (FXLFILE_FEATURE)Enum.Parse(typeof(FXLFILE_FEATURE), fields[1]));
                code.SetProperty(new FxlCodeProperty { sName = fields[2], sCategory = fields[3], bIncludeInSurface = bool.Parse(fields[4]) });
                m_CodeLists.Add(code);
                if (fields[3].Length > 0)
                {
                    GetOrAddCategoryGroup(fields[3]).AddGroupFeatureCode(code);
                }
            }

            FileName = fileName;
        }
    }
}
