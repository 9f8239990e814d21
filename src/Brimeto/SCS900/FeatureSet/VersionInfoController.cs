using System.Collections.Generic;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Utilities;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.UI;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// This class manages a record of registered components such as client app, resource files, device app, device resource files.
    /// It checks the versions of the components and shows a warning workflow for them.
    /// </summary>
    public class VersionInfoController : IComponentController
    {
        #region Private Variables

        private List<IComponentObject> components;

        #endregion

        #region Properties

        public List<IComponentObject> Components
        {
            get
            {
                return components;
            }
            private set
            {
                components = value;
            }
        }

        #endregion

        #region Constructor

        public VersionInfoController()
        {
            Components = new List<IComponentObject>();
        }

        #endregion

        #region IComponentController Interface Implementation

        /// <summary>
        /// This method will register the specific IComponentObject into a component list
        /// </summary>
        /// <param name="component">The specific component is going to be registered, such as: client app, device app, resource dll, device resource dll</param>
        public void RegisterComponent(IComponentObject component)
        {
            Components.Add(component);
        }

        /// <summary>
        /// This method will unregister the specific component from the component list, once the component no longer in the activie use.
        /// </summary>
        /// <param name="component"></param>
        public void UnregisterComponent(IComponentObject component)
        {
            Components.Remove(component);
        }

        #endregion

        #region IVersionController Interface Implementation

        /// <summary>
        /// This method checks the versions of the items of the specific component and shows the version warning workflow.
        /// </summary>
        /// <param name="componentObject">
        /// The specific component is going to be checked, such as: client app, device app, resource dll, device resource dll
        /// </param>
        /// <param name="flags">Whether the warning is shown regardless of the system setting</param>
        public void DisplayVersionWarning(IComponentObject componentObject, DisplayVersionWarningFlags flags)
        {
            //if mask is on, flags=1
            if ((flags & DisplayVersionWarningFlags.DisplayVersionWarningMask)
                  != DisplayVersionWarningFlags.DisplayVersionWarning)
            {
                if (!WorkflowArgs.SystemSettingsArgs.DisplayVersionWarning.BoolValue)
                {
                    return;
                }
            }

            List<ComponentItem> items = new List<ComponentItem>();
            componentObject.GetComponentItems(items);

            foreach (ComponentItem item in items)
            {
                VersionedComponentItem vItem = item as VersionedComponentItem;
                if (null != vItem)
                {
                    if (vItem.VersionState == VersionCompare.Same)
                    {
                        continue;
                    }

                    IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.VersionWarning);
                    workflow.Args.SetData(XorStringDecoder.Decode("", 59842), vItem);
                    workflow.Execute(FeatureController.Application.UIFactory, (IGCForm)FeatureController.Application.MainForm);
                }
            }
        }

        #endregion
    }
}
