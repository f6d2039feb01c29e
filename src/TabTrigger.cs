using System.Windows.Forms;
using System.Data;
using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Data.AdoDotNet;
using Microsoft.VisualStudio.Shell.Interop;

using IBM.Data.Tools.ModelExtension.Common;
using IBM.Data.Tools.Utilities.Common;

using IDbConnection = System.Data.IDbConnection;

namespace IBM.Data.Tools.ModelExtension.DbExtension
{
	/// <summary>
	/// Derived Extension Tab Trigger.
	/// </summary>
	public class TabTrigger : MExtensionBase
	{
		#region Constructor
		/// <summary>
		/// Derived Extension Class Constructor.
		/// </summary>
		public TabTrigger()
		{
			#region Class_Constructors
			#endregion
		}
		#endregion
	}
}
