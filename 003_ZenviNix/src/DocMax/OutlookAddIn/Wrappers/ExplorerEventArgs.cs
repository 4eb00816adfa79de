/*
 * Event data that carries one ExplorerWrapper, set once at construction and read-only for handlers
 * afterwards.
 */
using System;

namespace ZenviNix.DocMax.OutlookAddIn.Wrappers
{
    public class ExplorerEventArgs : EventArgs
    {
        private readonly ExplorerWrapper _ExplorerWrapper;

        public ExplorerEventArgs(ExplorerWrapper explorerWrapper)
        {
            // Stored as passed in; null is not rejected here.
            _ExplorerWrapper = explorerWrapper;
        }

        public ExplorerWrapper ExplorerWrapper
        {
            get { return _ExplorerWrapper; }
        }
    }

}
