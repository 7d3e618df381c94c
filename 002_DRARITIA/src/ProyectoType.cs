using System.Collections.Generic;
using System.Linq;

namespace DRARITIA
{
	/// <summary>
	/// Reads the projects kept on the device.
	/// </summary>
	public class ProyectoType
	{
		public List<DBProyecto> getAllProyecto()
		{
			return App.DatabaseConnection.Table<DBProyecto>().ToList();
		}
	}
}
