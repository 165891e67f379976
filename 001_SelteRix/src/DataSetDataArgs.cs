/*
 * Carries a data set, or the exception raised while getting it, to a recipient panel, with a flag
 * for whether the content is being refreshed; every field starts null or false.
 */
using System;
using System.Data;

namespace SelteRix
{
    internal class DataSetDataArgs : EventArgs
    {
        public DataSet DataSet;
        public Exception DataException;
        public IWorkingAreaPanel RecipientPanel;
        public bool RefreshingContent;

        public DataSetDataArgs()
        {
            DataException = null;
            DataSet = null;
            RecipientPanel = null;
            RefreshingContent = false;
        }
    }
}
