// Stand-in for the host application: the CogoSettingsArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class CogoSettingsArgs
    {
        public const string POI = "CogoSettingsArgs.POI";
        public const string PointOrLineForDeletion = "CogoSettingsArgs.PointOrLineForDeletion";
        public const string SelectableLineTypes = "CogoSettingsArgs.SelectableLineTypes";
        public const string SelectablePointTypes = "CogoSettingsArgs.SelectablePointTypes";
        public const string SelectedObjKey = "CogoSettingsArgs.SelectedObjKey";
        public const string SelectedObjectType = "CogoSettingsArgs.SelectedObjectType";

        public enum SelectedObjType
        {
            Line,
            None,
            ObjTypePoint,
            Point,
            RefLine,
            ScanDataRecord,
            SelectedObjIsLine,
            eLocation
        }
    }
}
