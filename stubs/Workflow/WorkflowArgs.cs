// Stand-in for the host application: the data bag a workflow and its tasks share.
using System;
using System.Collections.Generic;
using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Workflow
{
    /// <summary>Kinds of delegates a caller can hand to a workflow.</summary>
    public enum WORKFLOW_EXTERNAL_TASK_TYPE
    {
        SELECTOBJECTTASK,
        PROTRACT_VARIANT,
        INPUTED_OBJECT_HANDLER,
        Tool,
        WORKFLOW_EXTERNAL_TASK_FIXEDPOINT,
        WORKFLOW_VALIDATE_DATA,
    }

    public enum SELECT_OBJECTS_DISPLAY_MODE : uint
    {
        POINTS_WITH_NAMES = 0,
        POINTS_WITHOUT_NAMES = 1,
    }

    public interface IWorkflowArgs
    {
        /// <summary>The value stored under a name, or null.</summary>
        object GetData(string name);

        /// <summary>Stores the value; true when it was stored.</summary>
        bool SetData(string name, object value);

        /// <summary>The value stored under the param's name, or null.</summary>
        object GetData(Param key);

        bool SetData(Param key, object value);

        /// <summary>The value stored under a job data id, or null.</summary>
        object GetData(Brimeto.SCS900.Data.JobData.DataID id);

        bool SetData(Brimeto.SCS900.Data.JobData.DataID id, object value);

        /// <summary>The value stored under a numbered data key (a DataKeyType member), or null.</summary>
        object GetData(int key);

        bool SetData(int key, object value);

        /// <summary>Run the workflow without showing its panels.</summary>
        bool HideUI { get; set; }

        /// <summary>Accept the workflow's panels without waiting for the user.</summary>
        bool AutoAccept { get; set; }

        /// <summary>How many workflows run with these args right now.</summary>
        int UseCount { get; }

        Func<object, bool> GetExternalTask(WORKFLOW_EXTERNAL_TASK_TYPE type);

        void SetExternalTask(WORKFLOW_EXTERNAL_TASK_TYPE type, Func<object, bool> task);
    }

    /// <summary>Plain args: named data, declared data types with defaults, the params of the workflow.</summary>
    public class BaseWorkflowArgs : IWorkflowArgs
    {
        public const string Feature_Data = "Feature_Data";
        public const string Editor_Data = "KeyInRoadTemplateEditInfo"; // the template editor the template workflows are handed
        public const string Job_Identifier = "Job_Identifier";
        public const string Point_Location = "Point_Location";
        public const string Point_Name_Suffix = "Point_Name_Suffix";
        public const string RoadTemplateName_Data = "Roadway_Template_Name"; // as the template workflows hand the name back

        private readonly Dictionary<string, object> data = new Dictionary<string, object>();
        private readonly Dictionary<string, Type> dataTypes = new Dictionary<string, Type>();
        private readonly Dictionary<WORKFLOW_EXTERNAL_TASK_TYPE, Func<object, bool>> externalTasks =
            new Dictionary<WORKFLOW_EXTERNAL_TASK_TYPE, Func<object, bool>>();
        private readonly List<Param> parameters = new List<Param>();

        public bool HideUI { get; set; }

        public bool AutoAccept { get; set; }

        public int UseCount { get; internal set; }

        /// <summary>The params this args object declared.</summary>
        public IList<Param> Params
        {
            get { return parameters.AsReadOnly(); }
        }

        public object GetData(string name)
        {
            object value;
            return name != null && data.TryGetValue(name, out value) ? value : null;
        }

        public bool SetData(string name, object value)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            Type type;
            if (value != null && dataTypes.TryGetValue(name, out type) && !type.IsInstanceOfType(value))
            {
                throw new ArgumentException("Data '" + name + "' must be of type " + type.Name + ".");
            }

            data[name] = value;
            return true;
        }

        public object GetData(Param key)
        {
            return key == null ? null : GetData(key.Name);
        }

        public bool SetData(Param key, object value)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }

            return SetData(key.Name, value);
        }

        public object GetData(Brimeto.SCS900.Data.JobData.DataID id)
        {
            return GetData("DataID." + id);
        }

        public bool SetData(Brimeto.SCS900.Data.JobData.DataID id, object value)
        {
            return SetData("DataID." + id, value);
        }

        public object GetData(int key)
        {
            return GetData("DataKey." + key);
        }

        public bool SetData(int key, object value)
        {
            return SetData("DataKey." + key, value);
        }

        public Func<object, bool> GetExternalTask(WORKFLOW_EXTERNAL_TASK_TYPE type)
        {
            Func<object, bool> task;
            return externalTasks.TryGetValue(type, out task) ? task : null;
        }

        public void SetExternalTask(WORKFLOW_EXTERNAL_TASK_TYPE type, Func<object, bool> task)
        {
            externalTasks[type] = task;
        }

        protected void AddParam(Param param)
        {
            if (param != null && !parameters.Contains(param))
            {
                parameters.Add(param);
            }
        }

        protected void AddDataType(string name, Type type)
        {
            AddDataType(name, type, type != null && type.IsValueType ? Activator.CreateInstance(type) : null);
        }

        protected void AddDataType(string name, Type type, object defaultValue)
        {
            dataTypes[name] = type;
            data[name] = defaultValue;
        }
    }

    /// <summary>Changes param values outside a running workflow.</summary>
    public class WorkflowArgsQuickModifier
    {
        internal WorkflowArgsQuickModifier(Type argsType)
        {
            ArgsType = argsType;
        }

        /// <summary>The args class whose params are changed.</summary>
        public Type ArgsType { get; }

        public void SetBoolValue(BoolParam param, bool value)
        {
            param.BoolValue = value;
        }

        public void SetIntValue(IntParam param, int value)
        {
            param.IntValue = value;
        }

        public void SetDoubleValue(DoubleParam param, double value)
        {
            param.DoubleValue = value;
        }

        public void SetValue(Param param, NLSmartString value)
        {
            param.SetText(value);
        }

        /// <summary>Sets a param from a value of its own kind (text, number or flag).</summary>
        public void SetValue<T>(Param param, T value)
        {
            if (param is BoolParam && value is bool)
            {
                ((BoolParam)param).BoolValue = (bool)(object)value;
            }
            else if (param is IntParam && value is int)
            {
                ((IntParam)param).IntValue = (int)(object)value;
            }
            else if (param is DoubleParam && value is double)
            {
                ((DoubleParam)param).DoubleValue = (double)(object)value;
            }
            else
            {
                NLSmartString text = value as NLSmartString;
                param.SetText(text ?? NLSmartString.FromFixedText(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)));
            }
        }

        public void ResetParamValue(Param param)
        {
            param.Reset();
        }
    }
}
