using System;
using IBM.Data.Tools.Provider.Common;

namespace IBM.Data.Tools.Widgets
{
    public class ProcParamDataView
    {
        public object Result { get { throw new NotImplementedException("functions (issue 8)"); } }

        public VSCommand vsCmd;

        public enum MODE
        {
            RUN,
            RUN_PROC,
            VIEW_EDIT
        }
    }
}
