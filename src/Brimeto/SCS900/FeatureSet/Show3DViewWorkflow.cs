using System;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Framework.Map;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// The Show 3D View workflow.
    /// </summary>
    public class Show3DViewWorkflow : SingleTaskWorkflow
    {
        #region Constructor and resource cleanup
        /// <summary>
        /// Initializes a new instance of the <see cref="Show3DViewWorkflow"/> class.
        /// </summary>
        /// <param name="args">The args.</param>
        public Show3DViewWorkflow(IWorkflowArgs args) : base(args, new Show3DViewTask(args)) { }

        /// <summary>
        /// On cleanup, remove the d3dx file and reset the path.
        /// </summary>
        protected override void OnCleanUp()
        {
            base.OnCleanUp();

            // remove file if it exists
            string path = Args.GetData(FSetConstants.Show3DViewWorkflow_KEY_D3DX_FILE_PATH) as string;

            if (!String.IsNullOrEmpty(path) && System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }

            // reset path since it was removed
            Args.SetData(FSetConstants.Show3DViewWorkflow_KEY_D3DX_FILE_PATH, null);
        }

        /// <summary>
        /// The useless right function key.
        /// </summary>
        /// <param name="sender">Unused.</param>
        /// <param name="args">Unused.</param>
        protected override void OnRightfunctionKey(object sender, EventArgs args)
        {
            // Functions processed from the softkeys on the panel do not work well in the 3D map.
        }
        #endregion
    }
}
