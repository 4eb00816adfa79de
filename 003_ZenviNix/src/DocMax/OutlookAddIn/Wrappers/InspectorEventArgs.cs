/*
 * Carries the InspectorWrapper for a new inspector to NewInspector handlers. InspectorsWrapper
 * disposes that wrapper as soon as the handlers return, so a handler must not keep it.
 */
using System;

namespace ZenviNix.DocMax.OutlookAddIn.Wrappers
{
    public class InspectorEventArgs : EventArgs
    {
        #region Members

        private readonly InspectorWrapper _InspectorWrapper;

        #endregion

        #region Constructors

        public InspectorEventArgs(InspectorWrapper inspectorWrapper)
        {
            this._InspectorWrapper = inspectorWrapper;
        }

        #endregion

        #region Properties

        public InspectorWrapper InspectorWrapper
        {
            get
            {
                return this._InspectorWrapper;
            }
        }

        #endregion
    }
}
